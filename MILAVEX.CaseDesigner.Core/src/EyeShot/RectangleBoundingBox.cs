namespace MILAVEX.CaseDesigner.Core.EyeShot;

using devDept.Geometry;
using System;

public class RectangleBoundingBox
{
    Point2D _min = Point2D.Origin;
    Point2D _max = Point2D.Origin;

    public RectangleBoundingBox() { }

    public RectangleBoundingBox(Point2D min, Point2D max) { _min = min; _max = max; }


    /// <summary>
    /// Mirrors about the origin axis. Negated bounds swap roles to keep min below max. Example: X
    /// from 1 to 3 mirrors to X from -3 to -1.
    /// </summary>
    public RectangleBoundingBox Mirror(MirrorType mirrorType)
    {
        // Works on clones so the original box is not changed.
        var min = (Point2D)_min.Clone();
        var max = (Point2D)_max.Clone();

        if (mirrorType == MirrorType.Horizontal)
        {
            min.X = -BoxMax.X;
            max.X = -BoxMin.X;
        }

        if (mirrorType == MirrorType.Vertical)
        {
            min.Y = -BoxMax.Y;
            max.Y = -BoxMin.Y;
        }

        return new RectangleBoundingBox(min, max);
    }

    // Layout (all resulting from 4 corners min and max)
    public Point2D LowerLeft => _min;
    public Point2D UpperLeft => new Point2D(LowerLeft.X, UpperRight.Y);
    public Point2D UpperRight => _max;
    public Point2D LowerRight => new Point2D(UpperRight.X, LowerLeft.Y);

    // Common Synonymy
    public Point2D BoxMin => _min;
    public Point2D BoxMax => _max;
    public Point2D Center => (_min + _max) / 2;
    /// <summary>
    /// Absolute value gives a positive size even if the corners were given in reverse order.
    /// </summary>
    public double Width => Math.Abs(_max.X - _min.X);
    public double Height => Math.Abs(_max.Y - _min.Y);
    public double Left => _min.X;
    public double Right => _max.X;
    public double Bottom => _min.Y;
    public double Top { get => _max.Y; }

    /// <summary>
    /// With Horizontal or Vertical only that axis is tested; otherwise both axes are. Edges are
    /// inclusive.
    /// </summary>
    public bool Contains(RectangleBoundingBox other, Orientation orientation = Orientation.Undefined)
    {
        switch (orientation)
        {
            case Orientation.Horizontal:
                return other.BoxMin.X >= Left && other.BoxMax.X <= Right;
            case Orientation.Vertical:
                return other.BoxMin.Y >= Bottom && other.BoxMax.Y <= Top;
            default:
                return other.BoxMin.X >= Left &&
                    other.BoxMin.Y >= Bottom &&
                    other.BoxMax.X <= Right &&
                    other.BoxMax.Y <= Top;
        }
    }

    /// <summary>
    /// A null point is never contained.
    /// </summary>
    public bool Contains(Point2D point) => point is not null && point.X >= Left && point.X <= Right && point.Y >= Bottom && point.Y <= Top;

    /// <summary>
    /// Strict comparisons: boxes that only touch do not overlap, unlike
    /// BoundingBox2D.DoOverlapOrTouch.
    /// </summary>
    public bool DoOverlap(RectangleBoundingBox other) => other.Left < Right && other.Right > Left && other.Bottom < Top && other.Top > Bottom;
}

#if false // Second copy of MirrorType, left out of the build: the fuller one is in EyeShot/Enums.cs.
/// <summary>
/// Enum to define the mirror type
/// </summary>
public enum MirrorType
{
    /// <summary>
    /// The horizontal mirror
    /// </summary>
    Horizontal,
    /// <summary>
    /// The vertical mirror
    /// </summary>
    Vertical
}
#endif
