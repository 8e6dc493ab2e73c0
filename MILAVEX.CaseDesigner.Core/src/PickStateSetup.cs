/*
 * Registers the pick-state service as a singleton in the Prism container.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core
{

    public static class PickStateSetup
    {
        public static IContainerRegistry UsePickState(this IContainerRegistry registry)
        {
            _ = registry.RegisterSingleton<IPickStateService, PickStateService>();
            return registry;
        }
    }
}
