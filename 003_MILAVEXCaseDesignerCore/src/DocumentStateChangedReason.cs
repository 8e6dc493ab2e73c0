namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Why the state of a document changed. DocumentManagerService raises Activation (new document),
/// Open (opened from a file), DocumentSaved, DocumentDirtyStateChanged and LastDocumentClosed
/// (with no document); DocumentCreated, DocumentOpened and DocumentClosed are not raised.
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
