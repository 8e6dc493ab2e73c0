namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Undefined is zero; later members are numbered implicitly, so insert new ones only at the end.
/// </summary>
public enum ComponentCategory
{
    Undefined = 0,
    Panels,
    Extrusions,
    Latches,
    Hinges,
    Handles,
    Dishes,
    Corners,
    Feet,
    Castors,
    CastorBoards,
    Padding,
    DividerParts,
    Fasteners,
    UiComponents,
    Miscellaneous
}
