using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Modules.HomeScreen.Menu;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.Modules.ModuleTestData;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.Modules;

/// <summary>
/// HomeScreenMainViewModel and the MRU list service hold ObservableCollectionEx, whose constructor enables
/// WPF collection synchronization: they cannot be built here. The template list is tested at the data
/// service and licence check the view model reads; the palette's view model is tested whole.
/// </summary>
[Collection(AppServices.Collection)]
public class HomeScreenTests
{
    [Fact]
    public async Task TemplatesComeFromTheLocalDatabaseAndTheLicenceGrantsNoAdminView()
    {
        var app = await AppServices.CreateAsync();
        using (var db = app.Resolve<CaseDesignerModel>())
        {
            db.Templates.AddRange(new Entities.Template("Factory", adminonly: true, sort: 2) { Id = 2 }, new Entities.Template("Single", sort: 1) { Id = 1 });
            db.SaveChanges();
        }

        var templates = await app.Resolve<ITemplateDataService>().GetAllForDisplayAsync();

        Assert.Equal([("Single", false), ("Factory", true)], templates.Select(t => (t.Name, t.AdminOnly)));
        // The view model shows a template when CurrentUserIsAdmin || !AdminOnly; the licence decides the first.
        Assert.False(app.Resolve<ILicensingService>().FeatureEnabled(LicenseFeature.IsAdmin));
    }

    [Fact]
    public async Task PaletteActionsWaitForADocumentAndSaveAsWritesTheChosenFile()
    {
        var app = await CreateAsync();
        SeedCatalogue(app);
        var palette = app.Resolve<PaletteButtonViewModel>();
        var target = Path.Combine(app.Folder, "case.cdd");
        app.Dialogs.NextFileName = target;

        palette.FileActionCommand.Execute(3);
        Assert.Equal([1], palette.PaletteButtons.Where(b => b.IsEnabled).Select(b => b.Id));
        Assert.False(File.Exists(target));

        await app.Resolve<IDocumentManagerService>().NewDocumentAsync(1);
        Assert.All(palette.PaletteButtons, b => Assert.True(b.IsEnabled));
        palette.FileActionCommand.Execute(3);
        await Until(() => File.Exists(target));
    }
}
