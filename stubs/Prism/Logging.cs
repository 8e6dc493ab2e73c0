// Stand-in for Prism (Prism.Plugin.Logging): small working replacement written from this project's callers.
namespace Prism.Logging
{
    public interface IAnalyticsService
    {
        void TrackEvent(string name, IDictionary<string, string>? properties);
    }

    public interface ICrashesService
    {
        void Report(Exception ex, IDictionary<string, string>? properties);
    }

    public interface ILogger : IAnalyticsService, ICrashesService
    {
        void Log(string message, IDictionary<string, string>? properties);
    }

    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, string message) => logger.Log(message, (IDictionary<string, string>?)null);

        public static void Log(this ILogger logger, string message, params (string Key, string Value)[] properties) =>
            logger.Log(message, ToDictionary(properties));

        public static void Log(this ILogger logger, Exception ex) => logger.Log(ex, Array.Empty<(string, string)>());

        // An exception is written as its full text with the given properties, then reported as a crash.
        public static void Log(this ILogger logger, Exception ex, params (string Key, string Value)[] properties)
        {
            var dictionary = ToDictionary(properties);
            logger.Log(ex.ToString(), dictionary);
            logger.Report(ex, dictionary);
        }

        private static Dictionary<string, string> ToDictionary((string Key, string Value)[] properties)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var (key, value) in properties) dictionary[key] = value;
            return dictionary;
        }
    }
}

// The code imports these namespaces beside Prism.Logging; the types it uses all live in Prism.Logging.
namespace Prism.Plugin.Logging { internal static class NamespaceMarker { } }
namespace Prism.Plugin.Logging.Abstractions { internal static class NamespaceMarker { } }
