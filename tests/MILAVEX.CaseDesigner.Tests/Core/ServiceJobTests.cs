/*
 * Runs application services end to end on a fresh AppServices instance per test. It covers saving
 * and reloading settings across the user and company files, settings range checks, and price tags
 * from an assembled template document. It also covers export and import of user data as a zip, the
 * first-run sample copy, imperial unit conversion and toolbar display groups. Get picks one
 * settings object out of the registered ISettings collection. The import tests change the exported
 * user database inside the zip through EditUserDb, to make it newer or older than the app's
 * migrations.
 */
using System.IO.Compression;
using Microsoft.Data.Sqlite;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.Features.OOBE;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Ioc;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.Core;

[Collection(AppServices.Collection)]
public class ServiceJobTests
{
    /// <summary>
    /// Tests change the returned object in place, and the settings manager sees those changes, as
    /// HasUnsavedChanges below shows.
    /// </summary>
    private static T Get<T>(AppServices app) where T : ISettings, new() => app.Resolve<IEnumerable<ISettings>>().GetByTypeOrDefault<T>();

    [Fact]
    public void SavedSettingsAreKeptOnReloadAndUnsavedChangesRevert()
    {
        var app = AppServices.Create();
        var manager = app.Resolve<ISettingsManager>();
        Get<ConstructionSettings>(app).Default19InchWidth = 600;   // user scope
        Get<PriceCalculationSettings>(app).GeneralMarkup = 0.2;    // company scope

        manager.SaveSettings();
        Get<ConstructionSettings>(app).Default19InchWidth = 700;
        Get<PriceCalculationSettings>(app).GeneralMarkup = 0.9;
        // Changes made after a save count as unsaved; LoadSettings then reverts them to the saved
        // 600 and 0.2.
        Assert.True(manager.HasUnsavedChanges);
        manager.LoadSettings();

        Assert.False(manager.HasUnsavedChanges);
        Assert.Equal(600, Get<ConstructionSettings>(app).Default19InchWidth);
        Assert.Equal(0.2, Get<PriceCalculationSettings>(app).GeneralMarkup);
        Assert.Contains("\"Default19InchWidth\": 600", File.ReadAllText(PathConstants.UserSettingsFilePath));
        Assert.Contains("\"GeneralMarkup\": 0.2", File.ReadAllText(PathConstants.CompanySettingsFilePath));
        // The company-scope markup is written only to the company file, never to the user file.
        Assert.DoesNotContain("GeneralMarkup", File.ReadAllText(PathConstants.UserSettingsFilePath));
    }

    [Fact]
    public void SettingOutsideItsUnitRangeIsAnError()
    {
        var app = AppServices.Create();
        var manager = app.Resolve<ISettingsManager>();
        var construction = Get<ConstructionSettings>(app);

        // A width of 800 is accepted and 801 is not, so 800 is the largest valid value.
        construction.Default19InchWidth = 800;
        Assert.Empty(manager.SectionsWithErrors);
        construction.Default19InchWidth = 801;
        // SectionsWithErrors names the section of the settings object that holds the invalid
        // value.
        Assert.Equal([construction.Section], manager.SectionsWithErrors);
    }

    [Fact]
    public async Task PriceTagCarriesSumWithSettingsMarkupsAndWeight()
    {
        var app = await AppServices.CreateAsync();
        TestRows.SeedTemplate(app);
        var pricing = Get<PriceCalculationSettings>(app);
        (pricing.MaterialPurchaseMarkup, pricing.MaterialMarkup, pricing.AssemblyBasePrice, pricing.GeneralMarkup) = (0.1, 0.5, 5, 0.1);
        var documents = app.Resolve<IDocumentManagerService>();
        var tag = new TaskCompletionSource<PriceTagChangedEventArgs>();
        // The TaskCompletionSource keeps the first TagChanged event; TrySetResult ignores any
        // later ones.
        app.Resolve<IPriceCalculationService>().TagChanged += (_, e) => tag.TrySetResult(e);

        await documents.NewDocumentAsync(1);
        await documents.ForceAssemble();
        // WaitAsync throws a TimeoutException if no tag arrives within ten seconds, which fails
        // the test.
        var e = await tag.Task.WaitAsync(TimeSpan.FromSeconds(10));

        // Material 10 + 4 = 14; +10 % = 15.4; +50 % = 23.1; + base 5 = 28.1; +10 % = 30.91.
        Assert.Equal(30.91, e.Price);
        Assert.Equal(2.5, e.Weight);
    }

    [Fact]
    public async Task ExportedUserDataImportsBack()
    {
        var app = await AppServices.CreateAsync();
        var manager = app.Resolve<ISettingsManager>();
        Get<ConstructionSettings>(app).Default19InchWidth = 600;
        manager.SaveSettings();
        AddPrice(app, "PNL-1", 12);
        var zip = Path.Combine(app.Folder, "export.cddt");
        var transfer = app.Resolve<IDataTransferService>();

        // The export writes exactly three entries. They are sorted before comparing, so their
        // order in the archive does not matter.
        Assert.True(transfer.ExportToFile(zip));
        using (var archive = ZipFile.OpenRead(zip))
            Assert.Equal(["CompanySettings", "UserDb", "UserSettings"], archive.Entries.Select(x => x.FullName).Order());
        // After the export, the width and prices change, so the import has something to revert:
        // the width back to 600 and the prices back to PNL-1 alone.
        Get<ConstructionSettings>(app).Default19InchWidth = 700;
        manager.SaveSettings();
        AddPrice(app, "LAT-1", 3);

        Assert.True(await transfer.ImportAllUserDataFromFile(zip));
        // The import replaces the files; LoadSettings brings the imported values into the
        // in-memory settings.
        manager.LoadSettings();
        Assert.Equal(600, Get<ConstructionSettings>(app).Default19InchWidth);
        Assert.Equal(["PNL-1"], app.Resolve<UserDataModel>().ComponentPrices.Select(x => x.Code));
    }

    [Fact]
    public async Task ImportFromNewerUserDbIsRefusedAndDbRestored()
    {
        var app = await AppServices.CreateAsync();
        app.Resolve<ISettingsManager>().SaveSettings();
        AddPrice(app, "PNL-1", 12);
        var zip = Path.Combine(app.Folder, "export.cddt");
        var transfer = app.Resolve<IDataTransferService>();
        Assert.True(transfer.ExportToFile(zip));
        // A history row naming a migration the app does not have makes the exported user database
        // count as newer than the app.
        EditUserDb(app, zip, "INSERT INTO __EFMigrationsHistory (MigrationId, ProductVersion) VALUES ($id, '10.0.15')", "29991231000000_Future");
        AddPrice(app, "LAT-1", 3);

        Assert.False(await transfer.ImportAllUserDataFromFile(zip));
        // The refused import leaves the current database as it was, including LAT-1, which was
        // added after the export.
        Assert.Equal(["LAT-1", "PNL-1"], app.Resolve<UserDataModel>().ComponentPrices.Select(x => x.Code).Order());
        Assert.Contains(app.Logged, x => x.Contains("cannot be newer"));
    }

    [Fact]
    public async Task ImportedOlderUserDbIsMigratedAndMigrationErrorsAreLogged()
    {
        var app = await AppServices.CreateAsync();
        app.Resolve<ISettingsManager>().SaveSettings();
        var zip = Path.Combine(app.Folder, "export.cddt");
        var transfer = app.Resolve<IDataTransferService>();
        Assert.True(transfer.ExportToFile(zip));
        // The last migration counts as not applied, so running it again meets its own tables.
        EditUserDb(app, zip, "DELETE FROM __EFMigrationsHistory WHERE MigrationId = $id", "20261213110129_CompleteUserDataModel");

        // The import still returns true: the SqliteException raised by the rerun migration is
        // logged, not thrown.
        Assert.True(await transfer.ImportAllUserDataFromFile(zip));
        Assert.Contains(app.Logged, x => x.Contains("SqliteException"));
    }

    [Fact]
    public async Task OobeCopiesShippedSampleOnceAndItOpens()
    {
        var mru = new List<string>();
        // TestMru records every path added to the recent-files list, so the test can see which
        // documents were added.
        var app = await AppServices.CreateAsync(register: r => r.RegisterInstance<IMruListService>(new TestMru(mru)));
        TestRows.SeedTemplate(app);
        // 010's build puts OobeResources (the sample) beside the program and on into this output; the app reads it from its own folder.
        var shipped = Assert.Single(Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "OobeResources")));
        // The shipped sample is copied into the local application folder's OobeResources, where
        // the feature reads it.
        var resource = Path.Combine(Directory.CreateDirectory(Path.Combine(PathConstants.LocalApplicationFolderPath, "OobeResources")).FullName, Path.GetFileName(shipped));
        File.Copy(shipped, resource, true);
        var sample = Path.Combine(Get<GeneralSettings>(app).DefaultDocumentSaveFolder, "Samples", Path.GetFileName(shipped));
        var oobe = app.Resolve<IOobeFeatures>();

        await oobe.Run();
        // The resource is changed before the second Run. A single MRU entry and OobeEnabled false
        // then show that the sample was copied and added only once.
        File.WriteAllText(resource, "second");
        await oobe.Run();

        Assert.Equal([sample], mru);
        Assert.False(Get<OobeSettings>(app).OobeEnabled);
        Assert.Contains("\"OobeEnabled\": false", File.ReadAllText(PathConstants.UserSettingsFilePath));
        Assert.Equal(LoadDocumentResult.Success, await app.Resolve<IDocumentManagerService>().OpenDocumentAsync(sample));
    }

    [Fact]
    public async Task ImperialCalculationGivesLengthQuantitiesInFeet()
    {
        var app = await AppServices.CreateAsync();
        Get<GeneralSettings>(app).UnitSystem = MILAVEX.CaseDesigner.Core.Units.UnitSystem.Imperial;
        var detail = new PriceCalculationDetail { CalculationUnit = ComponentCalculationUnit.Length, Quantity = 2.5, Price = 10 };

        // The private RecalculatePricesByUnitSystem is called by name; it changes the detail's
        // Quantity in place.
        Member<List<PriceCalculationDetail>>(app.Resolve<IPriceCalculationService>(), "RecalculatePricesByUnitSystem", new List<PriceCalculationDetail> { detail });

        Assert.Equal(8.2, detail.Quantity); // 2.5 m in ft, the unit the row is labelled with
    }

    [Fact]
    public void GroupsHiddenBeforeTheToolbarIsHiddenAreHiddenAgainWhenItIsShown()
    {
        var app = AppServices.Create();
        var groups = app.Resolve<IDisplayGroupService>();
        groups.SetGroups(["A", "B", "C"]);
        groups.HideDisplayGroup("B");

        // With the toolbar hidden, every group is listed, B included, in reverse order. Showing
        // the toolbar again brings back B's hidden state.
        groups.HideToolbar();
        Assert.Equal(["C", "B", "A"], groups.VisibleGroups);
        groups.ShowToolbar();

        Assert.Equal(["C", "A"], groups.VisibleGroups);
    }

    private static void AddPrice(AppServices app, string code, double price)
    {
        // The context comes from the container and is disposed after the single insert.
        using var db = app.Resolve<UserDataModel>();
        db.ComponentPrices.Add(Entities.ComponentPrice.Create(code, price));
        db.SaveChanges();
    }

    // Runs one statement (one parameter, $id) on the user database inside an exported zip.
    private static void EditUserDb(AppServices app, string zip, string sql, string id)
    {
        var file = Path.Combine(app.Folder, "edit.db");
        // Update mode lets the UserDb entry be extracted to a file, edited with SQLite and then
        // replaced.
        using var archive = ZipFile.Open(zip, ZipArchiveMode.Update);
        archive.GetEntry("UserDb")!.ExtractToFile(file, true);
        // Pooling=False makes disposing the connection release the file, so it can be read back
        // into the archive.
        using (var connection = new SqliteConnection($"Data Source={file};Pooling=False"))
        {
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            // The id is bound as the $id parameter rather than written into the SQL text.
            command.Parameters.AddWithValue("$id", id);
            command.ExecuteNonQuery();
        }
        // Creating an entry under an existing name would add a second UserDb entry, so the old one
        // is deleted first.
        archive.GetEntry("UserDb")!.Delete();
        archive.CreateEntryFromFile(file, "UserDb");
    }

    /// <summary>
    /// Only AddOrUpdateMruFile does anything: it appends the paths to the supplied list.
    /// </summary>
    private sealed class TestMru(List<string> added) : IMruListService
    {
        public Task LoadMruListAsync() => Task.CompletedTask;
        public Task Remove(MruPathItem item) => Task.CompletedTask;
        public Task AddOrUpdateMruFile(params string[] filePaths) { added.AddRange(filePaths); return Task.CompletedTask; }
        public IReadOnlyCollection<MruPathItem> Mru => [];
    }
}
