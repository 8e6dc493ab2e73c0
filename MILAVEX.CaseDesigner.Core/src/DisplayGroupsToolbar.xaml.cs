using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Interaction logic for DisplayGroupsToolbar.xaml
/// </summary>
public partial class DisplayGroupsToolbar : UserControl
{
    public DisplayGroupsToolbar()
    {
        // Loads the XAML-defined content of the control.
        InitializeComponent();
    }
}
