/*
 * Code-behind for the materials tool palette: it loads its XAML layout and marks the control as a
 * tool menu through IToolMenu.
 */
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

/// <summary>
/// Interaction logic for MaterialsToolPaletteView.xaml
/// </summary>
public partial class MaterialsToolPaletteView : UserControl, IToolMenu
{
    public MaterialsToolPaletteView()
    {
        InitializeComponent();
    }
}
