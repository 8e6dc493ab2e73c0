/*
 * Event carrying a TransferResult; published after each successful component import.
 */
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.Events;

namespace MILAVEX.CaseDesigner.Core;

public class TransferExecutedEvent : CompositeUpdatingEvent<TransferResult>
{
}
