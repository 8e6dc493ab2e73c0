namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes the load document result
/// </summary>
public enum LoadDocumentResult
{
    /// <summary>
    /// Result of a new or open request; only Success means a document was loaded.
    /// </summary>
    Success,
    FileNotFound,
    InvalidFile,
    DocumentAlreadyOpen,
    Cancelled,
    Failed,
    SanitizeError,
    BackupRestored
}
