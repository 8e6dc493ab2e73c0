/*
 * Runs the component manager and its data services against a fresh local and user database for
 * each test. CreateAsync seeds two catalogue components. Each test then loads a component into the
 * manager's ComponentStore, edits it and saves it. It checks the result by reading the user
 * database or by reloading the store. Edits to catalogue components become override rows in the
 * user database, while user components are rows of their own. Code validation, Excel export and
 * import, and the palette lookups all run on the same seeded data.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Ganss.Excel;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ComponentManagement;
using MILAVEX.CaseDesigner.Modules.ComponentManagement.Menu;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Menu;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Events;
using Prism.Ioc;
using Entities = MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.ComponentManagement;

[Collection(AppServices.Collection)]
public class ComponentManagementTests
{
    // The app's services plus the module's two service registrations (ComponentManagementModule.RegisterTypes itself names
    // its WPF views, so it cannot run here), on a local database holding a catalogue panel (cid-1) and a fastener (cid-2).
    private static async Task<(AppServices App, IComponentManager Manager)> CreateAsync()
    {
        // Both services are singletons, so every Resolve in a test returns the same manager.
        var app = await AppServices.CreateAsync(register: r => r
            .RegisterSingleton<IDesignerService, DesignerService>()
            .RegisterSingleton<IComponentManager, ComponentManager>());
        // The seeding context is disposed before the manager is resolved, so the rows are saved
        // before the manager starts loading.
        await using (var db = app.Resolve<Func<CaseDesignerModel>>()())
        {
            // Category 3 is seeded, but no component uses it.
            db.Categories.AddRange(TestRows.Category(1, ComponentCategory.Panels), TestRows.Category(2, ComponentCategory.Fasteners), TestRows.Category(3, ComponentCategory.Undefined));
            db.Binaries.AddRange(Asset(1), Asset(2));
            // Component sets Asset3DId to the component's id, so these rows rely on binaries 1 and
            // 2 above.
            db.Components.AddRange(Component(1, "P-1", "cid-1", 1), Component(2, "RIVET", "cid-2", 2));
            await db.SaveChangesAsync();
        }
        // The manager loads its lookup data in the background from its constructor: wait for it, so no query runs
        // into the next test's folder reset.
        var manager = app.Resolve<IComponentManager>();
        var loaded = new TaskCompletionSource();
        manager.LoadingFinished += (_, _) => loaded.TrySetResult();
        // The wait is capped at five seconds, so a manager that never raises LoadingFinished does
        // not hang the test; the test then goes on without waiting any longer.
        await Task.WhenAny(loaded.Task, Task.Delay(5000));
        return (app, manager);
    }

    /// <summary>
    /// For example, Asset(2) holds the single byte 2.
    /// </summary>
    private static Entities.Binary Asset(int id) => new(id, [(byte)id], "cd3d") { Description = "asset" };

    private static Entities.Component Component(int id, string code, string componentId, int categoryId)
    {
        // The description becomes the code plus " description", for example "P-1 description".
        // Later tests read this as the catalogue default shown as a watermark.
        var entity = Entities.Component.Create(id, code, true, componentId, defaultbaseprice: 10);
        (entity.Description, entity.CategoryId, entity.Asset3DId) = (code + " description", categoryId, id);
        return entity;
    }

    [Fact]
    public async Task LoadedComponentSavesChangedDrillingsAndDxfLayerInTheUserDatabase()
    {
        var (app, manager) = await CreateAsync();
        // The first argument is false here; the tests named for an admin pass true.
        await manager.LoadComponent(false, "cid-1");
        var store = manager.ComponentStore;
        Assert.Equal(("P-1", false), (store.Code, store.IsUserComponent));

        var drilling = new Drilling { X = 12.5, Y = 4, Diameter = 5 };
        store.SetDrillings([drilling]);
        store.CustomDrillingLayer = "layer-7";
        // Saving a catalogue component stores one ComponentPropertyOverrides row keyed by its
        // ComponentId, as the check below shows. The empty array is the asset content passed to
        // the save.
        Assert.True(await manager.SaveComponent([]));

        await using (var userDb = app.Resolve<Func<UserDataModel>>()())
            Assert.Equal("cid-1", (await userDb.ComponentPropertyOverrides.SingleAsync()).ComponentId);
        await manager.LoadComponent(false, "cid-1");
        // After the reload, the drilling and layer come back and Drillings reports a user
        // override, so the values were read from the override row.
        Assert.Equal(drilling, Assert.Single(manager.ComponentStore.Drillings!));
        Assert.Equal("layer-7", manager.ComponentStore.CustomDrillingLayer);
        Assert.True(manager.ComponentStore.HasUserOverridesFor(nameof(ComponentStore.Drillings)));
    }

    [Fact]
    public async Task NewUserComponentIsSavedToTheUserDatabaseLoadedAndRemoved()
    {
        var (app, manager) = await CreateAsync();
        await manager.LoadLookupData();
        manager.NewComponent(false);
        var store = manager.ComponentStore;
        (store.Code, store.Description, store.ComponentId) = ("usr 1", "User panel", "USR1_0A");
        store.SetDrillings([new Drilling { X = 3, Diameter = 6 }]);

        // The bytes 7, 8 and 9 become the component's 3D asset, which is read back after loading.
        Assert.True(await manager.SaveComponent([7, 8, 9]));
        await using (var userDb = app.Resolve<Func<UserDataModel>>()())
            Assert.Equal("USR1", (await userDb.UserComponent.SingleAsync()).Code);
        await manager.LoadComponent(false, "USR1_0A");
        Assert.Equal(("USR1", true, 3d), (manager.ComponentStore.Code, manager.ComponentStore.IsUserComponent, manager.ComponentStore.Drillings!.Single().X));
        Assert.Equal(new byte[] { 7, 8, 9 }, manager.ComponentStore.Asset3D!.Content);

        // Removing a user component empties the store and deletes its row from the user database.
        Assert.True(await manager.RemoveUserComponent());
        Assert.True(manager.ComponentStore.IsEmptyComponentStore);
        await using (var userDb = app.Resolve<Func<UserDataModel>>()())
            Assert.Empty(await userDb.UserComponent.ToListAsync());
    }

    [Fact]
    public async Task ComponentPropertiesExportedToExcelAreImportedBack()
    {
        var (app, manager) = await CreateAsync();
        // The store keeps the layer's Id, while the export writes its Name. The import maps the
        // name back to the Id, as the final check shows.
        var layer = app.Resolve<IEnumerable<ISettings>>().OfType<DxfGenerationSettings>().Single().DxfLayers.Last();
        await manager.LoadComponent(false, "cid-1");
        manager.ComponentStore.CustomDrillingLayer = layer.Id;
        Assert.True(await manager.SaveComponent([]));
        var transfer = app.Resolve<IComponentPropertyTransferService>();
        var file = Path.Combine(app.Folder, "components.xlsx");

        Assert.True((await transfer.ExportToExcelFile(file)).IsSuccess);
        // ExcelMapper reads the exported sheet into ExportableComponent rows: here one for P-1,
        // then one for RIVET.
        var rows = (await new ExcelMapper().FetchAsync<ExportableComponent>(file)).ToList();
        Assert.Equal(["P-1", "RIVET"], rows.Select(r => r.Code));
        Assert.Equal(layer.Name, rows[0].DrillingLayer);
        // The with expression copies the row with price 25 and a new description. The row list is
        // then written back to the sheet named "Case Designer Components".
        rows[0] = rows[0] with { Price = 25, Description = "Edited panel" };
        await new ExcelMapper().SaveAsync(file, rows, "Case Designer Components");
        var published = new List<TransferResult>();
        // PublisherThread runs the handler on the publishing thread, so the list is filled before
        // the import returns. Passing true keeps the subscriber reference alive.
        app.Resolve<IEventAggregator>().GetEvent<TransferExecutedEvent>().Subscribe(published.Add, ThreadOption.PublisherThread, true);
        var result = await transfer.ImportFromExcelFile(file);

        Assert.True(result.IsSuccess, result.Message);
        Assert.Equal(result.Message, Assert.Single(published).Message);
        await manager.LoadComponent(false, "cid-1");
        // The Price column of 25 arrives as BasePrice, and the layer name arrives as the layer Id.
        Assert.Equal((25d, "Edited panel", layer.Id), (manager.ComponentStore.BasePrice, manager.ComponentStore.Description, manager.ComponentStore.CustomDrillingLayer));
    }

    [Fact]
    public async Task UserEditOfACatalogueComponentIsAnOverrideThatTheDefaultValueClearsAndTheComponentIsNotRemovable()
    {
        var (_, manager) = await CreateAsync();
        await manager.LoadComponent(false, "cid-1");
        var store = manager.ComponentStore;

        store.Description = "Mine";
        // While the description differs from the catalogue text, that text is shown as the
        // watermark and the field counts as a user override.
        Assert.Equal(("Mine", "P-1 description", true), (store.Description, store.DefaultDescriptionWatermark, store.HasUserOverridesFor("Description")));
        // Setting the description back to the catalogue value clears both the watermark and the
        // override.
        store.Description = "P-1 description";
        Assert.Equal((null, false), (store.DefaultDescriptionWatermark, store.HasUserOverridesFor("Description")));
        // A catalogue component cannot be removed: the call returns false and the same store
        // instance stays loaded.
        Assert.False(await manager.RemoveUserComponent());
        Assert.Same(store, manager.ComponentStore);
    }

    [Fact]
    public async Task AdminCannotSaveACodeAnotherComponentHas()
    {
        var (_, manager) = await CreateAsync();
        await manager.LoadLookupData();
        await manager.LoadComponent(true, "cid-1");

        // Lower-case "rivet" still clashes with the seeded "RIVET".
        manager.ComponentStore.Code = "rivet";

        // The error is reported through GetErrors for "Code", and saving fails while it stands.
        Assert.Equal(["Code already exists"], manager.ComponentStore.GetErrors("Code").Cast<string>());
        Assert.False(await manager.SaveComponent([]));
        // Restoring the component's own code clears the error, so a component's own code does not
        // count as a clash.
        manager.ComponentStore.Code = "P-1";
        Assert.False(manager.ComponentStore.HasErrors);
    }

    [Fact]
    public async Task PalettesFindTheSavedComponentInTheComponentsMenu()
    {
        var (app, manager) = await CreateAsync();
        var menu = await app.Resolve<IMenuService>().GetComponentsBasedMenuAsync();
        await manager.LoadComponent(false, "cid-1");
        manager.ComponentStore.Description = "Renamed";
        Assert.True(await manager.SaveComponent([]));
        var saved = manager.ComponentStore.ToEventArgs(ComponentChangedReason.Update);

        // The palettes' constructors build WPF-synchronised collections: they are left out, and the lookups that
        // decide between reselecting the saved component and logging its absence run on the app's menu.
        T Palette<T>()
        {
            // GetUninitializedObject makes the view model without running a constructor, so every
            // field keeps its default except _currentMenu, which is set next by reflection.
            var palette = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            typeof(T).GetField("_currentMenu", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(palette, menu);
            return palette;
        }
        // The private GetOptionFromList is called by name with the saved component's event args.
        // It finds the option for cid-1 in the shared menu.
        var option = Member<ExtendedLookupOption?>(Palette<ComponentManagerPaletteViewModel>(), "GetOptionFromList", saved);
        Assert.Equal("cid-1", option?.ComponentId);
        // The additional components palette patches the option it shows when the change is an edit.
        Member<object?>(Palette<AdditionalComponentsPaletteViewModel>(), "UpdateComponentData", saved);
        Assert.Equal(saved.Title, option!.Title);
    }

    [Fact]
    public async Task FastenerOverrideGivenByCodeIsStored()
    {
        var (app, _) = await CreateAsync();
        var data = app.Resolve<IComponentDataService>();
        // The component cache is filled from the seeded components before the override naming
        // RIVET is saved.
        await data.InitilizeComponentCache();

        // The override gives the fastener as the seeded fastener's code.
        await data.SaveComponentPropertyOverridesAsync(new MILAVEX.CaseDesigner.Models.ComponentPropertyOverrides { ComponentId = "cid-1", FastenerCode = "RIVET" });

        await using var userDb = app.Resolve<Func<UserDataModel>>()();
        Assert.Equal("RIVET", (await userDb.ComponentPropertyOverrides.SingleAsync()).FastenerCode);
    }

    [Fact]
    public async Task AdminCannotGiveASavedUserComponentACodeAnotherComponentHas()
    {
        var (_, manager) = await CreateAsync();
        await manager.LoadLookupData();
        manager.NewComponent(false);
        var store = manager.ComponentStore;
        (store.Code, store.Description, store.ComponentId) = ("usr 1", "User panel", "USR1_0A");
        // The user component is saved once, then loaded with true and saved again unchanged. Both
        // saves must succeed before the clash is tested.
        Assert.True(await manager.SaveComponent([7]));
        await manager.LoadComponent(true, "USR1_0A");
        Assert.True(await manager.SaveComponent([7]));

        manager.ComponentStore.Code = "rivet";

        // A code that clashes after a case change is also refused for a saved user component.
        Assert.Equal(["Code already exists"], manager.ComponentStore.GetErrors("Code").Cast<string>());
        Assert.False(await manager.SaveComponent([7]));
    }

    [Fact]
    public async Task ShowInSelectionListsIsAUserOverrideOnlyOnceTheUserChangesIt()
    {
        var (_, manager) = await CreateAsync();
        await manager.LoadComponent(false, "cid-1");
        var store = manager.ComponentStore;

        // A freshly loaded component reports no override for the flag; toggling the flag creates
        // one.
        Assert.False(store.HasUserOverridesFor(nameof(ComponentStore.ShowInSelectionLists)));
        store.ShowInSelectionLists = !store.ShowInSelectionLists;
        Assert.True(store.HasUserOverridesFor(nameof(ComponentStore.ShowInSelectionLists)));
    }
}
