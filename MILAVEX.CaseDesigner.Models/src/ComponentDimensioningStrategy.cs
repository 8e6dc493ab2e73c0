/*
 * Names how a component is dimensioned; members start at one, and Nominal takes five.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum ComponentDimensioningStrategy
{
    Boundary = 1,
    Cutout = 2,
    Center = 3,
    ExtrusionApertures = 4,
    // Names 014's callers use.
    Nominal,
    BoundingBox = Boundary,
    Actual = Cutout,
}
