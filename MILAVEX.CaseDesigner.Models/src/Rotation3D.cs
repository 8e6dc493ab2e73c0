/*
 * Immutable angle about a direction; JSON input must supply both direction and angle.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;
public readonly record struct Rotation3D([property: JsonProperty("direction", Required = Required.Always)] Direction3D Direction, [property: JsonProperty("angle", Required = Required.Always)] double Angle);
