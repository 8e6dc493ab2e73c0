/*
 * Code-behind for the report preview view that only loads its XAML; the module registers it as the
 * target of the reports navigation button.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Printing;
using DevExpress.Xpf.Printing.PreviewControl;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Views
{
    /// <summary>
    /// Interaction logic for ReportPreviewView.xaml
    /// </summary>
    public partial class ReportPreviewView : UserControl
    {
        public ReportPreviewView()
        {
            InitializeComponent();
        }
    }
}
