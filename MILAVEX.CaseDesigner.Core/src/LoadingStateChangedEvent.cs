/*
 * Prism event announcing that a sender's loading state changed.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

public class LoadingStateChangedEvent : PubSubEvent<LoadingStateEventArgs>
{
}
