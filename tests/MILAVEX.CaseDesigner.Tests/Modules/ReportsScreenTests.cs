/*
 * Tests the reports module on the test app. It checks the storage service over layouts kept in the
 * local database and the palette, which opens a preview for each report type. It checks that the
 * preview view model turns the active document into DocumentReport rows, that near-equal sizes are
 * grouped into one row, the designer's save path, and DXF export with no document open. Every test
 * builds its app through CreateScreenAsync, which has a recording region manager only when a test
 * passes one in.
 */
using System.Text;
using DevExpress.XtraReports.UI;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ReportsScreen;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Core;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Services;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.ViewModels;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Views;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Commands;
using Prism.Modularity;
using static MILAVEX.CaseDesigner.Tests.Modules.ModuleTestData;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.Modules;

[Collection(AppServices.Collection)]
public class ReportsScreenTests
{
    // The module's own registrations, three stored layouts, and the reports screen under its id. Every
    // preview view model built joins the shared preview command, so each app here knows the screen.
    private static async Task<(AppServices App, Guid[] Ids)> CreateScreenAsync(RecordingRegionManager? regions = null)
    {
        // The module is built with a null constructor argument and is never initialized. Only its
        // type registrations are added to the container.
        var app = await CreateAsync(regions, r => ((IModule)new ReportsScreenModule(null!)).RegisterTypes(r));
        // Registers the reports screen under NavReports so that navigation requests started by the
        // palette or the preview find an item.
        app.Resolve<INavigationService>().AddNavigationItem(NavigationIds.NavReports, nameof(ReportsScreenPaletteView), nameof(ReportPreviewView), true, false, (string?)null, (string?)null);
        // Stores one layout per type, each with a fresh Guid. The returned ids keep this order, so
        // ids[0] is Calculation, ids[1] is Snapshots and ids[2] is BillOfMaterials.
        var reports = new[] { ReportType.Calculation, ReportType.Snapshots, ReportType.BillOfMaterials }
            .Select(type => new Entities.Report(type + " layout", Encoding.UTF8.GetBytes($"<layout of='{type}' />")) { Id = Guid.NewGuid(), Type = (int)type }).ToList();
        using (var db = app.Resolve<CaseDesignerModel>())
        {
            db.Reports.AddRange(reports);
            db.SaveChanges();
        }
        return (app, reports.Select(r => r.Id).ToArray());
    }

    [Fact]
    public async Task LayoutsAreListedFromTheLocalDatabaseByType()
    {
        var (app, ids) = await CreateScreenAsync();
        var storage = app.Resolve<IReportStorageService>();

        // Snapshots was stored second, so its row is the one with ids[1]. Extrusions has no stored
        // layout and comes back null.
        Assert.Equal(ids[1], storage.GetByType(ReportType.Snapshots).Id!.Value);
        Assert.Null(storage.GetByType(ReportType.Extrusions));
        // Both sides are sorted, so the check holds whatever order GetAll returns the rows in.
        Assert.Equal(ids.Order(), storage.GetAll().Select(r => r.Id!.Value).Order());
        // Load takes the id as a string. The report it returns carries the stored name as
        // DisplayName and the stored type in Tag.
        var designed = storage.Load(ids[2].ToString(), null!);
        Assert.Equal(("BillOfMaterials layout", ReportType.BillOfMaterials), (designed.DisplayName, (ReportType)designed.Tag!));
    }

    [Fact]
    public async Task APaletteButtonOpensThePreviewOfItsReportType()
    {
        var regions = new RecordingRegionManager();
        var (app, _) = await CreateScreenAsync(regions);
        // Resolved only so that a preview view model exists. The button's command then has
        // something to reach.
        app.Resolve<ReportPreviewViewModel>();
        var palette = app.Resolve<ReportsScreenPaletteViewModel>();

        // The palette's button order differs from the order of the stored layouts. Index 1 is
        // therefore Bill of Materials.
        Assert.Equal(["Calculation Report", "Bill of Materials Report", "Snapshots Report", "DXF Report", "Extrusions Report"], palette.ReportButtons.Select(b => b.Title));
        var bom = palette.ReportButtons[1];
        bom.ReportButtonCommand.Execute(bom.CommandArgs);

        // The last ContentRegion request is the one the button made. Replaying its parameters into
        // the palette through Arrive is what marks the matching button active.
        var (_, source, parameters) = regions.Requests.Last(r => r.Region == "ContentRegion");
        Assert.StartsWith(nameof(ReportPreviewView), source);
        RecordingRegionManager.Arrive(palette, parameters);
        Assert.Equal([bom], palette.ReportButtons.Where(b => b.IsActive));
    }

    [Fact]
    public async Task PreviewGathersTheDocumentsPriceAndSnapshotsAndExportWritesThem()
    {
        var (app, _) = await CreateScreenAsync();
        SeedCatalogue(app);
        await app.Resolve<IDocumentManagerService>().NewDocumentAsync(1);
        // From here on, every CreateSnapshots call puts three bytes into the front view. The
        // report carries them as FrontSnapShot.
        app.Resolve<IApplicationCommands>().CreateSnapshots.RegisterCommand(
            new DelegateCommand<SnapshotCommandArgs>(args => args.Snapshots[CaseView.Front] = [1, 2, 3]));
        var preview = app.Resolve<ReportPreviewViewModel>();

        // OnNavigatedTo first lets WPF's dispatcher draw the loading state; the load it then starts is run here.
        Assert.True(await Member<Task<bool>>(preview, "LoadReport", ReportType.Snapshots));

        // With one document open, DataSource holds exactly one DocumentReport.
        var data = Assert.Single((List<DocumentReport>)preview.PreviewReport.DataSource!);
        Assert.Equal([1, 2, 3], data.FrontSnapShot);
        // Template 1 from SeedCatalogue holds one P-1, so the price details have a single row with
        // that code.
        Assert.Equal("P-1", Assert.Single(data.PriceCalculationDetails).Code);
        var file = Path.Combine(app.Folder, "report.pdf");
        preview.PreviewReport.ExportToPdf(file);
        // The exported file is searched line by line for the front snapshot's size. Finding 3
        // bytes shows that the snapshot command's data reached the export.
        Assert.Contains("FrontSnapShot: 3 bytes", File.ReadAllLines(file));
    }

    [Fact]
    public async Task PanelsAndExtrusionsWhoseSizesDifferByRoundingShareOneRow()
    {
        var (app, _) = await CreateScreenAsync();
        SeedCatalogue(app);
        var documents = app.Resolve<IDocumentManagerService>();
        await documents.NewDocumentAsync(1);
        var components = documents.ActiveDocument!.CaseComponents;
        // The template's own components are removed, so the report sees only the four components
        // added below.
        components.Clear();
        var panels = new Category(1, "Panels", (int)ComponentCategory.Panels, null, false, 1);
        var extrusions = new Category(3, "Extrusions", (int)ComponentCategory.Extrusions, null, false, 2);
        components.Add(new CaseComponent { ComponentId = "cid-1", Code = "P-1", Category = panels, Size = new Size(400, 300, 9) });
        // This panel's width differs from the panel above by only 0.000001. The report groups the
        // two, so report.Panels has one row with Amount 2.
        components.Add(new CaseComponent { ComponentId = "cid-1", Code = "P-1", Category = panels, Size = new Size(400.000001, 300, 9) });
        components.Add(new CaseComponent { ComponentId = "cid-2", Code = "R-1", Category = extrusions, Size = new Size(500, 20, 20) });
        // Likewise 500 and 500.000001 in length fall into one extrusion row with Amount 2.
        components.Add(new CaseComponent { ComponentId = "cid-2", Code = "R-1", Category = extrusions, Size = new Size(500.000001, 20, 20) });

        var report = new DocumentReport(documents.ActiveDocument, MILAVEX.CaseDesigner.Core.Units.UnitSystem.Metric);

        Assert.Equal(2, Assert.Single(report.Panels).Amount);
        Assert.Equal(2, Assert.Single(report.Extrusions).Amount);
    }

    /// <summary>
    /// Hands an XtraReport that was already built to Save, which gets the report to store from this
    /// provider.
    /// </summary>
    private sealed class DesignerReport(XtraReport report) : DevExpress.Xpf.Reports.UserDesigner.IReportProvider
    {
        public XtraReport GetReport() => report;
    }

    [Fact]
    public async Task ANewDesignerReportWithoutTagGetsToTheSaveCall()
    {
        var (app, ids) = await CreateScreenAsync();
        var storage = app.Resolve<IReportStorageService>();

        // No API server runs here, so the save gets as far as the API call and reports its failure.
        var error = Assert.Throws<Exception>(() => storage.Save(ids[0].ToString(), new DesignerReport(storage.CreateNew()), false, "New layout", null!));
        // Assert.Throws demands exactly Exception, not a subclass. Save's failure therefore
        // arrives as a plain Exception with this message.
        Assert.Equal("Could not save report, please check the logs", error.Message);
    }

    [Fact]
    public async Task DxfExportWithNoOpenDocumentAsksForAFile()
    {
        var (app, _) = await CreateScreenAsync();
        var preview = app.Resolve<ReportPreviewViewModel>();
        Assert.Null(app.Resolve<IDocumentManagerService>().ActiveDocument);

        preview.ExportDxfCommand.Execute(); // the test dialog answers Cancel, so nothing is exported
        // Cancelling the file choice also shows no message.
        Assert.Empty(app.Dialogs.Shown);
    }
}
