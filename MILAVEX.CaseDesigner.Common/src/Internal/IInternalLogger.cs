/*
 * Internal logging contract; the level-taking Log overload defaults to Info when no level is
 * given.
 */
using System;

namespace MILAVEX.CaseDesigner.Common.Internal
{
    interface IInternalLogger
    {
        void LogError(string message);
        void LogWarning(string message);
        void LogInfo(string message);
        void Log(string message, LogLevel type = LogLevel.Info);
        void Log(Exception exception);
    }
}
