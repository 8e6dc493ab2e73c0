/*
 * Boots the WPF application under Prism with a DryIoc container. OnStartup parses the command-line
 * arguments, hooks global exception logging and runs the user and local database migrations before
 * handing over to Prism, which then calls RegisterTypes, ConfigureModuleCatalog and CreateShell
 * before OnInitialized. OnInitialized loads the modules, syncs app data and starts licence
 * validation. The licensing result handler then syncs customer-linked user data, fills the
 * component cache, opens a file named on the command line or the home screen, and redirects to
 * settings when any section has errors. The parsed options are the state carried from startup into
 * that handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AsyncAwaitBestPractices;
using CommandLine;
using Microsoft.Extensions.Configuration;
using MILAVEX.CaseDesigner.Common.Licensing;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.AppUpdater;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Caching;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Core.Database;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Features.OOBE;
using MILAVEX.CaseDesigner.Core.Mapping;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents;
using MILAVEX.CaseDesigner.Modules.ComponentManagement;
using MILAVEX.CaseDesigner.Modules.HomeScreen;
using MILAVEX.CaseDesigner.Modules.ModelRenderer;
using MILAVEX.CaseDesigner.Modules.ReportsScreen;
using MILAVEX.CaseDesigner.Modules.SettingsScreen;
using MILAVEX.CaseDesigner.Modules.SplashScreen;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Logging;
using Prism.Modularity;
using ParserResultExtensions = CommandLine.ParserResultExtensions;

namespace MILAVEX.CaseDesigner.NetFramework
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Created with the App itself rather than resolved from the container, so argument errors,
        /// migrations and unhandled exceptions can be logged before any registration exists.
        /// </summary>
        private readonly LocalOnlyEventLogger _logger = new LocalOnlyEventLogger();
        /// <summary>
        /// Starts as a default instance and is replaced only when parsing succeeds, so
        /// TryHandleOpenFile can read it without a null check even after bad arguments.
        /// </summary>
        private CommandLineOptions _commandLineOptions = new CommandLineOptions();

        /// <summary>
        /// async void because the WPF override returns void. base.OnStartup, which starts Prism's
        /// bootstrapping, runs only after both migrations complete. If a migration throws, the
        /// exception reaches the dispatcher handler set below and base.OnStartup is not reached.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            Parser.Default.ParseArguments<CommandLineOptions>(e.Args)
                .WithParsed(cmdOptions => { _commandLineOptions = cmdOptions; })
                .WithNotParsed(LogStartupArgsErrors);

            // Attached before the migrations so that failures inside them are logged.
            SetupExceptionHandling();
            // The user database is migrated before the local one, and both finish before any
            // registration that opens them.
            await DbManager.ExecuteUserDbMigrations(_logger);
            await DbManager.ExecuteLocalDbMigrations(AppSettings.LocalDbPathOverride, _logger);

            base.OnStartup(e);
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry
                .UseUserDb()
                .UseLocalDb(AppSettings.LocalDbPathOverride)
                .RegisterSingleton<ICaseComponentService, CaseComponentService>()
                .RegisterSingleton<IMenuService, MenuService>()
                .RegisterSingleton<IPriceCalculationService, PriceCalculationService>()
                .RegisterSingleton<Modules.SplashScreen.Interfaces.IShell, Views.MainWindow>()
                .UseSettingsManager(options =>
                {
                    // User and company settings are kept in separate files whose paths come from
                    // PathConstants.
                    options.UserStore = new FileSettingStore(PathConstants.UserSettingsFilePath, true);
                    options.CompanyStore = new FileSettingStore(PathConstants.CompanySettingsFilePath, true);
                })
                .UseParmeterManager()
                .UseLogging()
                .UseCaching()
                .UseDataServices()
                .UseApiClientWithLicensing(options =>
                {
                    // The API client's endpoint and key both come from AppSettings.
                    options.SetBaseUrl(AppSettings.ApiBaseAddress)
                        .SetApiKey(AppSettings.DataUpdateApiKey);
                })
                .UseAppUpdater(options =>
                {
                    // The updater and the data update below read the same AppUpdateBranch value.
                    options.Branch = AppSettings.AppUpdateBranch;
                })
                .UseDataUpdate(options =>
                {
                    options.SetAppBranch(AppSettings.AppUpdateBranch);
                })
                .UseDataTransfer()
                .UseKeyboardShortcuts()
                .UseNavigation()
                .UseDialogs()
                .UsePickState()
                .UseDisplayGroups()
                .UseApplicationCommmands()
                .UseDocumentManager()
                .UseMruList()
                .UseMapping()
                .UseLoadingState()
                .UseApplicationContext()
                .UseOobe()
                .UseRequestAggregator()
                .UseLicensing(
                    wsdlUrl: "https://licensing.example/qlmservice.asmx",
                    options =>
                    {
                        // Licence data is stored under the user data path.
                        options.LicenseFilePath = PathConstants.UserDataPath;
                        options.Product.Id = 2;

                        options.UseMockedClientService = AppSettings.UseMockLicensingService;
                        // Runs when the licensing code calls it, reading GeneralSettings as they
                        // are at that moment, that is, the customer last saved by
                        // UpdateLicenseCustomerSettings.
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
        /// Settings are initialised first so they are loaded before the modules are listed and
        /// AppInitializer runs against the container.
        /// </summary>
        protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
            Container.InitializeSettingsManager();

            // Only the splash screen loads as soon as it is available. The other modules are
            // OnDemand, but LoadModules loads all of them in OnInitialized.
            moduleCatalog
                .AddModule<SplashScreenModule>(InitializationMode.WhenAvailable)
                .AddModule<HomeScreenModule>(InitializationMode.OnDemand)
                .AddModule<ModelRendererModule>(InitializationMode.OnDemand)
                .AddModule<AdditionalComponentsModule>(InitializationMode.OnDemand)
                .AddModule<ReportsScreenModule>(InitializationMode.OnDemand)
                .AddModule<ComponentManagementModule>(InitializationMode.OnDemand)
                .AddModule<SettingsScreenModule>(InitializationMode.OnDemand);

            AppInitializer.Run(Container);
        }

        protected override Window CreateShell()
        {
            // Resolves the singleton registered for IShell, so one MainWindow instance is both the
            // shell and the splash module's IShell. The cast relies on that registration being a
            // Window.
            var shellWindow = (Window)Container.Resolve<Modules.SplashScreen.Interfaces.IShell>();
            // Lets the shell veto its own closing while a document is open.
            shellWindow.Closing += ShellWindow_Closing;

            return shellWindow;
        }

        /// <summary>
        /// App data, not user data, is synced here because the customer, and with it the user data,
        /// is known only after licence validation.
        /// </summary>
        protected override async void OnInitialized()
        {
            LoadModules();
            // The modules' screens stay shut until a valid licence navigates to one (see the handler).
            Container.Resolve<INavigationService>().DisableNavigation();

            await ExecuteDataUpdate(
                syncUserData: false,
                syncAppData: true);

            var licensingService = Container.Resolve<ILicensingService>();

            // If nothing resolves, the method stops here: no validation runs, navigation stays
            // disabled and the splash screen stays open.
            if (licensingService is null)
            {
                return;
            }

            SplashScreenModule.UpdateLoadStatusMessage("Validating license");
            // Subscribed before Validate so that a result raised synchronously inside Validate
            // still reaches the handler.
            licensingService.LicensingActionResultChanged += LicensingService_LicensingActionResultChanged;
            licensingService.Validate();
            // The shell appears whatever the result, also when Validate() swallowed an exception
            // and raised none; only a valid licence leads on to a screen (see the handler).
            SplashScreenModule.CloseSplashScreen();
        }

        /// <summary>
        /// Turns the CommandLineParser errors into (tag, message) pairs for a single log entry.
        /// Startup then continues with the default options.
        /// </summary>
        private void LogStartupArgsErrors(IEnumerable<Error> errors)
        {
            List<(string TagName, string ErrorMessage)> errorList = new();
            errorList.AddRange(errors.Select(e => (e.Tag.ToString(), e.ToString())));
            (string TagName, string ErrorMessage)[] errorListArray = errorList.ToArray();

            _logger.Log("Invalid startup parameters provided", errorListArray);
        }

        /// <summary>
        /// Works in two stages. For a new or offline-validated licence it first stores the
        /// customer, syncs user data when the customer id is usable, and rebuilds the component
        /// cache. For any successful result it then picks the start screen, runs the Oobe feature
        /// setup, starts the update check and checks settings. An online ValidationSuccessful skips
        /// the first stage. RevocationFailed clears the stored customer and shuts down, and other
        /// reasons do nothing.
        /// </summary>
        private async void LicensingService_LicensingActionResultChanged(object sender, LicenseActionEventArgs e)
        {
            if (e.ValidationChangedReason is LicenseActionType.NewLicense or LicenseActionType.ValidatedOffline)
            {
                // Runs before the user-data sync so that a changed customer's old user data is
                // cleared first.
                await UpdateLicenseCustomerSettings(e.License);

                if (e.License.Customer.Id.IsUsable())
                {
                    await ExecuteDataUpdate(
                        syncUserData: true,
                        syncAppData: false);
                }

                // Follows the user-data sync so the cache is built from the synced data.
                await InitializeComponentCache();
            }

            if (e.ValidationChangedReason is LicenseActionType.ValidationSuccessful
                or LicenseActionType.NewLicense
                or LicenseActionType.ValidatedOffline)
            {
                // Navigation happens first, so a settings error found by ValidateSettings later
                // replaces the screen chosen here.
                await TryHandleOpenFile();

                var oobeService = await OobeFeaturesSetup.ResolveAndRunOobeFeaturesAsync(Container);

                // Fire and forget, will check for updates during start up
                AppUpdaterSetup.ResolveAndStartUpdateCheckAsync(Container).SafeFireAndForget();

                ValidateSettings();
            }
            else if (e.ValidationChangedReason is LicenseActionType.RevocationFailed)
            {
                // Passes the empty licence through the same path as a real one. If it counts as
                // server-validated, the stored customer is overwritten and local user data is
                // cleared.
                await UpdateLicenseCustomerSettings(License.Empty);

                MessageBox.Show("License has been revoked. The application will now shut down", "License revoked.",
                    MessageBoxButton.OK, MessageBoxImage.Error);

                // Shutdown is skipped while a debugger is attached.
                if (!Debugger.IsAttached) ControlledShutdown();
            }
        }

        private void SetupExceptionHandling()
        {
            // The event cannot be cancelled, so the exception is only logged and the process still
            // ends.
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
                LogUnhandledException((Exception)e.ExceptionObject, "AppDomain.CurrentDomain.UnhandledException");

            DispatcherUnhandledException += (_, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                // Marking the exception handled keeps the app running after UI-thread exceptions,
                // including those escaping the async void methods in this class.
                e.Handled = true;
            };

            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                // Marks the faulted task's exception as observed after logging it.
                e.SetObserved();
            };
        }

        private void LogUnhandledException(Exception exception, string source)
        {
            // A fallback message is built first so that something is logged even if reading the
            // assembly name throws. The finally block writes whichever message is current.
            string message = $@"Unhandled exception ({source}).{Environment.NewLine}Exception details: {exception}";

            try
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();

                // This form names the assembly and its version but, unlike the fallback, not the
                // source.
                message = $@"Unhandled exception in {assemblyName.Name} v{assemblyName.Version}:{Environment.NewLine}Exception details: {exception}";
            }
            catch (Exception loggingException)
            {
                _logger.Log(loggingException);
            }
            finally
            {
                _logger.Log(message);
            }
        }

        /// <summary>
        /// A false result from CloseActiveDocument(false) cancels the window close. With no
        /// document manager the close proceeds. ControlledShutdown passes true instead.
        /// </summary>
        private void ShellWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IDocumentManagerService docManagerService = Container.Resolve<IDocumentManagerService>();

            if (docManagerService is null)
            {
                return;
            }

            bool success = docManagerService.CloseActiveDocument(false);

            e.Cancel = success == false;
        }

        /// <summary>
        /// The argument check sits outside the try, so asking for neither sync is the only way this
        /// method throws. Any other exception, including the one raised when DisableApiDbSync is
        /// set, is logged and swallowed, and startup continues with whatever data is already local.
        /// App data syncs before user data when both are requested, and progress goes to the splash
        /// screen.
        /// </summary>
        private async Task ExecuteDataUpdate(bool syncUserData, bool syncAppData)
        {
            if (!syncUserData && !syncAppData)
            {
                throw new ArgumentException("syncUserData and syncAppData cannot both be false here");
            }

            try
            {
                if (AppSettings.DisableApiDbSync) throw new Exception("WARNING API DB sync is disabled in app configuration");

                var dataUpdateService = Container.Resolve<IAllAppDataUpdateService>();

                if (syncAppData)
                {
                    await dataUpdateService.UpdateLocalAppData(SplashScreenModule.UpdateLoadStatusMessage);
                }

                if (syncUserData)
                {
                    await dataUpdateService.UpdateLocalUserData(SplashScreenModule.UpdateLoadStatusMessage);
                }
            }
            catch (Exception exception)
            {
                _logger.Log(exception);
            }
        }

        /// <summary>
        /// Does nothing for licences not validated on the server. If the saved id is A and the
        /// licence carries B, local user data is cleared. If it carries A, the data is kept. A null
        /// id always clears it. The new customer details are then saved.
        /// </summary>
        private async Task UpdateLicenseCustomerSettings(License license)
        {
            if (license.IsValidatedOnServer is false)
            {
                return;
            }

            ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();
            GeneralSettings licenseSettings = Container.Resolve<IEnumerable<ISettings>>().GetByTypeOrDefault<GeneralSettings>();

            if (license.Customer.Id is null || licenseSettings.LicensedCustomerId != license.Customer.Id)
            {
                await Container.Resolve<IAllAppDataUpdateService>().ClearLocalUserData();
            }

            licenseSettings.LicensedCustomerId = license.Customer.Id;
            licenseSettings.LicensedCustomerEmail = license.Customer.Email;
            licenseSettings.LicensedCustomerName = license.Customer.Name;
            licenseSettings.LicensedCustomerSalesRegion = license.Customer.SalesRegion;

            settingsManager.SaveSettings();
        }

        private async Task InitializeComponentCache()
        {
            var componentDataService = Container.Resolve<IComponentDataService>();

            if (componentDataService is null)
            {
                return;
            }

            // The cache is (re)built only after a licence result, never during OnInitialized.
            await componentDataService.InitilizeComponentCache(false);
        }

        /// <summary>
        /// Goes to the dimensions screen only when the open-file option is valid and loading
        /// returns Success or SanitizeError. Any other result, or no file, falls through to home. A
        /// missing document manager returns without navigating at all.
        /// </summary>
        private async Task TryHandleOpenFile()
        {
            var navService = Container.Resolve<INavigationService>();

            if (navService is null)
            {
                return;
            }

            if (_commandLineOptions.HasValidOpenFileName)
            {
                var docManagerService = Container.Resolve<IDocumentManagerService>();

                if (docManagerService is null)
                {
                    return;
                }

                // Only the bare name is shown, so a path ending in box1.xyz displays Opening
                // 'box1'.
                var file = Path.GetFileNameWithoutExtension(_commandLineOptions.OpenFileName);
                SplashScreenModule.UpdateLoadStatusMessage($"Opening '{file}'");
                // The open runs on a pool thread, and the await resumes on the UI thread for the
                // navigation that follows.
                var result = await Task.Run(async () => await docManagerService.OpenDocumentAsync(_commandLineOptions.OpenFileName));

                if (result == LoadDocumentResult.Success || result == LoadDocumentResult.SanitizeError)
                {
                    navService.NavigateTo(NavigationIds.NavDimensions);
                    return;
                }
            }

            navService.NavigateTo(NavigationIds.NavHome);
        }

        /// <summary>
        /// Loads every module not yet Initialized, which covers all the OnDemand ones, so their
        /// registrations exist before any navigation.
        /// </summary>
        private void LoadModules()
        {
            var moduleManager = Container.Resolve<IModuleManager>();

            foreach (var module in moduleManager.Modules)
            {
                if (module.State != ModuleState.Initialized)
                {
                    moduleManager.LoadModule(module.ModuleName);
                }
            }
        }

        /// <summary>
        /// Closes the active document with true, then ends the application. With no document
        /// manager it returns without shutting down.
        /// </summary>
        private void ControlledShutdown()
        {
            IDocumentManagerService docManagerService = Container.Resolve<IDocumentManagerService>();

            if (docManagerService is null)
            {
                return;
            }

            docManagerService.CloseActiveDocument(true);

            Current.Shutdown();
        }

        /// <summary>
        /// Sends the user to the settings screen when any section reports errors. Otherwise the
        /// screen chosen earlier stays.
        /// </summary>
        private void ValidateSettings()
        {
            ISettingsManager settingsManager = Container.Resolve<ISettingsManager>();

            if (settingsManager is null)
            {
                return;
            }

            if (settingsManager.SectionsWithErrors.Any())
            {
                INavigationService navService = Container.Resolve<INavigationService>();

                if (navService is not null)
                {
                    navService.NavigateTo(NavigationIds.NavSettings);
                }
            }
        }

        /// <summary>
        /// Hands the application folder path to Process.Start, then shuts down the current
        /// instance.
        /// </summary>
        private static void Restart()
        {
            Process.Start(PathConstants.LocalApplicationFolderPath);
            Current.Shutdown();
        }
    }
}
