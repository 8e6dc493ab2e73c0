/*
 * Converts a DirectionalAxis into its surrogate or into a unit vector.
 */
using MILAVEX.CaseDesigner.Models;
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Core
{
    public static class SurrogateExtensions
    {
        public static DirectionalAxisSurrogate ConvertToSurrogate(this DirectionalAxis surroagte)
        {
            return new DirectionalAxisSurrogate(surroagte);
        }

        public static Vector3D ToVector3D(this DirectionalAxis directionalAxis)
        {
            Vector3D vector3D;

            // Maps the axis and sign to a signed unit vector; for example, Axis.Y with a
            // non-positive Direction gives AxisMinusY, (0, -1, 0). Any Axis other than X or Y,
            // including None, is treated as Z.
            switch (directionalAxis.Axis) 
            { 
                case Axis.X:
                    vector3D = (directionalAxis.Direction == Direction.Positive) ? Vector3D.AxisX : Vector3D.AxisMinusX;
                    break;

                case Axis.Y:
                    vector3D = (directionalAxis.Direction == Direction.Positive) ? Vector3D.AxisY : Vector3D.AxisMinusY;
                    break;

                case Axis.Z:
                default:
                    vector3D = (directionalAxis.Direction == Direction.Positive) ? Vector3D.AxisZ : Vector3D.AxisMinusZ;
                    break;
            }

            return vector3D;
        }
    }
}
