// Stand-in for Prism (Prism.DryIoc PrismApplication): small working replacement written from this project's callers.
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Services.Dialogs")]
[assembly: XmlnsPrefix("http://prismlibrary.com/", "prism")]

namespace Prism.DryIoc
{
    /// <summary>
    /// Start order: OnStartup → CreateContainerExtension → RegisterRequiredTypes → RegisterTypes →
    /// ConfigureModuleCatalog → CreateShell → InitializeShell → module initialisation (WhenAvailable
    /// modules) → OnInitialized.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        private IModuleCatalog _moduleCatalog = null!;

        public IContainerProvider Container => ContainerLocator.Container;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            ContainerLocator.SetContainerExtension(CreateContainerExtension());
            var container = ContainerLocator.Current;
            _moduleCatalog = CreateModuleCatalog();
            RegisterRequiredTypes(container);
            RegisterTypes(container);
            container.FinalizeExtension();
            ConfigureModuleCatalog(_moduleCatalog);
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => container.Resolve(type));
            // The shell is passed to InitializeShell without being auto-wired, so it only gets a
            // view model if its own XAML sets AutoWireViewModel. Prism auto-wires a shell whose
            // DataContext and AutoWireViewModel are both unset.
            if (CreateShell() is { } shell) InitializeShell(shell);
            InitializeModules();
            OnInitialized();
        }

        protected virtual IContainerExtension CreateContainerExtension() => new DryIocContainerExtension();

        protected virtual IModuleCatalog CreateModuleCatalog() => new ModuleCatalog();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(_moduleCatalog);
            containerRegistry.RegisterSingleton<IModuleManager, ModuleManager>();
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.Register<IDialogWindow, DialogWindow>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog) { }

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell) => MainWindow = shell;

        protected virtual void InitializeModules() => Container.Resolve<IModuleManager>().Run();

        protected virtual void OnInitialized() => MainWindow?.Show();
    }
}
