namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Undefined is zero; the views after it take implicit values 1 to 8.
/// </summary>
public enum CaseView
{
    Undefined = 0,
    Front,
    Back,
    Left,
    Right,
    Top,
    Bottom,
    Inside,
    Trimetric
}
