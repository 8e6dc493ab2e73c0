/*
 * Plugs the reports screen into the Prism-based application. RegisterTypes puts the palette view
 * model and the report storage in the container as single shared instances, and the data provider
 * as a new instance per resolve; Prism runs it before OnInitialized. OnInitialized trusts the
 * model assemblies for DevExpress deserialization and adds navigation entries for the preview and
 * the designer, both paired with the same palette view.
 */
using DevExpress.Utils;
using Prism.Ioc;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Data.Providers;
using MILAVEX.CaseDesigner.Data.Providers.Interfaces;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Commands;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Core;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Services;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Views;
using System.Windows;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen
{
    public class ReportsScreenModule : ModuleBase
    {
        public ReportsScreenModule(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override void PreLoadExpensiveObjects(IContainerProvider containerProvider)
        {
            // Resolving the designer view here constructs it once before it is navigated to, and
            // the timing logger brackets that cost.
            TimingLogger.StartTimingLogger(this);
            containerProvider.Resolve<ReportDesignerView>();
            base.PreLoadExpensiveObjects(containerProvider);
            TimingLogger.StopTimingLogger(this);
        }

        protected override void OnInitialized(IContainerProvider containerProvider)
        {
            // DevExpress refuses to deserialize types from assemblies it does not trust, so stored
            // layouts that reference Report or DocumentReport types would fail to load without
            // these calls.
            DeserializationSettings.RegisterTrustedAssembly(typeof(Report).Assembly);
            DeserializationSettings.RegisterTrustedAssembly(typeof(DocumentReport).Assembly);

            AddNavigationButton<ReportPreviewView, ReportsScreenPaletteView>(NavigationIds.NavReports);
            AddNavigationItem<ReportDesignerView, ReportsScreenPaletteView>(NavigationIds.NavReportDesign);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry
                .RegisterSingleton<ReportsScreenPaletteViewModel>()
                .RegisterSingleton<IReportStorageService, ReportStorageService>()
                .Register<IReportDataProvider, ReportDataProvider>();
        }
    }
}
