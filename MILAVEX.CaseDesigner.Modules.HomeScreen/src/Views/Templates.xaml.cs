/*
 * Code-behind for the templates user control, whose only logic is loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Views
{
    /// <summary>
    /// Interaction logic for Templates.xaml
    /// </summary>
    public partial class Templates : UserControl
    {
        public Templates()
        {
            InitializeComponent();
        }
    }
}
