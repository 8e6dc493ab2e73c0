/*
 * Code-behind for the wheels tool palette view; it loads the XAML and marks the control as a tool
 * menu.
 */
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu
{
    /// <summary>
    /// Interaction logic for WheelsToolPaletteView.xaml
    /// </summary>
    public partial class WheelsToolPaletteView : UserControl, IToolMenu
    {
        public WheelsToolPaletteView()
        {
            InitializeComponent();
        }
    }
}
