/*
 * Checks the application's shell wiring without a WPF window: every service the modules and the
 * shell register must resolve, a refused licence must keep the toolbar shut until home is
 * navigated to, a .cdd path on the command line must become the file to open, and price, weight
 * and title on MainWindowViewModel must follow the price service and the closing of the last
 * document. Failures caused only by WPF's absence are excused through NeedsWpf. Private container
 * registrations and an event's delegate are reached by reflection through Member.
 */
using System.Collections;
using System.Reflection;
using CommandLine;
using Microsoft.Extensions.Configuration;
using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents;
using MILAVEX.CaseDesigner.Modules.ComponentManagement;
using MILAVEX.CaseDesigner.Modules.HomeScreen;
using MILAVEX.CaseDesigner.Modules.ModelRenderer;
using MILAVEX.CaseDesigner.Modules.ReportsScreen;
using MILAVEX.CaseDesigner.Modules.SettingsScreen;
using MILAVEX.CaseDesigner.NetFramework;
using MILAVEX.CaseDesigner.NetFramework.ViewModels;
using MILAVEX.CaseDesigner.Core.Toolbar.Controls;
using MILAVEX.CaseDesigner.Tests.Modules;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Ioc;
using Prism.Modularity;

namespace MILAVEX.CaseDesigner.Tests.App;

[Collection(AppServices.Collection)]
public class AppShellTests
{
    // WPF registers the pack: scheme of the theme addresses (MainWindowViewModel) when it loads; here the test does.
    static AppShellTests()
    {
        // UriParser.Register throws if the scheme is already known, so the check comes first; the
        // static constructor runs once, before any test of the class.
        if (!UriParser.IsKnownScheme("pack")) UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
    }

    // The app's modules in ConfigureModuleCatalog's order, less the splash (its constructor takes the WPF shell).
    private static readonly Type[] AppModules =
    [
        typeof(HomeScreenModule), typeof(ModelRendererModule), typeof(AdditionalComponentsModule),
        typeof(ReportsScreenModule), typeof(ComponentManagementModule), typeof(SettingsScreenModule)
    ];

    // True when the failure is only WPF's absence at test run time (its assemblies, or types that derive from them).
    private static bool NeedsWpf(Exception? e) => e switch
    {
        FileNotFoundException f => f.FileName?.Split(',')[0] is "PresentationFramework" or "PresentationCore" or "WindowsBase" or "System.Xaml",
        ReflectionTypeLoadException r => r.LoaderExceptions.All(NeedsWpf),
        null => false,
        _ => NeedsWpf(e.InnerException)
    };

    /// <summary>
    /// Test double: Raise fires TagChanged at once, on the calling thread, and
    /// GetPriceCalculationAsync throws, so a test that reaches a price calculation fails.
    /// </summary>
    private sealed class PriceTags : IPriceCalculationService
    {
        public event EventHandler<PriceTagChangedEventArgs>? TagChanged;
        public void Raise(double price, double weight) => TagChanged?.Invoke(this, new PriceTagChangedEventArgs(price, weight));
        public Task<PriceCalculation> GetPriceCalculationAsync(IEnumerable<CaseComponent> components) => throw new NotSupportedException();
    }

    [Fact]
    public void AppRegistrationsResolveEveryServiceOfTheModulesAndTheShell()
    {
        var app = AppServices.Create();
        // Failures are collected rather than thrown, so a single run names every service that does
        // not resolve.
        var failures = new List<string>();
        // What needs WPF to load can only be built on Windows: the modules whose RegisterTypes name their views
        // (home, settings, component management) and the services that scan or build WPF types.
        void Try(string what, Action action)
        {
            // The filtered catch must come first: it records any failure not caused by WPF's
            // absence, and the bare catch after it drops only the WPF ones.
            try { action(); }
            catch (Exception e) when (!NeedsWpf(e)) { failures.Add($"{what}: {e.GetBaseException().Message}"); }
            catch (Exception) { }
        }
        // Each module registers its types into the same container before the scan below, so its
        // registrations are included in it.
        foreach (var module in AppModules)
            Try(module.Name, () => ((IModule)app.Container.Resolve(module)).RegisterTypes(app.Container));

        // The container's private _registrations dictionary is read by name; its keys are the
        // registered service types, copied to a list before any resolution runs.
        var registered = Member<IDictionary>(app.Container, "_registrations");
        foreach (var service in registered.Keys.Cast<Type>().ToList())
            Try(service.Name, () => app.Container.Resolve(service));
        // Single() requires each view model to have exactly one constructor; each of its parameter
        // types is resolved on its own, so a failure names that parameter's type.
        foreach (var parameter in new[] { typeof(MainWindowViewModel), typeof(NetFramework.Core.Controls.LicenseActivationInputViewModel) }
                     .SelectMany(vm => vm.GetConstructors().Single().GetParameters()))
            Try(parameter.ParameterType.Name, () => app.Container.Resolve(parameter.ParameterType));

        // Comparing the joined list with an empty string puts every failure, one per line, into
        // the assertion message.
        Assert.Equal("", string.Join("\n", failures));
    }

    [Fact]
    public async Task StartStaysBehindTheLicenceAndAnEnteredKeyIsRefused()
    {
        // The settings shipped beside the program keep the real licence client (the stand-in, which refuses).
        var settings = new ConfigurationBuilder().AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build();
        Assert.False(settings.GetValue<bool>("UseMockLicensingService"));
        Assert.Equal("http://127.0.0.1:5080/", settings["ApiBaseAddress"]);

        var app = AppServices.Create(register: c => c.RegisterInstance<IKeyboardShortcutService>(new NoKeyboardShortcuts()));
        var shell = app.Resolve<MainWindowViewModel>();
        var licensing = app.Resolve<ILicensingService>();
        var events = new List<LicenseActionEventArgs>();
        // The handler is attached before Validate so the validation event is recorded too.
        licensing.LicensingActionResultChanged += (_, e) => events.Add(e);

        licensing.Validate();
        await licensing.Activate("ABCD-EFGH-IJKL-MNOP");

        Assert.Equal([LicenseActionType.ValidationFailed, LicenseActionType.ActivationStarted, LicenseActionType.ActivationFailed],
            events.Select(e => e.ValidationChangedReason));
        Assert.False(string.IsNullOrEmpty(events[^1].Message));
        Assert.False(licensing.License.IsValid);
        Assert.False(shell.CurrentUserIsAdmin);
    }

    // A module adding its screens the way the app's modules do (ModuleBase), with view types that load here.
    private sealed class Screens(INavigationService navigation) : ModuleBase(navigation)
    {
        protected override void OnInitialized(IContainerProvider containerProvider)
        {
            // object and string serve as view types that load without WPF; the two buttons give
            // the count of 2 checked below.
            AddNavigationButton<object, object>(NavigationIds.NavHome);
            AddNavigationButton<string, string>(NavigationIds.NavSettings);
        }
    }

    [Fact]
    public async Task ToolbarStaysShutUntilAValidLicenceNavigatesHome()
    {
        // Records each navigation request so the test can see whether, and where, navigation
        // happened.
        var regions = new RecordingRegionManager();
        var app = await ModuleTestData.CreateAsync(regions);
        var toolbar = app.Resolve<MainToolBarViewModel>();
        var navigation = app.Resolve<INavigationService>();
        IModule module = new Screens(navigation);
        module.RegisterTypes(app.Container);
        module.OnInitialized(app.Container);
        // Right after the module initializes, both buttons are enabled; only DisableNavigation
        // shuts them.
        Assert.All(toolbar.Buttons, b => Assert.True(b.IsEnabled));

        // App.OnInitialized: modules loaded, navigation shut, then the licence (the stand-in refuses).
        navigation.DisableNavigation();
        app.Resolve<ILicensingService>().Validate();
        // A refused licence leaves both buttons in place, disabled, and requests no navigation.
        Assert.Equal(2, toolbar.Buttons.Count);
        Assert.All(toolbar.Buttons, b => Assert.False(b.IsEnabled));
        Assert.Empty(regions.Requests);

        // What the handler of a valid licence ends in (TryHandleOpenFile with no file).
        navigation.NavigateTo(NavigationIds.NavHome);
        // Navigating home enables the buttons again.
        Assert.All(toolbar.Buttons, b => Assert.True(b.IsEnabled));
        // NavHome was registered with object as its view, so the first request targets
        // ContentRegion with source "Object"; the part after '?' is dropped before comparing.
        Assert.Equal(("ContentRegion", "Object"), (regions.Requests[0].Region, regions.Requests[0].Source.Split('?')[0]));
    }

    [Fact]
    public void CddPathGivenToTheAppIsTheFileOpenedAfterStart()
    {
        // A fresh temporary folder and a name with a space; the empty file only has to exist.
        var file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "case 1.cdd");
        File.WriteAllText(file, "");

        var options = Parser.Default.ParseArguments<CommandLineOptions>([file]).Value;

        Assert.Equal(file, options.OpenFileName);
        // HasValidOpenFileName looks at the disk each time it is read, so deleting the file turns
        // it false.
        Assert.True(options.HasValidOpenFileName);
        File.Delete(file);
        Assert.False(options.HasValidOpenFileName);
    }

    [Fact]
    public void UnknownOptionIsReportedAndStartGoesOnWithoutAFile()
    {
        // As App.OnStartup: the default options stay and the errors go to the log.
        var options = new CommandLineOptions();
        // Starts empty, so the Contains check fails if WithNotParsed never runs.
        IEnumerable<Error> logged = [];

        Parser.Default.ParseArguments<CommandLineOptions>(["--bogus", "x.cdd"])
            .WithParsed(parsed => options = parsed)
            .WithNotParsed(errors => logged = errors);

        // The parser reports the option name without its leading dashes.
        Assert.Contains(logged, e => e is UnknownOptionError { Token: "bogus" });
        // options keeps its default instance because WithParsed was never called.
        Assert.False(options.HasValidOpenFileName);
    }

    [Fact]
    public void ShellShowsPriceAndWeightAndClearsThemWhenTheLastDocumentCloses()
    {
        var prices = new PriceTags();
        var app = AppServices.Create(register: c => c
            .RegisterInstance<IKeyboardShortcutService>(new NoKeyboardShortcuts())
            .RegisterInstance<IPriceCalculationService>(prices));
        var shell = app.Resolve<MainWindowViewModel>();
        var documents = app.Resolve<IDocumentManagerService>();

        // The handler runs at once, so the shell already shows 1234.5 and 12.25 on the next line.
        prices.Raise(1234.5, 12.25);
        Assert.Equal((1234.5, 12.25), (shell.CasePrice, shell.CaseWeight));

        // What CloseActiveDocument raises (the dispatcher hop it takes needs WPF).
        var stateChanged = Member<EventHandler<DocumentStateChangedEventArgs>>(documents, nameof(IDocumentManagerService.ActiveDocumentStateChanged));
        // The document argument is null here; only the reason is read for this case.
        stateChanged(documents, new DocumentStateChangedEventArgs(DocumentStateChangedReason.LastDocumentClosed, null!));

        // When the last document closes, price and weight go back to zero, no document is active
        // and the title is the plain application name.
        Assert.Equal((0d, 0d, false), (shell.CasePrice, shell.CaseWeight, shell.HasActiveDocument));
        Assert.Equal(ApplicationConstants.LongAppName, shell.Title);
    }
}
