/*
 * Registers the navigation service as a singleton in the Prism container.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core
{
    public static class NavigationSetup
    {
        public static IContainerRegistry UseNavigation(this IContainerRegistry registry)
        {
            _ = registry.RegisterSingleton<INavigationService, NavigationService>();
            return registry;
        }
    }
}
