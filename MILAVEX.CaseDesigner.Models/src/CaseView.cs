/*
 * Names the views of a case; each later alias shares its member's numeric value.
 */
namespace MILAVEX.CaseDesigner.Models;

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
    Trimetric,
    Home,
    Panel,
    Custom,
    Isometric,
    No,
    ThreeD,
    Case,
    // Names callers use for the views above.
    None = Undefined,
    Unknown = Undefined,
    Unspecified = Undefined,
    Rear = Back,
    /// <summary>
    /// All shares zero with Undefined, so it compares equal to None, Unknown and Unspecified.
    /// </summary>
    All = Undefined,
    IsoView = Isometric,
    Plan = Top,
    TopPlan = Top,
    BottomPlan = Bottom,
    FrontElevation = Front,
    LeftElevation = Left,
    RightElevation = Right,
    RearElevation = Back
}
