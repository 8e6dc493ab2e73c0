/*
 * Code-behind for the report designer view that only loads its XAML; the module resolves it early
 * in its preload step so construction cost is paid up front.
 */
using System.Windows.Controls;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Views
{
    /// <summary>
    /// Interaction logic for ReportDesignerView.xaml
    /// </summary>
    public partial class ReportDesignerView : UserControl
    {
        public ReportDesignerView()
        {
            InitializeComponent();

        }
    }
}
