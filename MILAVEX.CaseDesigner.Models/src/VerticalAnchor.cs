/*
 * Immutable vertical orientation plus distance; JSON input must supply both values.
 */
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;
public readonly record struct VerticalAnchor([property: JsonProperty("orientation", Required = Required.Always)] VerticalOrientation Orientation, [property: JsonProperty("distance", Required = Required.Always)] double Distance);
