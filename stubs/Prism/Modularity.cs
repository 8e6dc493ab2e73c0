// Stand-in for Prism (Prism.Core/Prism.Wpf modularity): small working replacement written from this project's callers.
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }

    public enum InitializationMode { WhenAvailable, OnDemand }

    public enum ModuleState { NotStarted, Initializing, Initialized }

    public interface IModuleInfo
    {
        string ModuleName { get; }
        Type ModuleType { get; }
        InitializationMode InitializationMode { get; }
        ModuleState State { get; set; }
    }

    public class ModuleInfo(Type moduleType, InitializationMode initializationMode) : IModuleInfo
    {
        public string ModuleName { get; } = moduleType.Name;
        public Type ModuleType { get; } = moduleType;
        public InitializationMode InitializationMode { get; } = initializationMode;
        public ModuleState State { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<IModuleInfo> Modules { get; }
        IModuleCatalog AddModule(IModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<IModuleInfo> _modules = new();

        public IEnumerable<IModuleInfo> Modules => _modules;

        public IModuleCatalog AddModule(IModuleInfo moduleInfo)
        {
            if (_modules.Any(m => m.ModuleName == moduleInfo.ModuleName))
                throw new InvalidOperationException($"A module named '{moduleInfo.ModuleName}' is already in the catalog.");
            _modules.Add(moduleInfo);
            return this;
        }
    }

    public static class ModuleCatalogExtensions
    {
        public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog, InitializationMode mode = InitializationMode.WhenAvailable) where T : IModule =>
            catalog.AddModule(new ModuleInfo(typeof(T), mode));
    }

    public interface IModuleManager
    {
        IEnumerable<IModuleInfo> Modules { get; }
        void Run();
        void LoadModule(string moduleName);
    }

    /// <summary>Builds each module through the container, then runs its RegisterTypes and OnInitialized once.</summary>
    public class ModuleManager(IModuleCatalog catalog, IContainerExtension container) : IModuleManager
    {
        public IEnumerable<IModuleInfo> Modules => catalog.Modules;

        /// <summary>Initializes the modules marked WhenAvailable; OnDemand ones wait for LoadModule.</summary>
        public void Run()
        {
            // Modules start in catalog order. Prism's module manager also orders them by each
            // module's DependsOn list, which this stub's IModuleInfo does not have.
            foreach (var module in Modules.Where(m => m.InitializationMode == InitializationMode.WhenAvailable).ToList())
                Initialize(module);
        }

        /// <summary>
        /// A name that is not in the catalog throws InvalidOperationException here. Prism throws
        /// its ModuleNotFoundException.
        /// </summary>
        public void LoadModule(string moduleName) =>
            Initialize(Modules.FirstOrDefault(m => m.ModuleName == moduleName)
                       ?? throw new InvalidOperationException($"Module '{moduleName}' is not in the catalog."));

        private void Initialize(IModuleInfo moduleInfo)
        {
            if (moduleInfo.State != ModuleState.NotStarted) return;
            moduleInfo.State = ModuleState.Initializing;
            // An exception from the module escapes unwrapped and leaves State at Initializing, so
            // the module is never retried. Prism wraps such failures in ModuleInitializeException.
            var module = (IModule)container.Resolve(moduleInfo.ModuleType);
            module.RegisterTypes(container);
            module.OnInitialized(container);
            moduleInfo.State = ModuleState.Initialized;
        }
    }
}
