/*
 * Code-behind for a user control whose only logic is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Menu
{
    /// <summary>
    /// Interaction logic for PaletteButtonView.xaml
    /// </summary>
    public partial class PaletteButtonView : UserControl
    {
        public PaletteButtonView()
        {
            InitializeComponent();
        }
    }
}
