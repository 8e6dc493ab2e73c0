/*
 * Pairs a devDept Vector3D with an angle. Default is 90 about (0, 0, -1), and any nonzero angle,
 * including a negative one, counts as a rotation.
 */
using devDept.Geometry;
using Newtonsoft.Json;

namespace MILAVEX.CaseDesigner.Models;
public readonly record struct VectorRotation([property: JsonProperty("vector3D", Required = Required.Always)] Vector3D Vector3D, [property: JsonProperty("angle", Required = Required.Always)] double Angle)
{
    public static VectorRotation Default() => new(new Vector3D(0, 0, -1), 90);

    public bool IsRotation => Angle != 0;
}
