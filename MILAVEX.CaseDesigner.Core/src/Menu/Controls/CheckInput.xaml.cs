/*
 * Code-behind for the CheckInput user control; it only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

public partial class CheckInput : UserControl
{
    public CheckInput()
    {
        InitializeComponent();
    }
}
