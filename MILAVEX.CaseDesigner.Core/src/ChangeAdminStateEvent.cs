/*
 * Prism event whose bool payload carries a new admin state to its subscribers.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

public class ChangeAdminStateEvent : PubSubEvent<bool>
{
}
