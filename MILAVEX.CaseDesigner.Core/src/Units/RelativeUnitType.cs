/*
 * Classifies units as single, length or area, and the last three names are aliases of those
 * values.
 */
namespace MILAVEX.CaseDesigner.Core.Units;

public enum RelativeUnitType
{
    Single,
    Length,
    Area,
    None = Single,
    LengthBased = Length,
    AreaBased = Area
}
