/*
 * Horizontal alignment as a sign: Left is -1, Center 0, Right 1.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum HorizontalOrientation
{
    Center = 0,
    Left =-1,
    Right = 1,
    None = Center,
}
