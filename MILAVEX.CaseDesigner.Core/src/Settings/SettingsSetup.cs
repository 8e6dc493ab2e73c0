using MILAVEX.CaseDesigner.Core.Settings.Models;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core.Settings
{
    /// <summary>
    /// Setup class for configuring the Settings Manager and related features.
    /// </summary>
    /// <remarks>This class provides extension methods for initializing and registering components required  by
    /// the Settings Manager in a Prism-based application. It enables the resolution and registration of settings
    /// implementations, allowing for centralized configuration and retrieval of application settings.</remarks>
    public static class SettingsSetup
    {
        /// <summary>
        /// Initializes the settings manager by loading settings from the resolved implementation.
        /// </summary>
        /// <remarks>This method resolves an instance of <see cref="ISettingsManager"/> from the provided
        /// container and calls its  <see cref="ISettingsManager.LoadSettings"/> method to load application settings.
        /// Ensure  that an implementation of <see cref="ISettingsManager"/> is registered in the container before
        /// calling this method.</remarks>
        /// <param name="containerProvider">The container provider used to resolve the settings manager. This must implement <see
        /// cref="IContainerProvider"/>.</param>
        public static void InitializeSettingsManager(this IContainerProvider containerProvider)
        {
            // A soft cast is used, so if resolution yields something that is not an
            // ISettingsManager, loading is skipped silently instead of throwing.
            if (containerProvider.Resolve(typeof(ISettingsManager)) is ISettingsManager settingsManager)
            {
                settingsManager.LoadSettings();
            }
        }

        /// <summary>
        /// Registers the settings manager and its dependencies into the specified container registry.
        /// </summary>
        /// <remarks>This method ensures that the settings manager is properly initialized and available
        /// for dependency injection. It registers the <see cref="IStoreOptions"/> instance, sets up the <see
        /// cref="ISettingsManager"/> as a singleton, and registers all implementations of <see cref="ISettings"/>
        /// found in loaded assemblies that match specific criteria.</remarks>
        /// <param name="registry">The container registry to which the settings manager and related components will be registered.</param>
        /// <param name="storeOptions">A delegate that allows configuration of the store options before registration.</param>
        /// <returns>The updated <see cref="IContainerRegistry"/> instance, allowing for method chaining.</returns>
        public static IContainerRegistry UseSettingsManager(this IContainerRegistry registry, Action<IStoreOptions> storeOptions)
        {
            var opts = new StoreOptions();
            // A null delegate is allowed; the defaults of StoreOptions are then registered
            // unchanged.
            storeOptions?.Invoke(opts);

            registry.RegisterInstance<IStoreOptions>(opts);
            // The registry registers itself so that types resolved later, such as the settings
            // manager, can take it as a dependency.
            registry.RegisterInstance(registry);
            // The options instance must be registered before the settings manager is first
            // resolved, because it is a singleton and keeps whatever it received first.
            registry.RegisterSingleton<ISettingsManager, SettingsManager>();

            // Every concrete ISettings type is registered under the same interface, so they are
            // meant to be resolved as a collection and not one by one.
            registry.RegisterISettingsImplements();

            return registry;
        }

        /// <summary>
        /// Retrieves the first settings object of type <typeparamref name="T"/> from the specified collection,  or
        /// creates a new instance of <typeparamref name="T"/> if no matching settings object is found.
        /// </summary>
        /// <typeparam name="T">The type of settings to retrieve. Must implement <see cref="ISettings"/> and  have a parameterless
        /// constructor.</typeparam>
        /// <param name="input">The collection of settings objects to search. If <see langword="null"/>, the method will return a new  instance
        /// of <typeparamref name="T"/>.</param>
        /// <returns>An instance of <typeparamref name="T"/> from the collection if a match is found;  otherwise, a new instance
        /// of <typeparamref name="T"/>.</returns>
        public static T GetByTypeOrDefault<T>(this IEnumerable<ISettings> input) where T : ISettings, new()
        {
            var list = input?.ToList();
            // The match is made on the simple type name, so two settings types with the same Name
            // in different namespaces cannot be told apart; the first one in the list wins.
            var x = list?.FirstOrDefault(x => x.ClassName == typeof(T).Name);
            // This also returns a fresh default when the name matches but the object is of another
            // type, for example a different class that has the same simple name.
            return x is T d ? d : Activator.CreateInstance<T>(); // Assume is from Settings deserialization so not logging in null or Error state
        }

        /// <summary>
        /// Registers implementations of the <see cref="ISettings"/> interface from non-system assemblies  in the current
        /// application domain with the specified container registry.
        /// </summary>
        /// <remarks>This method scans all assemblies in the current application domain, excluding
        /// system assemblies, for concrete implementations of the <see cref="ISettings"/> interface. Each  concrete
        /// implementation is registered as a singleton in the provided container  registry for the <see
        /// cref="ISettings"/> interface. <para> Use this method to automate registration  of <see cref="ISettings"/>
        /// implementations, ensuring that all relevant types in  the application are available for dependency
        /// injection. </para></remarks>
        /// <param name="registry">The container registry where the <see cref="ISettings"/> implementations will be registered.</param>
        /// <returns>The same <see cref="IContainerRegistry"/> instance  provided in the <paramref name="registry"/> parameter,
        /// allowing for  method chaining.</returns>
        private static IContainerRegistry RegisterISettingsImplements(this IContainerRegistry registry)
        {
            // Get all loaded assemblies in the current application domain
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                                               .Where(x => x.GetName().Name?.StartsWith("MILAVEX.") ?? false);

            // Only assemblies already loaded at call time are scanned. A MILAVEX assembly that is
            // loaded later contributes no settings types.
            foreach (var assembly in assemblies)
            {
                var types = new List<Type>();
                types.AddRange(
                        assembly.DefinedTypes
                        .Where(x => typeof(ISettings).IsAssignableFrom(x) && x != null && !x.IsInterface && !x.IsAbstract)
                        .Cast<Type>());

                var typesArray = types.ToArray();

                if (typesArray.Any())
                {
                    foreach (var type in typesArray)
                    {
                        // Registering a type that has already been registered adds another
                        // mapping, so calling this twice gives duplicate ISettings entries.
                        registry.RegisterSingleton(typeof(ISettings), type);
                    }
                }
            }

            return registry;
        }
    }
}
