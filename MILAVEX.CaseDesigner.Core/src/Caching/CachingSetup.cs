using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using Prism.Ioc;

// ReSharper disable once CheckNamespace, make it super easy to use
namespace MILAVEX.CaseDesigner.Core.Caching;

public static class CachingSetup
{

    public static IContainerRegistry UseCaching(this IContainerRegistry registry)
    {
        MemoryCacheOptions options = new();

        // Default options are registered so the container can construct the singleton MemoryCache.
        registry.RegisterInstance<IOptions<MemoryCacheOptions>>(options);
        registry.RegisterSingleton<IMemoryCache, MemoryCache>();

        return registry;
    }

}
