/*
 * Immutable three-coordinate value with value-based equality.
 */
namespace MILAVEX.CaseDesigner.Models;

public readonly record struct Position(double X, double Y, double Z);
