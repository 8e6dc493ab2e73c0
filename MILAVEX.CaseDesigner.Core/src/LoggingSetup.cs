/*
 * Extension methods that register loggers. In the Prism container, ILogger and ILocalOnlyLogger
 * are separate singletons, so each resolves its own instance. In a Microsoft service collection,
 * ILogger is registered as ConsoleLogger instead.
 */
using Microsoft.Extensions.DependencyInjection;

using Prism.Ioc;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core
{
    public static class LoggingSetup
    {
        public static IContainerRegistry UseLogging(this IContainerRegistry registry)
        {
            _ = registry.RegisterSingleton<ILogger, EventLogger>()
                        .RegisterSingleton<ILocalOnlyLogger, LocalOnlyEventLogger>();
            return registry;
        }

        public static IServiceCollection UseConsoleLogging(this IServiceCollection registry)
        {
            _ = registry.AddSingleton<ILogger, ConsoleLogger>();
            return registry;
        }
    }
}
