using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.AppUpdater;
using MILAVEX.CaseDesigner.Core.Caching;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Core.Database;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Features.OOBE;
using MILAVEX.CaseDesigner.Core.Mapping;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Events;
using Prism.Logging;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Tests.TestSupport;

/// <summary>
/// The app's services as App.RegisterTypes registers them (all but the WPF shell), on a fresh user
/// database, local database and settings files in a temp folder. Use in a class marked
/// [Collection(AppServices.Collection)]: the user database and settings paths (PathConstants) are
/// process-wide, so these tests run one at a time.
/// <code>var app = AppServices.Create(); var docs = app.Resolve&lt;IDocumentManagerService&gt;();</code>
/// The loggers and dialog services are replaced by recording ones (Logged, Dialogs); databases come from
/// Resolve&lt;CaseDesignerModel&gt;() / Resolve&lt;UserDataModel&gt;().
/// </summary>
public sealed class AppServices
{
    public const string Collection = "AppServices";

    /// <summary>Temp root that PathConstants' user, shared, documents and application folders point into.</summary>
    public static string Root { get; } = Directory.CreateTempSubdirectory("casedesigner-tests-").FullName;

    public DryIocContainerExtension Container { get; } = new();
    /// <summary>This instance's own folder (local database, scratch files).</summary>
    public string Folder { get; } = Directory.CreateTempSubdirectory("casedesigner-app-").FullName;
    public string LocalDbPath => Path.Combine(Folder, "LocalDb.db");
    /// <summary>Registered over the app's dialog services, which need WPF.</summary>
    public TestDialogs Dialogs { get; } = new();
    /// <summary>Everything the registered ILogger was handed.</summary>
    public List<string> Logged { get; } = new();

    /// <param name="apiBaseUrl">Where the API client points (stubs/ApiServer, when a test starts one).</param>
    /// <param name="register">Extra registrations after the app's chain (a module's RegisterTypes, test doubles).</param>
    public static AppServices Create(string apiBaseUrl = "http://127.0.0.1:9/", Action<IContainerRegistry>? register = null) =>
        Task.Run(() => CreateAsync(apiBaseUrl, register)).GetAwaiter().GetResult();

    public static async Task<AppServices> CreateAsync(string apiBaseUrl = "http://127.0.0.1:9/", Action<IContainerRegistry>? register = null)
    {
        var app = new AppServices();
        ContainerLocator.SetContainerExtension(app.Container);
        ResetFolders();
        await DbManager.ExecuteUserDbMigrations(new TestLogger(app.Logged));
        await DbManager.ExecuteLocalDbMigrations(app.LocalDbPath);
        SqliteConnection.ClearAllPools();

        app.RegisterTypes(apiBaseUrl);
        app.Container.RegisterInstance<ILogger>(new TestLogger(app.Logged));
        app.Container.RegisterInstance<ILocalOnlyLogger>(new TestLogger(app.Logged));
        app.Container.RegisterInstance<ISystemDialogService>(app.Dialogs)
            .RegisterInstance<IPopupDialogService>(app.Dialogs)
            .RegisterInstance<IMessageDialogService>(app.Dialogs);
        register?.Invoke(app.Container);

        // What App.ConfigureModuleCatalog does before the modules load.
        app.Container.InitializeSettingsManager();
        AppInitializer.Run(app.Container);
        return app;
    }

    public T Resolve<T>() => Container.Resolve<T>();

    // App.RegisterTypes, less the shell window (IShell), with the temp databases and a licence server on
    // 127.0.0.1. Three calls stop where WPF types would load; Complete finishes their part (see there).
    private void RegisterTypes(string apiBaseUrl)
    {
        // PrismApplication.RegisterRequiredTypes, less its WPF dialog window.
        Container.RegisterInstance<IModuleCatalog>(new ModuleCatalog())
            .RegisterSingleton<IModuleManager, ModuleManager>()
            .RegisterSingleton<IEventAggregator, EventAggregator>()
            .RegisterSingleton<IRegionManager, RegionManager>()
            .RegisterSingleton<IDialogService, DialogService>();
        Container
            .UseUserDb()
            .UseLocalDb(LocalDbPath)
            .RegisterSingleton<ICaseComponentService, CaseComponentService>()
            .RegisterSingleton<IMenuService, MenuService>()
            .RegisterSingleton<IPriceCalculationService, PriceCalculationService>();
        Complete(typeof(ISettings), () => Container.UseSettingsManager(options =>
        {
            options.UserStore = new FileSettingStore(PathConstants.UserSettingsFilePath, true);
            options.CompanyStore = new FileSettingStore(PathConstants.CompanySettingsFilePath, true);
        }));
        Container
            .UseParmeterManager()
            .UseLogging()
            .UseCaching()
            .UseDataServices()
            .UseApiClientWithLicensing(options => options.SetBaseUrl(apiBaseUrl).SetApiKey("test-api-key"))
            .UseAppUpdater(options => options.Branch = "test")
            .UseDataUpdate(options => options.SetAppBranch("test"))
            .UseDataTransfer()
            .UseKeyboardShortcuts()
            .UseNavigation();
        Complete(null, () => Container.UseDialogs());
        Container
            .UsePickState()
            .UseDisplayGroups()
            .UseApplicationCommmands();
        Complete(typeof(IDocumentManagerService).Assembly.GetType("MILAVEX.CaseDesigner.Core.IDocumentFileMigration"), () => Container.UseDocumentManager());
        Container
            .UseMruList()
            .UseMapping()
            .UseLoadingState()
            .UseApplicationContext()
            .UseOobe()
            .UseRequestAggregator()
            .UseLicensing(
                wsdlUrl: "http://127.0.0.1:9/qlmservice.asmx",
                options =>
                {
                    options.LicenseFilePath = PathConstants.UserDataPath;
                    options.Product.Id = 2;
                    options.UseMockedClientService = false;
                    options.CustomerDataInitializer = () =>
                    {
                        var licenseSettings = Container.Resolve<IEnumerable<ISettings>>().GetByTypeOrDefault<GeneralSettings>();
                        return new LicensedCustomer
                        {
                            Id = licenseSettings.LicensedCustomerId,
                            Name = licenseSettings.LicensedCustomerName,
                            Email = licenseSettings.LicensedCustomerEmail,
                            SalesRegion = licenseSettings.LicensedCustomerSalesRegion
                        };
                    };
                });
    }

    /// <summary>
    /// WPF's assemblies are not there at test run time. UseSettingsManager and UseDocumentManager register
    /// their services, then scan the MILAVEX assemblies' DefinedTypes, which throws at Core's WPF types:
    /// the scan is finished here the same way over the types that load (from the failing assembly on).
    /// UseDialogs registers its services, then stops at the dialog views (no service: nothing to scan).
    /// </summary>
    private void Complete(Type? service, Action use)
    {
        try
        {
            use();
            return;
        }
        catch (Exception ex) when (ex is ReflectionTypeLoadException or FileNotFoundException or TypeLoadException) { }

        if (service is null) return;
        var failed = false;
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name?.StartsWith("MILAVEX.") ?? false))
        {
            Type[] types;
            try { types = assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types.OfType<Type>().ToArray(); failed = true; }
            if (!failed) continue;
            foreach (var type in types.Where(x => service.IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract))
                Container.RegisterSingleton(service, type);
        }
    }

    // Each instance starts from empty user and shared folders (no user database, settings, MRU list or samples).
    private static void ResetFolders()
    {
        SqliteConnection.ClearAllPools();
        foreach (var folder in new[] { PathConstants.UserDataPath, PathConstants.SharedUserDataPath, PathConstants.UserDocumentPath })
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
        }
    }

    /// <summary>
    /// PathConstants reads special folders once (on Linux CommonApplicationData is the fixed
    /// /usr/share, and the application folder is the test host's); before any test touches it,
    /// its folders are pointed into <see cref="Root"/>.
    /// </summary>
    [ModuleInitializer]
    internal static void PointPathsAtTempFolder()
    {
        UserDataPath(null) = Path.Combine(Root, "AppData", "MilavexTelbetec", "CaseDesigner");
        SharedUserDataPath(null) = Path.Combine(Root, "ProgramData", "MilavexTelbetec", "CaseDesigner");
        UserDocumentPath(null) = Path.Combine(Root, "Documents", "CaseDesigner");
        LocalApplicationFolderPath(null) = Path.Combine(Root, "App");
        Directory.CreateDirectory(LocalApplicationFolderPath(null));
    }

    private const string PathConstantsType = "MILAVEX.CaseDesigner.Core.PathConstants, MILAVEX.CaseDesigner.Core";

    [UnsafeAccessor(UnsafeAccessorKind.StaticField, Name = "<UserDataPath>k__BackingField")]
    private static extern ref string UserDataPath([UnsafeAccessorType(PathConstantsType)] object? type);

    [UnsafeAccessor(UnsafeAccessorKind.StaticField, Name = "<SharedUserDataPath>k__BackingField")]
    private static extern ref string SharedUserDataPath([UnsafeAccessorType(PathConstantsType)] object? type);

    [UnsafeAccessor(UnsafeAccessorKind.StaticField, Name = "<UserDocumentPath>k__BackingField")]
    private static extern ref string UserDocumentPath([UnsafeAccessorType(PathConstantsType)] object? type);

    [UnsafeAccessor(UnsafeAccessorKind.StaticField, Name = "<LocalApplicationFolderPath>k__BackingField")]
    private static extern ref string LocalApplicationFolderPath([UnsafeAccessorType(PathConstantsType)] object? type);
}

[CollectionDefinition(AppServices.Collection, DisableParallelization = true)]
public class AppServicesCollection;

/// <summary>Logger that keeps what it is handed (messages and reported exceptions) in <paramref name="logged"/>; the reported exceptions also in <see cref="Reported"/>.</summary>
public sealed class TestLogger(List<string> logged) : ILocalOnlyLogger
{
    public List<Exception> Reported { get; } = [];
    public void Log(string message, IDictionary<string, string>? properties) { lock (logged) logged.Add(message); }
    public void TrackEvent(string name, IDictionary<string, string>? properties) { }
    public void Report(Exception ex, IDictionary<string, string>? properties) { lock (logged) { logged.Add(ex.ToString()); Reported.Add(ex); } }
}
