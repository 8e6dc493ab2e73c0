/*
 * Registers ApplicationContextService as the one shared IApplicationContextService in the Prism
 * container and returns the registry for chaining.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public static class ApplicationContextSetup
{
    public static IContainerRegistry UseApplicationContext(this IContainerRegistry registry)
    {
        registry.RegisterSingleton<IApplicationContextService, ApplicationContextService>();
        return registry;
    }
}
