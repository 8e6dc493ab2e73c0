/*
 * Mutable X, Y and Z direction components; the parameterless constructor yields the zero vector
 * (0, 0, 0).
 */
namespace MILAVEX.CaseDesigner.Models;

public class Direction3D
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public Direction3D()
    {
        X = 0;
        Y = 0;
        Z = 0;
    }

    public Direction3D(double x, double y, double z)
    {
        X = x;
        Y = y;
        Z = z;
    }
}
