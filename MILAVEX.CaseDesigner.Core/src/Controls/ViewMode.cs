using System.CodeDom.Compiler;

namespace MILAVEX.CaseDesigner.Core.Controls;

/// <summary>
/// Specifies title bar states.
/// </summary>
public enum ViewMode
{
    /// <summary>
    /// Title bar state: being edited, adding a view, or normal.
    /// </summary>
    Editing,
    ViewAdding,
    ViewNormal
}
