// Stand-in for devDept Eyeshot (devDept.Geometry): plain value types written from this project's callers; they compute honestly.
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;

namespace devDept.Geometry;

public enum planeIntersectionType { Intersecting, Coplanar, ParallelNotCoplanar, Parallel = ParallelNotCoplanar }
public enum booleanFailureType { Succeed, entitiesNotResultingFromIntersection, Boolean_Ok = Succeed }
public enum linearUnitsType { NoUnits, Inches, Millimeters, Meters }

public class Point2D : ICloneable
{
    public double X, Y;
    public Point2D() { }
    public Point2D(double x, double y) { X = x; Y = y; }
    public static Point2D Origin => new(0, 0);
    public static double Distance(Point2D a, Point2D b) => Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
    public static Point2D MidPoint(Point2D a, Point2D b) => new((a.X + b.X) / 2, (a.Y + b.Y) / 2);
    public Vector2D AsVector => new(X, Y);
    public virtual void TransformBy(Transformation t) { var p = t * new Point3D(X, Y, 0); X = p.X; Y = p.Y; }
    public bool PointInRectangle(Point2D a, Point2D b) => X >= Math.Min(a.X, b.X) && X <= Math.Max(a.X, b.X) && Y >= Math.Min(a.Y, b.Y) && Y <= Math.Max(a.Y, b.Y);
    public virtual object Clone() => new Point2D(X, Y);
    public static Point2D operator +(Point2D a, Point2D b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2D operator -(Point2D a, Point2D b) => new(a.X - b.X, a.Y - b.Y);
    public static Point2D operator /(Point2D a, double d) => new(a.X / d, a.Y / d);
    public override bool Equals(object? obj) => obj is Point2D p && p.X == X && p.Y == Y;
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => $"{X}, {Y}";
}

public class Vector2D : Point2D
{
    public Vector2D() { }
    public Vector2D(double x, double y) : base(x, y) { }
    public Vector2D(Point2D from, Point2D to) : base(to.X - from.X, to.Y - from.Y) { }
    public override void TransformBy(Transformation t) { var v = t * new Vector3D(X, Y, 0); X = v.X; Y = v.Y; }
    public override object Clone() => new Vector2D(X, Y);
    public static Vector2D operator +(Vector2D a, Vector2D b) => new(a.X + b.X, a.Y + b.Y);
    public static Vector2D operator -(Vector2D a, Vector2D b) => new(a.X - b.X, a.Y - b.Y);
}

public class Point3D : ICloneable
{
    public double X, Y, Z;
    public Point3D() { }
    public Point3D(double x, double y) { X = x; Y = y; }
    public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
    public static Point3D Origin => new(0, 0, 0);
    public double this[int i] { get => i == 0 ? X : i == 1 ? Y : Z; set { if (i == 0) X = value; else if (i == 1) Y = value; else Z = value; } }
    public Vector3D AsVector => new(X, Y, Z);
    public double DistanceTo(Point3D p) => Distance(this, p);
    public static double Distance(Point3D a, Point3D b) => (a - b).Length;
    public static Point3D MidPoint(Point3D a, Point3D b) => new((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2);
    public void TransformBy(Transformation t) { var p = t * this; X = p.X; Y = p.Y; Z = p.Z; }
    public virtual object Clone() => new Point3D(X, Y, Z);
    public static implicit operator Point2D(Point3D p) => new(p.X, p.Y);
    public static Point3D operator +(Point3D a, Point3D b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3D operator -(Point3D a, Point3D b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3D operator /(Point3D a, double d) => new(a.X / d, a.Y / d, a.Z / d);
    public override bool Equals(object? obj) => obj is Point3D p && p.X == X && p.Y == Y && p.Z == Z;
    // Points and vectors compare by their coordinates.
    public static bool operator ==(Point3D? a, Point3D? b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(Point3D? a, Point3D? b) => !(a == b);
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => $"{X}, {Y}, {Z}";
}

public class Vector3D : Point3D
{
    public Vector3D() { }
    public Vector3D(double x, double y) : base(x, y, 0) { }
    public Vector3D(double x, double y, double z) : base(x, y, z) { }
    public Vector3D(Point3D from, Point3D to) : base(to.X - from.X, to.Y - from.Y, to.Z - from.Z) { }
    public static Vector3D AxisX => new(1, 0, 0);
    public static Vector3D AxisY => new(0, 1, 0);
    public static Vector3D AxisZ => new(0, 0, 1);
    public static Vector3D AxisMinusX => new(-1, 0, 0);
    public static Vector3D AxisMinusY => new(0, -1, 0);
    public static Vector3D AxisMinusZ => new(0, 0, -1);
    public Point3D AsPoint => new(X, Y, Z);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool IsZero => Length < 1e-12;
    public void Normalize() { var l = Length; if (l > 0) { X /= l; Y /= l; Z /= l; } }
    public void Negate() { X = -X; Y = -Y; Z = -Z; }
    public static double Dot(Point3D a, Point3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3D Cross(Vector3D a, Vector3D b) => new(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    public static bool AreParallel(Vector3D a, Vector3D b, double tol = 1e-6) => Cross(a, b).Length <= tol * a.Length * b.Length;
    public static bool AreOpposite(Vector3D a, Vector3D b) => AreParallel(a, b) && Dot(a, b) < 0;
    public override object Clone() => new Vector3D(X, Y, Z);
    public static Vector3D operator +(Vector3D a, Vector3D b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3D operator -(Vector3D a, Vector3D b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3D operator -(Vector3D a) => new(-a.X, -a.Y, -a.Z);
    public static Vector3D operator *(Vector3D a, double d) => new(a.X * d, a.Y * d, a.Z * d);
    public static Vector3D operator *(double d, Vector3D a) => a * d;
    public static double operator *(Vector3D a, Vector3D b) => Dot(a, b);
}

// Plane equation ax + by + cz + D = 0 with (a, b, c) the unit normal.
public class PlaneEquation : Vector3D
{
    public double D { get; set; }
    public PlaneEquation(double a, double b, double c, double d) : base(a, b, c) => D = d;
    public override object Clone() => new PlaneEquation(X, Y, Z, D);
}

public class Plane : ICloneable
{
    public Point3D Origin { get; set; }
    public Vector3D AxisX { get; private set; }
    public Vector3D AxisY { get; private set; }
    public Vector3D AxisZ { get; private set; }
    public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
    {
        Origin = (Point3D)origin.Clone();
        AxisX = (Vector3D)xAxis.Clone(); AxisX.Normalize();
        AxisZ = Vector3D.Cross(AxisX, yAxis); AxisZ.Normalize();
        AxisY = Vector3D.Cross(AxisZ, AxisX);
    }
    public Plane(Vector3D normal) : this(Point3D.Origin, normal) { }
    public Plane(Point3D origin, Vector3D normal)
    {
        Origin = (Point3D)origin.Clone();
        AxisZ = (Vector3D)normal.Clone(); AxisZ.Normalize();
        var helper = Math.Abs(AxisZ.Z) < 0.9 ? Vector3D.AxisZ : Vector3D.AxisX;
        AxisX = Vector3D.Cross(helper, AxisZ); AxisX.Normalize();
        AxisY = Vector3D.Cross(AxisZ, AxisX);
    }
    public static Plane XY => new(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisY);
    public static Plane YX => new(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisX);
    public static Plane XZ => new(Point3D.Origin, Vector3D.AxisX, Vector3D.AxisZ);
    public static Plane ZX => new(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisX);
    public static Plane YZ => new(Point3D.Origin, Vector3D.AxisY, Vector3D.AxisZ);
    public static Plane ZY => new(Point3D.Origin, Vector3D.AxisZ, Vector3D.AxisY);
    public PlaneEquation Equation => new(AxisZ.X, AxisZ.Y, AxisZ.Z, -Vector3D.Dot(AxisZ, Origin.AsVector));
    public double DistanceTo(Point3D p) => Vector3D.Dot(AxisZ, p - Origin);
    public Point3D PointAt(double u, double v) => Origin + AxisX * u + AxisY * v;
    public Point3D PointAt(Point2D p) => PointAt(p.X, p.Y);
    public Point2D Project(Point3D p) { var d = p - Origin; return new Point2D(Vector3D.Dot(d, AxisX), Vector3D.Dot(d, AxisY)); }
    public Point3D ProjectAt(Point3D p) => p - AxisZ * DistanceTo(p);
    public void Flip() { AxisZ = -AxisZ; AxisX = -AxisX; }
    public void Translate(double dx, double dy, double dz) => Origin = Origin + new Vector3D(dx, dy, dz);
    public void Translate(Vector3D v) => Translate(v.X, v.Y, v.Z);
    public void Rotate(double angle, Vector3D axis) => TransformBy(Transformation.CreateRotation(angle, axis));
    public void Rotate(double angle, Vector3D axis, Point3D center) => TransformBy(Transformation.CreateRotation(angle, axis, center));
    public void TransformBy(Transformation t)
    {
        Origin = t * Origin;
        AxisX = t * AxisX; AxisY = t * AxisY; AxisZ = t * AxisZ;
        AxisX.Normalize(); AxisY.Normalize(); AxisZ.Normalize();
    }
    public bool IntersectWith(Segment3D s, out Point3D? point)
    {
        point = null;
        var d = s.P1 - s.P0; var den = Vector3D.Dot(AxisZ, d);
        if (Math.Abs(den) < 1e-12) return false;
        var t = -DistanceTo(s.P0) / den;
        point = s.P0 + d * t;
        return t >= 0 && t <= 1;
    }
    public static planeIntersectionType Intersection(Plane a, Plane b, out Segment3D? line) => Intersection(a, b, 1e-9, out line);
    public static planeIntersectionType Intersection(Plane a, Plane b, double tol, out Segment3D? line)
    {
        line = null;
        var dir = Vector3D.Cross(a.AxisZ, b.AxisZ);
        if (dir.Length <= tol) return Math.Abs(a.DistanceTo(b.Origin)) <= tol ? planeIntersectionType.Coplanar : planeIntersectionType.ParallelNotCoplanar;
        // Point on both planes: combination of both normals.
        double d1 = Vector3D.Dot(a.AxisZ, a.Origin.AsVector), d2 = Vector3D.Dot(b.AxisZ, b.Origin.AsVector), n = Vector3D.Dot(a.AxisZ, b.AxisZ);
        double det = 1 - n * n, c1 = (d1 - d2 * n) / det, c2 = (d2 - d1 * n) / det;
        var p = (a.AxisZ * c1 + b.AxisZ * c2).AsPoint;
        dir.Normalize();
        line = new Segment3D(p, p + dir);
        return planeIntersectionType.Intersecting;
    }
    public object Clone() => new Plane(Origin, AxisX, AxisY);
    // Planes compare as surfaces: the same normal through the same points.
    public override bool Equals(object? obj) => obj is Plane p && AxisZ == p.AxisZ && Math.Abs(DistanceTo(p.Origin)) < 1e-9;
    public override int GetHashCode() => AxisZ.GetHashCode();
    public static bool operator ==(Plane? a, Plane? b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(Plane? a, Plane? b) => !(a == b);
    public override string ToString() => $"Origin {Origin}, Normal {AxisZ}";
}

public class Segment3D : ICloneable
{
    public Point3D P0 { get; set; }
    public Point3D P1 { get; set; }
    public Segment3D() : this(Point3D.Origin, Point3D.Origin) { }
    public Segment3D(Point3D p0, Point3D p1) { P0 = p0; P1 = p1; }
    public double Length => P0.DistanceTo(P1);
    public Point3D MidPoint => Point3D.MidPoint(P0, P1);
    // Slab test against an axis-aligned box; distance is from P0 to the first hit.
    public bool IntersectWith(Point3D min, Point3D max, out double distance)
    {
        distance = 0;
        var d = P1 - P0; double t0 = 0, t1 = 1;
        for (var i = 0; i < 3; i++)
        {
            if (Math.Abs(d[i]) < 1e-15) { if (P0[i] < min[i] || P0[i] > max[i]) return false; continue; }
            double a = (min[i] - P0[i]) / d[i], b = (max[i] - P0[i]) / d[i];
            t0 = Math.Max(t0, Math.Min(a, b)); t1 = Math.Min(t1, Math.Max(a, b));
            if (t0 > t1) return false;
        }
        distance = t0 * d.Length;
        return true;
    }
    public object Clone() => new Segment3D((Point3D)P0.Clone(), (Point3D)P1.Clone());
}

// Affine 4x4 matrix, row major; points are column vectors.
public class Transformation : ICloneable
{
    public double[,] Matrix { get; } = new double[4, 4];
    public Transformation() { for (var i = 0; i < 4; i++) Matrix[i, i] = 1; }
    public Transformation(double[,] m) { Array.Copy(m, Matrix, 16); }
    public double this[int r, int c] { get => Matrix[r, c]; set => Matrix[r, c] = value; }
    public bool HasTranslation => Math.Abs(Matrix[0, 3]) > 1e-12 || Math.Abs(Matrix[1, 3]) > 1e-12 || Math.Abs(Matrix[2, 3]) > 1e-12;
    public bool HasRotation { get { for (var r = 0; r < 3; r++) for (var c = 0; c < 3; c++) if (r != c && Math.Abs(Matrix[r, c]) > 1e-12) return true; return Matrix[0, 0] < 0 || Matrix[1, 1] < 0 || Matrix[2, 2] < 0; } }
    public bool IsIdentity() { for (var r = 0; r < 4; r++) for (var c = 0; c < 4; c++) if (Math.Abs(Matrix[r, c] - (r == c ? 1 : 0)) > 1e-12) return false; return true; }
    public static Transformation CreateIdentity() => new();
    public static Transformation CreateTranslation(double dx, double dy, double dz = 0) { var t = new Transformation(); t[0, 3] = dx; t[1, 3] = dy; t[2, 3] = dz; return t; }
    public static Transformation CreateTranslation(Vector3D v) => CreateTranslation(v.X, v.Y, v.Z);
    public static Transformation CreateTranslation(Vector2D v) => CreateTranslation(v.X, v.Y, 0);
    public static Transformation CreateScaling(double sx, double sy, double sz) { var t = new Transformation(); t[0, 0] = sx; t[1, 1] = sy; t[2, 2] = sz; return t; }
    public static Transformation CreateScaling(double s) => CreateScaling(s, s, s);
    public static Transformation CreateScaling(double sx, double sy, double sz, Point3D c) => CreateTranslation(c.AsVector) * CreateScaling(sx, sy, sz) * CreateTranslation(-c.AsVector);
    // Angle in radians, right hand rule about the axis.
    public static Transformation CreateRotation(double angle, Vector3D axis)
    {
        var u = (Vector3D)axis.Clone(); u.Normalize();
        double c = Math.Cos(angle), s = Math.Sin(angle), k = 1 - c, x = u.X, y = u.Y, z = u.Z;
        var t = new Transformation();
        t[0, 0] = c + x * x * k; t[0, 1] = x * y * k - z * s; t[0, 2] = x * z * k + y * s;
        t[1, 0] = y * x * k + z * s; t[1, 1] = c + y * y * k; t[1, 2] = y * z * k - x * s;
        t[2, 0] = z * x * k - y * s; t[2, 1] = z * y * k + x * s; t[2, 2] = c + z * z * k;
        return t;
    }
    public static Transformation CreateRotation(double angle, Vector3D axis, Point3D center) => CreateTranslation(center.AsVector) * CreateRotation(angle, axis) * CreateTranslation(-center.AsVector);
    public static Transformation CreateRotation(Quaternion q) => CreateRotation(q.Angle, q.Axis);
    // Mirror through a plane.
    public static Transformation CreateReflection(Plane plane)
    {
        var n = plane.AxisZ; var t = new Transformation();
        double[] v = [n.X, n.Y, n.Z];
        for (var r = 0; r < 3; r++) for (var c = 0; c < 3; c++) t[r, c] = (r == c ? 1 : 0) - 2 * v[r] * v[c];
        var d = 2 * Vector3D.Dot(n, plane.Origin.AsVector);
        for (var r = 0; r < 3; r++) t[r, 3] = d * v[r];
        return t;
    }
    public void Invert()
    {
        // Gauss-Jordan on the 4x4 matrix.
        var a = (double[,])Matrix.Clone(); var inv = new Transformation();
        for (var col = 0; col < 4; col++)
        {
            var piv = col; for (var r = col + 1; r < 4; r++) if (Math.Abs(a[r, col]) > Math.Abs(a[piv, col])) piv = r;
            if (Math.Abs(a[piv, col]) < 1e-15) throw new InvalidOperationException("Transformation is not invertible.");
            for (var c = 0; c < 4; c++) { (a[col, c], a[piv, c]) = (a[piv, c], a[col, c]); (inv[col, c], inv[piv, c]) = (inv[piv, c], inv[col, c]); }
            var p = a[col, col];
            for (var c = 0; c < 4; c++) { a[col, c] /= p; inv[col, c] /= p; }
            for (var r = 0; r < 4; r++)
            {
                if (r == col) continue;
                var f = a[r, col];
                for (var c = 0; c < 4; c++) { a[r, c] -= f * a[col, c]; inv[r, c] -= f * inv[col, c]; }
            }
        }
        Array.Copy(inv.Matrix, Matrix, 16);
    }
    public object Clone() => new Transformation(Matrix);
    public static Transformation operator *(Transformation a, Transformation b)
    {
        var t = new Transformation();
        for (var r = 0; r < 4; r++) for (var c = 0; c < 4; c++) { double s = 0; for (var k = 0; k < 4; k++) s += a[r, k] * b[k, c]; t[r, c] = s; }
        return t;
    }
    public static Point3D operator *(Transformation t, Point3D p) => p is Vector3D v ? t * v : new Point3D(
        t[0, 0] * p.X + t[0, 1] * p.Y + t[0, 2] * p.Z + t[0, 3],
        t[1, 0] * p.X + t[1, 1] * p.Y + t[1, 2] * p.Z + t[1, 3],
        t[2, 0] * p.X + t[2, 1] * p.Y + t[2, 2] * p.Z + t[2, 3]);
    public static Vector3D operator *(Transformation t, Vector3D v) => new(
        t[0, 0] * v.X + t[0, 1] * v.Y + t[0, 2] * v.Z,
        t[1, 0] * v.X + t[1, 1] * v.Y + t[1, 2] * v.Z,
        t[2, 0] * v.X + t[2, 1] * v.Y + t[2, 2] * v.Z);
}

public class Quaternion : ICloneable
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public double W { get; set; } = 1;
    public Quaternion() { }
    public Quaternion(double x, double y, double z, double w) { X = x; Y = y; Z = z; W = w; }
    // Angle in degrees about the axis.
    public Quaternion(Vector3D axis, double angleDeg)
    {
        var u = (Vector3D)axis.Clone(); u.Normalize();
        var h = Utility.DegToRad(angleDeg) / 2;
        X = u.X * Math.Sin(h); Y = u.Y * Math.Sin(h); Z = u.Z * Math.Sin(h); W = Math.Cos(h);
    }
    public double Angle => 2 * Math.Acos(Math.Clamp(W, -1, 1));
    public Vector3D Axis { get { var v = new Vector3D(X, Y, Z); if (v.IsZero) return Vector3D.AxisZ; v.Normalize(); return v; } }
    public object Clone() => new Quaternion(X, Y, Z, W);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
        a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
        a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
        a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
}

public class Size2D
{
    public double Width { get; set; }
    public double Height { get; set; }
    public Size2D(Point2D min, Point2D max) { Width = max.X - min.X; Height = max.Y - min.Y; }
}

public class Size3D
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public Size3D() { }
    public Size3D(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Size3D(Point3D min, Point3D max) : this(max.X - min.X, max.Y - min.Y, max.Z - min.Z) { }
    public double Max => Math.Max(X, Math.Max(Y, Z));
    public static explicit operator Point3D(Size3D s) => new(s.X, s.Y, s.Z);
    public double Diagonal => Math.Sqrt(X * X + Y * Y + Z * Z);
    public override string ToString() => $"{X}, {Y}, {Z}";
}

public static class Utility
{
    public static double DegToRad(double deg) => deg * Math.PI / 180;
    public static double RadToDeg(double rad) => rad * 180 / Math.PI;
    public static void Swap<T>(ref T a, ref T b) => (a, b) = (b, a);
    public static void BoundingBox(IEnumerable<Point3D> points, out Point3D min, out Point3D max)
    {
        min = new Point3D(double.MaxValue, double.MaxValue, double.MaxValue);
        max = new Point3D(double.MinValue, double.MinValue, double.MinValue);
        foreach (var p in points)
        {
            min.X = Math.Min(min.X, p.X); min.Y = Math.Min(min.Y, p.Y); min.Z = Math.Min(min.Z, p.Z);
            max.X = Math.Max(max.X, p.X); max.Y = Math.Max(max.Y, p.Y); max.Z = Math.Max(max.Z, p.Z);
        }
    }
    public static Point3D[] GetBoundingBoxCorners(Point3D min, Point3D max) =>
    [
        new(min.X, min.Y, min.Z), new(max.X, min.Y, min.Z), new(max.X, max.Y, min.Z), new(min.X, max.Y, min.Z),
        new(min.X, min.Y, max.Z), new(max.X, min.Y, max.Z), new(max.X, max.Y, max.Z), new(min.X, max.Y, max.Z),
    ];
    public static void GetBoundingBoxTransformed(Transformation t, Point3D min, Point3D max, out Point3D newMin, out Point3D newMax) =>
        BoundingBox(GetBoundingBoxCorners(min, max).Select(p => t * p), out newMin, out newMax);
    public static bool DoOverlap(Point3D min1, Point3D max1, Point3D min2, Point3D max2) =>
        min1.X <= max2.X && max1.X >= min2.X && min1.Y <= max2.Y && max1.Y >= min2.Y && min1.Z <= max2.Z && max1.Z >= min2.Z;
    public static bool IsPointInside(Point3D p, Point3D min, Point3D max) => IsPointInside(p, min, max, 0, false);
    // With onto, points on the box surface (within tol) count as inside.
    public static bool IsPointInside(Point3D p, Point3D min, Point3D max, double tol, bool onto) => onto
        ? p.X >= min.X - tol && p.X <= max.X + tol && p.Y >= min.Y - tol && p.Y <= max.Y + tol && p.Z >= min.Z - tol && p.Z <= max.Z + tol
        : p.X > min.X + tol && p.X < max.X - tol && p.Y > min.Y + tol && p.Y < max.Y - tol && p.Z > min.Z + tol && p.Z < max.Z - tol;
    public static bool IsPointInsideOrOntoBBox2D(Point2D p, Point2D min, Point2D max) => p.X >= min.X && p.X <= max.X && p.Y >= min.Y && p.Y <= max.Y;
    public static bool DoOverlapOrTouchWithIntersectionBox(Point3D min1, Point3D max1, Point3D min2, Point3D max2, out Size3D size)
    {
        var hit = IntersectionBox(min1, max1, min2, max2, out var min, out var max);
        size = hit ? new Size3D(min, max) : new Size3D();
        return hit;
    }
    public static void ComputeBoundingBox(Transformation? t, IEnumerable<Point3D> points, out Point3D min, out Point3D max) =>
        BoundingBox(t == null ? points : points.Select(p => t * p), out min, out max);
    // The box's outline projected on the plane, as world points, counter-clockwise in plane coordinates from (min, min).
    public static Point3D[] GetCornersOnPlane(Plane plane, Point3D min, Point3D max)
    {
        var uv = GetBoundingBoxCorners(min, max).Select(plane.Project).ToList();
        double u0 = uv.Min(p => p.X), u1 = uv.Max(p => p.X), v0 = uv.Min(p => p.Y), v1 = uv.Max(p => p.Y);
        return [plane.PointAt(u0, v0), plane.PointAt(u1, v0), plane.PointAt(u1, v1), plane.PointAt(u0, v1)];
    }
    public static void TransformNormals(Transformation t, Vector3D[] normals)
    {
        foreach (var n in normals) { var v = t * n; v.Normalize(); n.X = v.X; n.Y = v.Y; n.Z = v.Z; }
    }
    public static HashSet<string> GetReferencedBlocksNames(IEnumerable<Entity> entities, IDictionary<string, Block> blocks)
    {
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        void Walk(IEnumerable<Entity> list)
        {
            foreach (var br in list.OfType<BlockReference>())
                if (names.Add(br.BlockName) && blocks.TryGetValue(br.BlockName, out var b)) Walk(b.Entities);
        }
        Walk(entities);
        return names;
    }
    public static List<T> DeepCopy<T>(List<T> items) where T : ICloneable => items.Select(i => (T)i.Clone()).ToList();
    public static bool IntersectionBox(Point3D min1, Point3D max1, Point3D min2, Point3D max2, out Point3D min, out Point3D max)
    {
        min = new Point3D(Math.Max(min1.X, min2.X), Math.Max(min1.Y, min2.Y), Math.Max(min1.Z, min2.Z));
        max = new Point3D(Math.Min(max1.X, max2.X), Math.Min(max1.Y, max2.Y), Math.Min(max1.Z, max2.Z));
        return min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z;
    }
    /// <summary>
    /// This stub knows only inches, meters and millimetres and gives a factor of 1 for every other
    /// value, NoUnits included, so inches to meters is 25.4 / 1000 = 0.0254; Eyeshot's
    /// linearUnitsType has more units than the four declared here.
    /// </summary>
    public static double GetLinearUnitsConversionFactor(linearUnitsType from, linearUnitsType to) => UnitToMm(from) / UnitToMm(to);
    public static double GetUnitsToMmFactor(linearUnitsType units) => UnitToMm(units);
    private static double UnitToMm(linearUnitsType u) => u switch
    {
        linearUnitsType.Inches => 25.4, linearUnitsType.Meters => 1000, _ => 1,
    };
}
