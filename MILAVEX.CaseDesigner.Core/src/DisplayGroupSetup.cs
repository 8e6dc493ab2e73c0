/*
 * Registers one shared DisplayGroupService for IDisplayGroupService and returns the registry for
 * chained registrations.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public static class DisplayGroupSetup
{
    public static IContainerRegistry UseDisplayGroups(this IContainerRegistry registry)
    {
        registry.RegisterSingleton<IDisplayGroupService, DisplayGroupService>();
        
        return registry;
    }
}
