/*
 * Registers the updater parts with Prism's container and resolves the service to run an update
 * check.
 */
using Prism.Ioc;
using System;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.AppUpdater;

public static class AppUpdaterSetup
{
    /// <summary>
    /// Applies the caller's options to a new configuration before registering it, so the Branch set
    /// there is the one the service receives.
    /// </summary>
    public static IContainerRegistry UseAppUpdater(this IContainerRegistry registry, Action<AppUpdaterConfiguration> updaterOptions)
    {
        AppUpdaterConfiguration appUpdaterConfiguration = new();
        updaterOptions(appUpdaterConfiguration);

        registry.RegisterInstance(appUpdaterConfiguration);
        registry.RegisterSingleton<UpdateDownloader>();
        registry.RegisterSingleton<IAppUpdaterService, AppUpdaterService>();

        return registry;
    }

    public static IAppUpdaterService? ResolveAppUpdaterService(this IContainerProvider containerProvider)
    {
        return containerProvider.Resolve<IAppUpdaterService>();
    }

    /// <summary>
    /// Awaits the whole check, including any download, before returning the provider; if resolution
    /// yields null, the check is skipped.
    /// </summary>
    public static async Task<IContainerProvider> ResolveAndStartUpdateCheckAsync(this IContainerProvider containerProvider)
    {
        var appUpdaterService = containerProvider.ResolveAppUpdaterService();

        if (appUpdaterService is not null)
        {
            await appUpdaterService.CheckForUpdatesAsync();
        }

        return containerProvider;
    }
}
