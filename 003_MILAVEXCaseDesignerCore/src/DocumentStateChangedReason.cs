namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Why the state of a document changed.
/// </summary>
public enum DocumentStateChangedReason
{
    DocumentCreated,
    DocumentOpened,
    DocumentSaved,
    DocumentClosed,
    DocumentDirtyStateChanged,
    LastDocumentClosed,
    Activation,
    Open
}
