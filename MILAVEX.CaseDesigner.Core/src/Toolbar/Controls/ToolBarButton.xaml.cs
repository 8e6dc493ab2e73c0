/*
 * Code-behind for the toolbar button control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Toolbar.Controls
{
    public partial class ToolBarButton : UserControl
    {
        public ToolBarButton()
        {
            InitializeComponent();
        }
    }
}
