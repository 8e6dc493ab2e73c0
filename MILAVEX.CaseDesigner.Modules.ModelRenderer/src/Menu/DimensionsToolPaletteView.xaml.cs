/*
 * Code-behind for the dimensions tool palette. It loads the XAML layout and answers menu item
 * clicks with a message box that names the routed event that was raised.
 */
using MILAVEX.CaseDesigner.Core.Menu;
using System.Windows;
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu.Controls;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

/// <summary>
/// Interaction logic for DimensionsToolPaletteView.xaml
/// </summary>
public partial class DimensionsToolPaletteView : UserControl, IToolMenu
{
    public DimensionsToolPaletteView()
    {
        InitializeComponent();
    }
    
    private void MenuItemClicked(object sender, RoutedEventArgs e)
    {
        MessageBox.Show("HOI " + e.RoutedEvent.Name);
    }
}
