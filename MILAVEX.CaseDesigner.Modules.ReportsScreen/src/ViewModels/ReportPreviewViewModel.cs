/*
 * Builds a report for the preview screen and exposes it as PreviewReport. Invoking the shared
 * PreviewReport command only navigates back to this screen with the requested ReportType, so all
 * loading happens in OnNavigatedTo. That method shows the loading state and loads the stored
 * layout on a worker thread. It binds a DocumentReport built from the active document, its price
 * calculation and, for some report types, snapshots gathered through application commands, then
 * generates the pages. DXF export asks for a target file and passes it to an application command.
 */
using DevExpress.XtraReports.UI;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Commands;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Core;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Services;
using Prism.Commands;
using Prism.Regions;
using System.IO;
using System.Threading;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.ViewModels
{
    public class ReportPreviewViewModel : ViewModelBase, ILoadingStateAware
    {
        private readonly IApplicationCommands _applicationCommands;
        private readonly IDocumentManagerService _documentManagerService;
        private readonly IPriceCalculationService _priceCalculationService;
        private readonly ISystemDialogService _systemDialogService;
        private readonly IReportStorageService _reportStorageService;
        private XtraReport _previewReport;
        private ReportType _currentReport = ReportType.Calculation;
        private readonly GeneralSettings _generalSettings;
        private readonly DxfGenerationSettings _dxfSettings;
        private readonly INavigationService _navigationService;
        private bool _canExportAsDxf = false;

        public ReportPreviewViewModel(IReportStorageService reportStorage, IDocumentManagerService documentManagerService,
            IPriceCalculationService priceCalculationService, IApplicationCommands applicationCommands, List<ISettings> settings,
            ISystemDialogService systemDialogService, INavigationService navigationService)
        {
            // This runs before the services are stored, which works because the commands only
            // capture method references and read the fields when they execute.
            SetupCommands();

            _reportStorageService = reportStorage;
            _documentManagerService = documentManagerService;
            _priceCalculationService = priceCalculationService;
            _applicationCommands = applicationCommands;
            _systemDialogService = systemDialogService;
            _navigationService = navigationService;

            _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
            _dxfSettings = settings.GetByTypeOrDefault<DxfGenerationSettings>();
        }

        public DelegateCommand ExportDxfCommand { get; private set; }

        public XtraReport PreviewReport
        {
            get => _previewReport;
            set => SetProperty(ref _previewReport, value);
        }

        /// <summary>
        /// Set after every navigation from the requested type, true only for DxfSnapshots, whether
        /// or not the report loaded.
        /// </summary>
        public bool CanExportAsDxf
        {
            get => _canExportAsDxf;
            set => SetProperty(ref _canExportAsDxf, value);
        }

        protected override void OnNavigatedTo(NavigationContext navigationContext)
        {
            EnableLoadingState();

            // Invoke blocks until the empty delegate runs, and at Background priority that happens
            // only after pending rendering work, so the loading indicator is drawn before the
            // report work starts.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));

            ReportType type = navigationContext.Parameters.GetValue<ReportType>(nameof(ReportType));
            // Navigating without a report type falls back to the calculation report.
            if (type == ReportType.Undefined)
                type = ReportType.Calculation;

            // The callback receives LoadReport's result, which is true whenever loading finishes
            // without throwing. LoadReport also switches the loading state itself, so it is
            // enabled and disabled at both levels.
            AsyncHelpers.RunAsyncMethodWithoutAwait(() => LoadReport(type), (result) =>
            {
                if (result)
                    _currentReport = type;

                CanExportAsDxf = type is ReportType.DxfSnapshots;

                DisableLoadingState();
            });
        }

        private void SetupCommands()
        {
            var previewReportCommand = new ExtendedDelegateCommand<Commands.PreviewReportCommandArgs>(PreviewReportCommandExecute);
            // Links the command's executability to the Loading property, which the loading-state
            // calls switch while a report is being built.
            previewReportCommand.ObservesCannotExecute(() => Loading);
            // Registering with the static composite command lets code elsewhere reach this handler
            // without holding a reference to the view model.
            ReportCommands.PreviewReport.RegisterCommand(previewReportCommand);

            ExportDxfCommand = new DelegateCommand(ExportDxf);
        }

        /// <summary>
        /// Only navigates, with the type as a parameter under the enum's type name; OnNavigatedTo
        /// reads it back under the same key and does the actual loading.
        /// </summary>
        private void PreviewReportCommandExecute(Commands.PreviewReportCommandArgs e)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                { nameof(ReportType), e.Type }
            };

            _navigationService.NavigateTo(NavigationIds.NavReports, parameters);
        }

        /// <summary>
        /// Produces the fully generated report and publishes it. Exceptions from creation or
        /// generation propagate to the caller after finally clears the loading state.
        /// </summary>
        private async Task<bool> LoadReport(ReportType reportType)
        {
            EnableLoadingState();

            try
            {
                await Task.Delay(10);

                XtraReport report = await CreateReport(reportType);

                // we do this here instead of before it's assigned to the Preview ctrl (which triggers load/create document)
                // because ApplyLocalization calls Report.CreateDocument() which is expensive (about .5-1sec vs. 0.02sec with the dispatcher call)
                report.ApplyLocalization(Thread.CurrentThread.CurrentCulture);

                // actually produces/generates the report pages
                await report.CreateDocumentAsync(); // we have plenty of time to await here.

                // set assignment to trigger load, XtraReportPreviewModel then calls CreateDocument on the backend atm.
                PreviewReport = report;

                return true;
            }
            finally
            {
                DisableLoadingState();
            }
        }

        /// <summary>
        /// The whole build runs inside Task.Run on a thread-pool thread. Without a stored layout
        /// for the type it yields an empty report. Without an active document it yields the bare
        /// layout with no data source.
        /// </summary>
        private async Task<XtraReport> CreateReport(ReportType type)
        {
            return await Task.Run(async () =>
            {
                Report? report = _reportStorageService.GetByType(type);
                if (report == null)
                    return new XtraReport();

                XtraReport xtrReport;

                // Layout holds the serialized report definition; this is the deserialization that
                // depends on the assemblies the module registers as trusted.
                using (MemoryStream stream = new MemoryStream(report.Layout))
                {
                    xtrReport = XtraReport.FromStream(stream, true);
                }

                // Add document name to DisplayName to display in preview
                IDocument doc = _documentManagerService.ActiveDocument;
                if (doc == null)
                    return xtrReport;

                // Only saved documents add their name, cut at the first dot: a document named
                // "Case12.v2.cds" with a layout named "Calculation" gives "Case12 Calculation".
                if (!doc.IsNew)
                    xtrReport.DisplayName = doc.Name.Split(".").First() + " " + xtrReport.DisplayName;

                // The unit system comes from the general settings, and the price calculation for
                // the document's case components is awaited before any snapshots are added.
                DocumentReport dataSource = new DocumentReport(doc, _generalSettings.UnitSystem)
                {
                    PriceCalculation = await _priceCalculationService.GetPriceCalculationAsync(doc.CaseComponents)
                };

                // Switches on the stored report's own Type, not the requested one, and other types
                // get no snapshots. Each snapshot command runs synchronously, and its results are
                // read back from the arguments object it was given.
                switch (report.Type)
                {
                    case ReportType.Snapshots:
                        var snapshotArgs = new SnapshotCommandArgs();

                        _applicationCommands.CreateSnapshots.Execute(snapshotArgs);

                        dataSource.Snapshots = snapshotArgs.Snapshots;
                        break;
                    case ReportType.DxfSnapshots:
                        SetDxfReportSnapshots(dataSource);
                        break;
                    case ReportType.Extrusions:
                        SetExtrusionSnapshots(dataSource);
                        break;
                }
                // A one-element list binds the report to exactly one document record.
                xtrReport.DataSource = new List<DocumentReport>() { dataSource };
                return xtrReport;
            });
        }

        private void SetDxfReportSnapshots(DocumentReport report)
        {
            var dxfSnapshotArgs = new DxfReportSnapshotCommandArgs();
            _applicationCommands.CreateDxfSnapshots.Execute(dxfSnapshotArgs);

            report.DxfSnapshots = dxfSnapshotArgs.PanelSnapshots;
            report.FoldedCubeSnapshot = dxfSnapshotArgs.FoldedCube;
        }

        /// <summary>
        /// The dialog opens in the configured DXF output folder, or in the user documents folder
        /// when that setting is null. Cancelling stops the export before the command runs.
        /// </summary>
        private void ExportDxf()
        {
            //Have user Pick the Output Folder
            string? filePath = ShowFileSaveDialog(FileFilters.DxF, _generalSettings.DxfOutputFolder);

            if (String.IsNullOrEmpty(filePath))
                return;

            // Use the Output Folder to generate the DXFs
            _applicationCommands.ExportToDxfFiles.Execute(filePath);
        }

        private void SetExtrusionSnapshots(DocumentReport report)
        {
            var extrusionSnapshotArgs = new ExtrusionsCuttingSnapshotCommandArgs();
            _applicationCommands.CreateExtrusionCuttingSnapshots.Execute(extrusionSnapshotArgs);

            report.ExtrusionCuttingDetails = extrusionSnapshotArgs.ExtrusionCuttingDetails;
        }

        /// <summary>
        /// Returns the chosen file name only when the dialog closes with OK, and null for any other
        /// button.
        /// </summary>
        private string? ShowFileSaveDialog(FileFilters fileTypes, string? path = null)
        {
            // The default file name comes from the active document, if one is open.
            var result = _systemDialogService.ShowSaveFileDialog(path ?? PathConstants.UserDocumentPath, _documentManagerService.ActiveDocument?.Name ?? string.Empty, fileTypes);
            if (result.ButtonResult != Prism.Services.Dialogs.ButtonResult.OK)
                return null;

            return result.FileName;
        }
    }
}
