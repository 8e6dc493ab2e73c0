/*
 * Immutable three-axis size whose equality compares the X, Y and Z values.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models
{
  public readonly record struct Size(double X, double Y, double Z);
}
