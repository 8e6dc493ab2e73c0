/*
 * Vertical alignment as a sign: Top is 1, Center 0, Bottom -1.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum VerticalOrientation
{
    Center = 0,
    Top =1,
    Bottom = -1,
    None = Center,
    Above = Top,
    Below = Bottom,
}
