/*
 * Writes log messages either to the Windows event log or, on other systems, to the console in a
 * color per level, skipping entries above a configured minimum level. Instances come only from
 * Create, which writes a startup line whatever that minimum is. Every public logging method
 * funnels into WriteLog, which filters by level and picks the output for each call.
 */
using System.Diagnostics;

namespace MILAVEX.CaseDesigner.Common.Internal;


internal class SimpleLogger : IInternalLogger
{
    private readonly string _loggerSource;
    private readonly LogLevel _minimumLogLevel;
    
    private SimpleLogger(string loggerSource, LogLevel minimumLogLevel)
    {
        _loggerSource = loggerSource;
        _minimumLogLevel = minimumLogLevel;
    }

    public static SimpleLogger Create(string loggerSource, LogLevel minimumLogLevel)
    {
        var logger = new SimpleLogger(loggerSource, minimumLogLevel);
        logger.LogAlways($"Logger initialized with minimum log level: {minimumLogLevel}");
        return logger;
    }

    /// <summary>
    /// Null messages are ignored, and so is any level other than Error, Warning and Info.
    /// </summary>
    public void Log(string message, LogLevel type = LogLevel.Info)
    {
        if (message is not null)
        {
            switch (type)
            {
                case LogLevel.Error:
                    LogError(message);
                    break;
                case LogLevel.Warning:
                    LogWarning(message);
                    break;
                case LogLevel.Info:
                    LogInfo(message);
                    break;
            }
        }
    }

    public void Log(Exception exception)
    {
        // Exception.ToString includes the type, message and stack trace, so the whole text is
        // written as one Error entry.
        WriteLog(exception.ToString(), LogLevel.Error);
    }

    public void LogError(string message)
    {
        WriteLog(message, LogLevel.Error);
    }

    public void LogWarning(string message)
    {
        WriteLog(message, LogLevel.Warning);
    }

    public void LogInfo(string message)
    {
        WriteLog(message, LogLevel.Info);
    }

    private void LogAlways(string message)
    {
        // Passing ignoreLogLevel writes the entry even when the minimum level would filter Info
        // out.
        WriteLog(message, LogLevel.Info, true);
    }

    private void WriteLog(string message, LogLevel logLevel, bool ignoreLogLevel = false)
    {
        // An entry is dropped when its level's enum value is greater than the minimum, so the
        // numeric order of LogLevel decides which levels pass.
        if (!ignoreLogLevel && logLevel > _minimumLogLevel)
        {
            return;
        }

        // The OperatingSystem.IsWindows guard also tells the platform analyzer that the
        // Windows-only EventLog calls below are reached only on Windows.
        if (OperatingSystem.IsWindows())
        {
            // The source is registered under the Application log the first time it is missing,
            // before any entry is written with it.
            if (!EventLog.SourceExists(_loggerSource))
            {
                EventLog.CreateEventSource(_loggerSource, "Application");
            }

            EventLogEntryType entryType = logLevel switch
            {
                LogLevel.Error => EventLogEntryType.Error,
                LogLevel.Warning => EventLogEntryType.Warning,
                LogLevel.Info => EventLogEntryType.Information,
                _ => EventLogEntryType.Information,
            };

            EventLog.WriteEntry(_loggerSource, message, entryType);
        }
        else
        {
            Console.ForegroundColor = logLevel switch
            {
                LogLevel.Error => ConsoleColor.Red,
                LogLevel.Warning => ConsoleColor.Yellow,
                LogLevel.Info => ConsoleColor.White,
                _ => ConsoleColor.White,
            };

            Console.WriteLine($"{logLevel}: {message}");

            // Resets the color to white so later console output does not keep the error or warning
            // color.
            Console.ForegroundColor = ConsoleColor.White;
        }
    }
}
