namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// The parts of the main window that can take focus.
/// </summary>
public enum ControlId
{
    None,
    ToolPalette,
    MainContent,
    ToolBar,
    StatusBar
}
