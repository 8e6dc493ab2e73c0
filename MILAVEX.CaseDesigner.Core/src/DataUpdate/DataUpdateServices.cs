/*
 * Registers the data update services in either a Prism container or a Microsoft service
 * collection. UseDataUpdate fills a DataUpdateConfiguration through the caller's callback and
 * registers it as an instance. It then registers both the full and the local update service as
 * singletons, while UseBasicDataUpdate registers only the local one.
 */
using Microsoft.Extensions.DependencyInjection;
using MILAVEX.CaseDesigner.Core.Settings;
using Prism.Ioc;
using Prism.Modularity;

namespace MILAVEX.CaseDesigner.Core.DataUpdate;

public class DataUpdateConfiguration
{
    /// <summary>
    /// Returns the same instance so that setters can be chained inside the configuration callback.
    /// </summary>
    public DataUpdateConfiguration SetAppBranch(string appBranch)
    {
        AppBranch = appBranch;

        return this;
    }

    /// <summary>
    /// Settable only through SetAppBranch; if the callback never sets it, it stays null and is
    /// passed as such to the version check.
    /// </summary>
    internal string AppBranch { get; private set; }
}

public static class DataUpdateSetup
{
    public static IContainerRegistry UseDataUpdate(this IContainerRegistry registry, Action<DataUpdateConfiguration> updateOptions)
    {
        var config = new DataUpdateConfiguration();
        // The callback runs before registration, so the registered instance already holds whatever
        // the caller set.
        updateOptions.Invoke(config);
        registry.RegisterInstance(config);
        
        // Both services are singletons; the full service also needs ISettingsManager in the
        // container.
        registry.RegisterSingleton<IAllAppDataUpdateService, AllAppDataUpdateService>();
        registry.RegisterSingleton<ILocalAppDataUpdateService, LocalAppDataUpdateService>();
        return registry;
    }
    
    public static IServiceCollection UseBasicDataUpdate(this IServiceCollection registry)
    {
        registry.AddSingleton<ILocalAppDataUpdateService, LocalAppDataUpdateService>();
        return registry;
    }
}
