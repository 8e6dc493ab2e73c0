/*
 * Code-behind for the padding tool palette view; it loads the XAML and marks the control as a tool
 * menu.
 */
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu
{
    /// <summary>
    /// Interaction logic for PaddingToolPaletteView.xaml
    /// </summary>
    public partial class PaddingToolPaletteView : UserControl, IToolMenu
    {
        public PaddingToolPaletteView()
        {
            InitializeComponent();
        }
    }
}
