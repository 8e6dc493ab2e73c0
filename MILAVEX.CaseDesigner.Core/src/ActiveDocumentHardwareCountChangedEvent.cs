/*
 * Prism pub/sub event type that also serves as its own payload, carrying the ids of case
 * components. Publishers build the payload with Create from a sequence of components.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

public class ActiveDocumentHardwareCountChangedEvent : PubSubEvent<ActiveDocumentHardwareCountChangedEvent>
{
    #region Properties

    public IReadOnlyList<string> ComponentIds { get; private set; }

    #endregion

    #region Methods

    public static ActiveDocumentHardwareCountChangedEvent Create(IEnumerable<CaseComponent> components)
    {
        var generatedEvent = new ActiveDocumentHardwareCountChangedEvent();

        var keys = new List<string>();

        // The ids are copied into a list here, in the components' order with duplicates kept, so
        // later changes to the source sequence do not change the payload.
        keys.AddRange(components.Select(x => x.ComponentId));

        generatedEvent.ComponentIds = new ReadOnlyEnumerable<string>(keys);

        return generatedEvent;
    }

    #endregion
}
