/*
 * Code-behind for the settings palette user control, exposed as a tool menu; it only loads the
 * XAML markup.
 */
using MILAVEX.CaseDesigner.Core.Menu;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu
{
    /// <summary>
    /// Interaction logic for SettingsScreenPaletteView.xaml
    /// </summary>
    public partial class SettingsScreenPaletteView : UserControl, IToolMenu
    {
        public SettingsScreenPaletteView()
        {
            InitializeComponent();
        }
    }
}
