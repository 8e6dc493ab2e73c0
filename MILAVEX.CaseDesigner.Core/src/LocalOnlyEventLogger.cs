/*
 * Writes each logged message to the Windows event log under the source "CaseDesigner" as an Error
 * entry, then calls a virtual OnLog hook that subclasses can override to forward the message
 * elsewhere. TrackEvent and Report do nothing.
 */
using Prism.Logging;

using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MILAVEX.CaseDesigner.Core
{
    public class LocalOnlyEventLogger : ILocalOnlyLogger, ILogger, IAnalyticsService, ICrashesService
    {
        public void TrackEvent(string name, IDictionary<string, string> properties)
        { }

        public void Report(Exception ex, IDictionary<string, string> properties)
        { }

        public void Log(string message, IDictionary<string, string> properties)
        {
            // The try covers both steps, so if the event-log write throws, OnLog is skipped and
            // the exception is swallowed.
            try
            {
                _ = Debugger.IsAttached;
                EventLog.WriteEntry("CaseDesigner", message, EventLogEntryType.Error);
                OnLog(message, properties);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs only after the event-log write has succeeded.
        /// </summary>
        protected virtual void OnLog(string message, IDictionary<string, string> properties)
        { }
    }
}
