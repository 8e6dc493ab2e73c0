/*
 * Implements the internal logger interface with members that all do nothing, so every message and
 * exception passed to it is discarded.
 */
namespace MILAVEX.CaseDesigner.Common.Internal;

internal class ApiLogger : IInternalLogger
{
    public void LogError(string message) 
    { 
    }

    public void LogWarning(string message)
    {
    }

    public void LogInfo(string message)
    {
    }

    public void Log(string message, LogLevel type = LogLevel.Info)
    {
    }

    public void Log(Exception exception)
    {
    }
}
