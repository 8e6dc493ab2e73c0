/*
 * Holds the report storage for the designer view: the IReportStorageService resolved from the
 * container is exposed as an IReportStorage property that raises change notification when it is
 * replaced.
 */
using DevExpress.Xpf.Reports.UserDesigner;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Services;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.ViewModels
{
    public class ReportDesignerViewModel : ViewModelBase
    {
        private IReportStorage _reportStorage;
        public ReportDesignerViewModel(IReportStorageService reportStorage)
        {
            ReportStorage = reportStorage;
        }

        public IReportStorage ReportStorage
        {
            get => _reportStorage;
            set
            {
                SetProperty(ref _reportStorage, value);
            }
        }
    }
}
