/*
 * Couples an axis with a whole-number rotation amount as an immutable value.
 */
namespace MILAVEX.CaseDesigner.Models;
public readonly record struct AxisRotation(Axis Axis, int Rotation);
