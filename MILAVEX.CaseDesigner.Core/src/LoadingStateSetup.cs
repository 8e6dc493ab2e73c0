/*
 * Registers the loading state service as one shared instance, so all callers count requests
 * together.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public static class LoadingStateSetup
{
    public static IContainerRegistry UseLoadingState(this IContainerRegistry registry)
    {
        registry.RegisterSingleton<ILoadingStateService, LoadingStateService>();
        return registry;
    }
}
