/*
 * Prism pub-sub event carrying DisplayGroupEventArgs between subscribers inside this assembly.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

internal class DisplayGroupsChangedEvent : PubSubEvent<DisplayGroupEventArgs>;
