/*
 * Code-behind for a dropdown input: double-clicking its combo box makes the bound
 * IInputViewModelBase force an update of its parameter value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
///     Interaction logic for DropdownInput.xaml
/// </summary>
public partial class DropdownInput : UserControl
{
    public DropdownInput()
    {
        InitializeComponent();
    }

    private void HeaderedComboBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // Any other DataContext makes the double-click do nothing.
        if (DataContext is not IInputViewModelBase inputViewModel) return;

        inputViewModel.ForceUpdateParameterValue();
    }
}
