/*
 * Acts as logger, analytics and crash service at once: Log writes just the message to standard
 * error, and TrackEvent and Report discard their input.
 */
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Core
{
    public class ConsoleLogger : ILogger, IAnalyticsService, ICrashesService
    {
        public void TrackEvent(string name, IDictionary<string, string>? properties)
        {
        }

        public void Report(Exception ex, IDictionary<string, string>? properties)
        {
        }

        public void Log(string message, IDictionary<string, string>? properties)
        {
            Console.Error.WriteLine(message);
        }
    }
}
