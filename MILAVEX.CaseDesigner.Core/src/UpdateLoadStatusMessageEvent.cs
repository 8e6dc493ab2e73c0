/*
 * Prism event type that is also its own payload and carries a loading status message. Message can
 * only be set through Create.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

public class UpdateLoadStatusMessageEvent : PubSubEvent<UpdateLoadStatusMessageEvent>
{
    #region Properties

    public string Message { get; private set; }

    #endregion

    #region Methods

    /// <summary>
    /// The message is stored as given, including null or empty text.
    /// </summary>
    public static UpdateLoadStatusMessageEvent Create(string message) => new()
    {
        Message = message
    };

    #endregion
}
