/*
 * Axis-aligned boxes held as a min and a max corner: a 3D box, and a 2D box that can be built by
 * projecting 3D corners onto one of six case views, then overlap-tested, moved or transformed. The
 * 2D box's methods change its corner points directly, so its getter-only properties do not make it
 * immutable.
 */
namespace MILAVEX.CaseDesigner.Core.EyeShot;

using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using System;

public class BoundingBox
{
    public BoundingBox()
    {
        BoxMin = Point3D.Origin;
        BoxMax = Point3D.Origin;
    }
    public BoundingBox(Point3D boxMin, Point3D boxMax)
    {
        // A null corner becomes a new zero point, so BoxMin and BoxMax are not null after this
        // constructor.
        BoxMin = boxMin ?? new Point3D(0, 0, 0);
        BoxMax = boxMax ?? new Point3D(0, 0, 0);
    }

    public Point3D BoxMin { get; }
    public Point3D BoxMax { get; }    
    public Size3D Size => new Size3D(BoxMin, BoxMax);

    public static bool operator ==(BoundingBox left, BoundingBox right)
        => left.BoxMin == right.BoxMin && left.BoxMax == right.BoxMax;

    public static bool operator !=(BoundingBox left, BoundingBox right)
        => !(left == right);

}

public class BoundingBox2D
{
    public BoundingBox2D(Point2D boxMin, Point2D boxMax)
    {
        BoxMin = boxMin ?? new Point2D(0, 0);
        BoxMax = boxMax ?? new Point2D(0, 0);
    }

    public BoundingBox2D(Point3D boxmin, Point3D boxmax, CaseView vieworientation)
    {
        // Each view keeps two of the three coordinates. Where one is negated, min and max swap so
        // BoxMin stays the lower corner; for example, Bottom turns X from 1..3 into -3..-1. Any
        // other view value leaves both corners null.
        switch (vieworientation)
        {
            case CaseView.Top:
                BoxMin = new Point2D(boxmin.X, boxmin.Z);
                BoxMax = new Point2D(boxmax.X, boxmax.Z);
                break;
            case CaseView.Bottom:
                BoxMin = new Point2D(-boxmax.X, boxmin.Z);
                BoxMax = new Point2D(-boxmin.X, boxmax.Z);
                break;
            case CaseView.Back:
                BoxMin = new Point2D(-boxmax.Y, boxmin.Z);
                BoxMax = new Point2D(-boxmin.Y, boxmax.Z);
                break;
            case CaseView.Left:
                BoxMin = new Point2D(boxmin.Y, boxmin.Z);
                BoxMax = new Point2D(boxmax.Y, boxmax.Z);
                break;
            case CaseView.Front:
                BoxMin = new Point2D(boxmin.X, boxmin.Y);
                BoxMax = new Point2D(boxmax.X, boxmax.Y);
                break;
            case CaseView.Right:
                BoxMin = new Point2D(boxmin.X, -boxmax.Y);
                BoxMax = new Point2D(boxmax.X, -boxmin.Y);
                break;
            default:
                break;
        }
    }

    public Point2D BoxMin { get; }
    public Point2D BoxMax { get; }
    public Size2D Size => new Size2D(BoxMin, BoxMax);

    /// <summary>
    /// Bounds are inclusive, so boxes that only share an edge count; for example, X 0..2 against
    /// 2..4 gives true.
    /// </summary>
    public bool DoOverlapOrTouch(BoundingBox2D other)
        => BoxMin.X <= other.BoxMax.X && BoxMax.X >= other.BoxMin.X && BoxMin.Y <= other.BoxMax.Y && BoxMax.Y >= other.BoxMin.Y;

    public void Translate(double dx = 0, double dy = 0)
    {
        BoxMin.X += dx;
        BoxMax.X += dx;
        BoxMin.Y += dy;
        BoxMax.Y += dy;
    }

    /// <summary>
    /// A rotation or mirror can leave the transformed min above the max; for example, a mirror in X
    /// turns 1 and 3 into -1 and -3. So each of X and Y is re-sorted afterwards.
    /// </summary>
    public void TransformBy(Transformation t)
    {
        BoxMin.TransformBy(t);
        BoxMax.TransformBy(t);

        // Keep the orientation of the BoundingBox
        var minX = Math.Min(BoxMin.X, BoxMax.X);
        var minY = Math.Min(BoxMin.Y, BoxMax.Y);
        var maxX = Math.Max(BoxMin.X, BoxMax.X);
        var maxY = Math.Max(BoxMin.Y, BoxMax.Y);

        BoxMin.X = minX;
        BoxMin.Y = minY;

        BoxMax.X = maxX;
        BoxMax.Y = maxY;
    }
}
