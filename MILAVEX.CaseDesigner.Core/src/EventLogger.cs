/*
 * Sends every message that reaches the local logger's OnLog hook on to the server as well, through
 * the injected API client.
 */
using AsyncAwaitBestPractices;

using MILAVEX.CaseDesigner.Core.ApiClient;

using Prism.Events;
using Prism.Logging;

using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core
{

    public class EventLogger : LocalOnlyEventLogger
    {
        private readonly IApiClient _apiClient;

        public EventLogger(IApiClient apiClient)
        {
            _apiClient = apiClient;
        }

        protected override void OnLog(string message, IDictionary<string, string> properties)
        {
            // Only the message text is sent to the server; the properties dictionary is dropped at
            // this point.
            LogToServer(message);
        }


        private void LogToServer(string message)
        {
            if (_apiClient == null)
                return;
            // The returned task is not awaited, so Log returns without waiting for the server call
            // to finish.
            _apiClient.CreateServerLogEntry(message).SafeFireAndForget();
        }
    }
}
