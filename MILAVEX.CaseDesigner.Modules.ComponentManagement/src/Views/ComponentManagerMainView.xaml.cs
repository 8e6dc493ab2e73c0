/*
 * Code-behind for the component manager's main view; the constructor only builds the content
 * declared in the matching XAML.
 */
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Views
{
    /// <summary>
    /// Interaction logic for ComponentManagerMainView.xaml
    /// </summary>
    public partial class ComponentManagerMainView : UserControl
    {
        public ComponentManagerMainView()
        {
            InitializeComponent();
        }
    }
}
