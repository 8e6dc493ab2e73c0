/*
 * Prism pub-sub event that publishes a TransferResult to its subscribers.
 */
using MILAVEX.CaseDesigner.Core.DataTransfer;
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

public class TransferExecutedEvent : PubSubEvent<TransferResult>;
