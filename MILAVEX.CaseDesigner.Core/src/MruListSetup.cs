/*
 * Registers the recent-file service as a singleton in the Prism container.
 */
using MILAVEX.CaseDesigner.Core;

using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core
{
    public static class MruListSetup
    {
        public static IContainerRegistry UseMruList(this IContainerRegistry registry)
        {
            _ = registry.RegisterSingleton<IMruListService, MruListService>();
            return registry;
        }
    }
}
