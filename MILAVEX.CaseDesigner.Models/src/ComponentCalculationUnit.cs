namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Picks how a component's quantity is counted: single items, cut lengths or surface area.
/// </summary>
public enum ComponentCalculationUnit
{
    Item = 0, //Used for parts that are just a single unit
    Lenght,//Used for parts like Extrusions that are cut pieces. We'll need length and angles.
    Surface,
    // Names callers use for the units above.
    None = Item,
    Length = Lenght,
    Area = Surface,
    LinearMeter = Lenght,
    EACH = Item,
    SQUARE_FOOT = Surface,
}
