/*
 * Prism event that passes DataErrorsChangedEventArgs, naming the property whose errors changed, to
 * its subscribers.
 */
using Prism.Events;
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core;

public class DataErrorChangedEvent : PubSubEvent<DataErrorsChangedEventArgs>
{
}
