using DevExpress.Xpf.Reports.UserDesigner;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Services
{
    /// <summary>
    /// The designer's report storage, plus the reads of stored report layouts.
    /// </summary>
    public interface IReportStorageService : IReportStorage
    {
        Report GetByType(ReportType type);
        IEnumerable<Report> GetAll();
    }
}
