namespace MILAVEX.CaseDesigner.Core.Controls;

/// <summary>
/// Specifies edit states.
/// </summary>
public enum EditMode
{
    /// <summary>
    /// Edit state: none, adding, or renaming.
    /// </summary>
    None,
    Add,
    Rename
}
