namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Why the state of a document changed. DocumentManagerService raises Activation (new document),
/// Open (opened from a file), DocumentSaved, DocumentDirtyStateChanged and LastDocumentClosed
/// (with no document).
/// </summary>
public enum DocumentStateChangedReason
{
    DocumentSaved,
    DocumentDirtyStateChanged,
    LastDocumentClosed,
    Activation,
    Open
}
