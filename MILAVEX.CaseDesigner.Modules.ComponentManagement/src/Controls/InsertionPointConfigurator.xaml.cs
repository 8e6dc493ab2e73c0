/*
 * Code-behind for the insertion point configurator view, whose constructor only loads its
 * XAML-defined content.
 */
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    /// <summary>
    /// Interaction logic for InsertionPointConfigurator.xaml
    /// </summary>
    public partial class InsertionPointConfigurator : UserControl
    {
        public InsertionPointConfigurator()
        {
            InitializeComponent();
        }
    }
}
