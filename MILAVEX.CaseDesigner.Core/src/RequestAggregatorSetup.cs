/*
 * Registers one shared RequestAggregator for IRequestAggregator and returns the registry for
 * chaining.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public static class RequestAggregatorSetup
{
    public static IContainerRegistry UseRequestAggregator(this IContainerRegistry registry)
    {
        registry.RegisterSingleton<IRequestAggregator, RequestAggregator>();
        return registry;
    }
}
