/*
 * Stores report designer layouts as Report records. Load turns a stored record into an XtraReport.
 * Save serializes the designer's current report to XML bytes, sends it through the API client and
 * then refreshes local app data. Open and Save As both use a ReportStorageControl dialog, owned by
 * the designer's window and filled with every report from the data provider. Reads go to the data
 * provider, while writes go through the API followed by a local update.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Core.Controls;
using DevExpress.Xpf.Reports.UserDesigner;
using DevExpress.Xpf.Reports.UserDesigner.Native;
using DevExpress.XtraReports.UI;
using System.Windows;
using MILAVEX.CaseDesigner.Data.Providers.Interfaces;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Services
{
    public class ReportStorageService : IReportStorageService, IReportStorage
    {
        private readonly IApiClient _apiClient;
        private readonly ILocalAppDataUpdateService _localAppDataUpdateService;
        private readonly IReportDataProvider _reportDataProvider;

        public ReportStorageService(IReportDataProvider reportDataProvider, IApiClient apiClient,
            ILocalAppDataUpdateService localAppDataUpdateService)
        {
            _reportDataProvider = reportDataProvider;
            _apiClient = apiClient;
            _localAppDataUpdateService = localAppDataUpdateService;
        }

        public bool CanCreateNew()
        {
            return true;
        }

        public bool CanOpen()
        {
            return true;
        }

        public XtraReport CreateNew()
        {
            return new XtraReport();
        }

        public XtraReport CreateNewSubreport()
        {
            return new XtraReport();
        }

        public string GetErrorMessage(Exception exception)
        {
            return ExceptionHelper.GetInnerErrorMessage(exception);
        }

        /// <summary>
        /// The record is looked up by the Guid parsed from reportId, so a non-Guid id throws
        /// FormatException. Its Layout bytes are read back into an XtraReport, the reverse of
        /// GetBuffer.
        /// </summary>
        public XtraReport Load(string reportId, IReportSerializer designerReportSerializer)
        {
            var report = GetById(Guid.Parse(reportId));
            using var stream = new MemoryStream(report.Layout!);
            var xtraReport = XtraReport.FromStream(stream, true);

            // Both names come from the stored record rather than from the layout.
            xtraReport.DisplayName = report.Name;
            xtraReport.Name = report.Name;

            // The report type is kept in Tag so that Save can cast it back to ReportType. A report
            // without this Tag is saved with the default ReportType.
            xtraReport.Tag = report.Type;
            return xtraReport;
        }

        public string Open(IReportDesignerUI designer)
        {
            var form = CreateForm();

            form.Owner = Window.GetWindow(designer as DependencyObject ?? throw new InvalidOperationException("Cannot find window for report designer UI"));
            // The name box is disabled here, since Open only picks an existing report.
            form.SelectedReportTextBlock.IsEnabled = false;

            // A cancelled or closed dialog yields an empty string instead of an id.
            if (form.ShowDialog() != true)
            {
                return string.Empty;
            }

            // Returns the text block's Tag as a string; Load parses this value with Guid.Parse.
            return form.SelectedReportTextBlock.Tag.ToString();
        }

        public string? Save(string? reportId, IReportProvider reportProvider, bool saveAs,
            string reportTitle, IReportDesignerUI designer)
        {
            // The report is rebuilt from the designer's current layout. Its type comes from the
            // Tag set in Load, or is default for a report that never had one.
            var report = reportProvider.GetReport();

            var reportToSave = new Report()
            {
                Name = reportTitle,
                Layout = GetBuffer(report),
                Type = report.Tag is ReportType reportType ? reportType : default
            };

            // With a usable id, the existing record is overwritten in place and saveAs is ignored.
            // For example, Save As on a loaded report still updates that same id.
            if (reportId.IsUsable())
            {
                reportToSave.Id = Guid.Parse(reportId);
                saveAs = false;
            }

            // A plain save returns the incoming id unchanged.
            if (!saveAs)
            {
                SaveReportAndUpdateToLocal(reportToSave);

                return reportId;
            }

            // Cancelling the dialog stores nothing and returns null.
            if (!ShowSaveAsDialog(ref reportTitle, designer))
            {
                return null;
            }

            reportToSave.Name = reportTitle;
            // A report saved as new gets its id here, so the designer keeps it for later saves.
            reportToSave.Id = Guid.NewGuid();

            SaveReportAndUpdateToLocal(reportToSave);

            return reportToSave.Id.ToString();
        }

        /// <summary>
        /// The caller is blocked until both steps finish. Task.Run runs the async chain on the
        /// thread pool, so its awaits do not need the caller's synchronization context while
        /// .Result waits.
        /// </summary>
        private void SaveReportAndUpdateToLocal(Report report)
        {
            //NOTE: We have the case where we need to do a local app data update
            //from an async context (i.e. which we don't "want" to do - calling
            //"await" just once causes us to lose _SessionContext which kills
            //the get to get that data from the db. I opted to go async here,
            //as this shouldn't actually be an issue - as we use IReportStorage
            //interface to store/get reports which is sync - so the async/await
            //gets lost here anyway.

            var result = Task.Run(async () =>
                {
                    var success = await
                        _apiClient.UpdateReportAsync(report);

                    // The local app data update runs only after the API reports success.
                    if (success)
                    {
                        success = await _localAppDataUpdateService.UpdateLocalAppData();
                    }

                    return success;
                })
                .Result;
            
            // A false result from either step becomes an exception, so Save never returns after a
            // failed write.
            if (!result)
            {
                throw new Exception("Could not save report, please check the logs");
            }
        }

        #region public methods

        public Report GetById(Guid id)
        {
            return _reportDataProvider.GetById(id)!.ToModel();
        }

        public Report GetByType(ReportType type)
        {
            return _reportDataProvider.GetByType((int)type)!.ToModel();
        }

        /// <summary>
        /// The provider's entities are copied into a list. When that list is not usable, a fresh
        /// empty list is returned; otherwise each entity is mapped to a Report model.
        /// </summary>
        public IEnumerable<Report> GetAll()
        {
            var reportList = new List<Data.Entities.Report>();
            reportList.AddRange(_reportDataProvider.GetAll());

            if (reportList.IsNotUsable())
            {
                return new List<Report>();
            }

            return reportList.Select(x => x.ToModel()).ToList();
        }

        #endregion

        /// <summary>
        /// The list is filled with every stored report each time a form is created, so Open and
        /// Save As see current data.
        /// </summary>
        private ReportStorageControl CreateForm()
        {
            var form = new ReportStorageControl();

            form.ReportsList.ItemsSource = GetAll();

            return form;
        }

        /// <summary>
        /// Writes the layout as XML bytes, the format Load reads back through
        /// XtraReport.FromStream.
        /// </summary>
        private static byte[] GetBuffer(XtraReport report)
        {
            using var stream = new MemoryStream();
            report.SaveLayoutToXml(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// recordName is replaced with the text box value even when the dialog is cancelled; Save
        /// uses it only when the dialog returns true.
        /// </summary>
        private bool ShowSaveAsDialog(ref string recordName, IReportDesignerUI designer)
        {
            ArgumentNullException.ThrowIfNull(recordName, nameof(recordName));

            var form = CreateForm();

            form.Owner = Window.GetWindow(designer as DependencyObject ?? throw new InvalidOperationException("Cannot find window for report designer UI"));
            // Unlike in Open, the name box is enabled so a new title can be typed.
            form.ReportsList.IsEnabled = true;
            form.SelectedReportTextBlock.IsEnabled = true;

            var result = form.ShowDialog() == true;
            recordName = form.SelectedReportTextBlock.Text;
            return result;
        }
    }
}
