/*
 * Names a coordinate axis; None and YAxis alias Undefined and Y.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum Axis
{
    Undefined = 0,
    X,
    Y,
    Z,
    None = Undefined,
    YAxis = Y
}
