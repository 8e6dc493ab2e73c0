using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
///     Interaction logic for LabelInput.xaml
/// </summary>
public partial class LabelInput : UserControl
{
    /// <summary>
    /// Has no code-behind logic; all behaviour comes from the markup.
    /// </summary>
    public LabelInput()
    {
        InitializeComponent();
    }
}
