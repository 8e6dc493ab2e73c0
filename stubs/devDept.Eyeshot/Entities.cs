// Stand-in for devDept Eyeshot (devDept.Eyeshot.Entities): entities hold their data and points; bounding boxes and
// transforms are computed from them. Booleans and sections are not rebuilt (see the notes on each).
using System.Drawing;
using devDept.Geometry;

namespace devDept.Eyeshot.Entities;

public abstract class Entity : ICloneable
{
    public string LayerName { get; set; } = "Default";
    public object? EntityData { get; set; }
    public bool Visible { get; set; } = true;
    public bool Selectable { get; set; } = true;
    public bool Selected { get; set; }
    public Color Color { get; set; } = Color.Black;
    public colorMethodType ColorMethod { get; set; } = colorMethodType.byLayer;
    public float LineWeight { get; set; } = 1;
    public colorMethodType LineWeightMethod { get; set; } = colorMethodType.byLayer;
    public string? LineTypeName { get; set; }
    public float LineTypeScale { get; set; } = 1;
    public colorMethodType LineTypeMethod { get; set; } = colorMethodType.byLayer;
    public string? MaterialName { get; set; }
    // The document whose blocks a block reference reads (set when the entity is added to a document).
    internal BlockKeyedCollection? Blocks { get; set; }

    // Points that span the entity (in world coordinates) for its bounding box.
    protected internal abstract IEnumerable<Point3D> GetPoints(BlockKeyedCollection? blocks);
    // Moves the entity's own data.
    public abstract void TransformBy(Transformation t);
    protected abstract Entity Copy();

    /// <summary>
    /// In this stub the box is computed from the entity's points on every read, so it is never null
    /// and needs no regeneration first (an entity with no points gives the origin for both
    /// corners); in Eyeshot the box is set when the entity is regenerated or its bounding box is
    /// updated.
    /// </summary>
    public Point3D BoxMin { get { Box(out var min, out _); return min; } }
    public Point3D BoxMax { get { Box(out _, out var max); return max; } }
    public Size3D BoxSize { get { Box(out var min, out var max); return new Size3D(min, max); } }
    private void Box(out Point3D min, out Point3D max)
    {
        var points = GetPoints(Blocks).ToList();
        if (points.Count == 0) { min = Point3D.Origin; max = Point3D.Origin; return; }
        Utility.BoundingBox(points, out min, out max);
    }

    /// <summary>
    /// This overload and Regen(double) do nothing in this stub, while Eyeshot regenerates the
    /// entity's display data there; Regen(RegenParams) and UpdateBoundingBox here only pick up the
    /// block collection that later box reads use.
    /// </summary>
    public void Regen() { }
    public virtual void Regen(double tolerance) { }
    public virtual void Regen(RegenParams data) { if (data.Document != null) Blocks = data.Document.Blocks; }
    public virtual void UpdateBoundingBox(TraversalParams data) { if (data.Blocks != null) Blocks = data.Blocks; }
    public void Translate(double dx, double dy, double dz = 0) => TransformBy(Transformation.CreateTranslation(dx, dy, dz));
    public void Translate(Vector3D v) => TransformBy(Transformation.CreateTranslation(v));
    public void Rotate(double angle, Vector3D axis) => TransformBy(Transformation.CreateRotation(angle, axis));
    public void Rotate(double angle, Vector3D axis, Point3D center) => TransformBy(Transformation.CreateRotation(angle, axis, center));
    public void Scale(double factor) => TransformBy(Transformation.CreateScaling(factor));
    public void Scale(double sx, double sy, double sz) => TransformBy(Transformation.CreateScaling(sx, sy, sz));
    object ICloneable.Clone() => Clone();
    public Entity Clone()
    {
        var e = Copy();
        e.LayerName = LayerName; e.EntityData = EntityData; e.Visible = Visible; e.Selectable = Selectable; e.Color = Color;
        e.ColorMethod = ColorMethod; e.LineWeight = LineWeight; e.LineWeightMethod = LineWeightMethod; e.LineTypeName = LineTypeName;
        e.LineTypeMethod = LineTypeMethod; e.MaterialName = MaterialName; e.Blocks = Blocks;
        return e;
    }
    public override string ToString() => $"{GetType().Name} {LayerName}";
}

// Entity made of a list of points (solids, meshes, curves and regions keep their outline points).
public abstract class PointsEntity : Entity
{
    public List<Point3D> Vertices { get; protected set; } = [];
    protected PointsEntity() { }
    protected PointsEntity(IEnumerable<Point3D> points) => Vertices = points.Select(p => (Point3D)p.Clone()).ToList();
    protected internal override IEnumerable<Point3D> GetPoints(BlockKeyedCollection? blocks) => Vertices;
    public override void TransformBy(Transformation t) => Vertices = Vertices.Select(p => t * p).ToList();
    protected static List<Point3D> Circle(Plane plane, Point3D center, double r, int n = 72) =>
        Enumerable.Range(0, n).Select(i => center + plane.AxisX * (r * Math.Cos(2 * Math.PI * i / n)) + plane.AxisY * (r * Math.Sin(2 * Math.PI * i / n))).ToList();
    protected static List<Point3D> Extruded(IEnumerable<Point3D> outline, Vector3D v) { var l = outline.ToList(); return [.. l, .. l.Select(p => p + v)]; }
}

// Solids keep their corner points. Booleans are not computed: the results keep the first operand's shape.
public class Brep : PointsEntity
{
    public class Face { public Color? Color { get; set; } }
    public Face[] Faces { get; }
    public Brep(IEnumerable<Point3D> vertices, int faces = 6) : base(vertices) => Faces = Enumerable.Range(0, faces).Select(_ => new Face()).ToArray();
    protected override Entity Copy() { var b = new Brep(Vertices, Faces.Length); for (var i = 0; i < Faces.Length; i++) b.Faces[i].Color = Faces[i].Color; return b; }
    public static Brep CreateBox(double w, double d, double h) => new(Utility.GetBoundingBoxCorners(Point3D.Origin, new Point3D(w, d, h)));
    // Cylinder on the XY plane at the origin along Z; a negative height goes down.
    public static Brep CreateCylinder(double radius, double height, double tolerance = 0) => new(Extruded(Circle(Plane.XY, Point3D.Origin, radius), new Vector3D(0, 0, height)), 3);
    public static Brep[]? Difference(Brep a, Brep b, double tolerance = 0) => [(Brep)a.Clone()];
    /// <summary>
    /// Eyeshot returns the true boolean union, but this stub returns a single box spanning both
    /// operands' bounding boxes, so even an L-shaped pair comes back as one full block.
    /// </summary>
    public static Brep[]? Union(Brep a, Brep b, double tolerance = 0) => [Hull(a, b)];
    private static Brep Hull(Entity a, Entity b) { Utility.BoundingBox([a.BoxMin, a.BoxMax, b.BoxMin, b.BoxMax], out var min, out var max); return new Brep(Utility.GetBoundingBoxCorners(min, max)); }
    // The section is the bounding box seen along the plane normal, drawn on the plane (not the true profile).
    public ICurve[] Section(Plane plane, double tolerance = 0)
    {
        var c = Utility.GetCornersOnPlane(plane, BoxMin, BoxMax);
        return [new LinearPath(c[0], c[1], c[2], c[3], c[0])];
    }
    public Solid ConvertToSolid() => new(Vertices, Faces.Length);
}

public class Solid : Brep
{
    public Solid(IEnumerable<Point3D> vertices, int faces = 6) : base(vertices, faces) { }
    protected override Entity Copy() => new Solid(Vertices, Faces.Length);
    public static new Solid CreateBox(double w, double d, double h) => new(Utility.GetBoundingBoxCorners(Point3D.Origin, new Point3D(w, d, h)));
    public static Solid[]? Difference(Solid a, Solid b, double tolerance = 0) => [(Solid)a.Clone()];
    // Keeps the part on the side opposite to the plane normal (or the normal side when flipped): points past the plane are
    // moved onto it, which is exact for boxes cut square.
    public booleanFailureType CutBy(Plane plane, bool keepPositive = false)
    {
        var s = keepPositive ? -1 : 1;
        if (Vertices.All(p => s * plane.DistanceTo(p) <= 0) || Vertices.All(p => s * plane.DistanceTo(p) >= 0)) return booleanFailureType.entitiesNotResultingFromIntersection;
        Vertices = Vertices.Select(p => s * plane.DistanceTo(p) > 0 ? plane.ProjectAt(p) : p).ToList();
        return booleanFailureType.Succeed;
    }
    // The pieces on the normal's side and on the other side (empty when the plane misses the solid).
    public bool SplitBy(Plane plane, out Solid[] positive, out Solid[] negative)
    {
        Solid p = (Solid)Clone(), n = (Solid)Clone();
        var hit = p.CutBy(plane) == booleanFailureType.Succeed && n.CutBy(plane, true) == booleanFailureType.Succeed;
        var side = Vertices.Sum(v => Math.Sign(plane.DistanceTo(v)));
        positive = hit ? [n] : side > 0 ? [(Solid)Clone()] : [];
        negative = hit ? [p] : side > 0 ? [] : [(Solid)Clone()];
        return hit;
    }
}

public class Mesh : Brep
{
    public Mesh(IEnumerable<Point3D> vertices) : base(vertices, 0) { }
    protected override Entity Copy() => new Mesh(Vertices);
}

public interface ICurve
{
    Point3D StartPoint { get; }
    Point3D EndPoint { get; }
    double Length();
}

public abstract class Curve : PointsEntity, ICurve
{
    protected Curve() { }
    protected Curve(IEnumerable<Point3D> points) : base(points) { }
    public virtual Point3D StartPoint => Vertices[0];
    public virtual Point3D EndPoint => Vertices[^1];
    public virtual double Length() => Vertices.Zip(Vertices.Skip(1), (a, b) => a.DistanceTo(b)).Sum();
    // Fillets are not computed: no arc is made.
    public static bool Fillet(ICurve a, ICurve b, double radius, bool flip1, bool flip2, bool trim1, bool trim2, out Arc? fillet) { fillet = null; return false; }
    public static void Merge(List<ICurve> curves) { }
}

public class Line : Curve
{
    public Line(Point3D start, Point3D end) : base([start, end]) { }
    public Vector3D Tangent { get { var v = EndPoint - StartPoint; v.Normalize(); return v; } }
    protected override Entity Copy() => new Line(StartPoint, EndPoint);
}

public class LinearPath : Curve
{
    public LinearPath(params Point3D[] points) : base(points) { }
    public LinearPath(IEnumerable<Point3D> points) : base(points) { }
    protected override Entity Copy() => new LinearPath(Vertices);
}

public class Circle : Curve
{
    public Plane Plane { get; private set; }
    public Point3D Center { get; private set; }
    public double Radius { get; }
    public Circle(Plane plane, Point3D center, double radius) : base(Circle(plane, center, radius)) { Plane = plane; Center = center; Radius = radius; }
    public Circle(Plane plane, Point2D center, double radius) : this(plane, plane.PointAt(center), radius) { }
    public override Point3D StartPoint => Vertices[0];
    public override Point3D EndPoint => Vertices[0];
    public override double Length() => 2 * Math.PI * Radius;
    public override void TransformBy(Transformation t) { base.TransformBy(t); Center = t * Center; Plane = (Plane)Plane.Clone(); Plane.TransformBy(t); }
    protected override Entity Copy() => new Circle(Plane, Center, Radius);
}

// Fillets are not computed (see Curve.Fillet), so no arc is ever made: callers only name the type.
public abstract class Arc : Curve { }

public class CompositeCurve : Curve
{
    public List<ICurve> CurveList { get; set; }
    public CompositeCurve(IEnumerable<ICurve> curves) => CurveList = curves.ToList();
    protected internal override IEnumerable<Point3D> GetPoints(BlockKeyedCollection? blocks) => CurveList.OfType<Entity>().SelectMany(c => c.GetPoints(blocks));
    public override Point3D StartPoint => CurveList[0].StartPoint;
    public override Point3D EndPoint => CurveList[^1].EndPoint;
    public override double Length() => CurveList.Sum(c => c.Length());
    /// <summary>
    /// Both tolerances are ignored in this stub: the path simply joins the stored points of the
    /// member curves in list order, while Eyeshot tessellates the curves within the given chordal
    /// and angular errors.
    /// </summary>
    public LinearPath ConvertToLinearPath(double chordalError, double angularTolerance) => new(GetPoints(null));
    public override void TransformBy(Transformation t) { foreach (var c in CurveList.OfType<Entity>()) c.TransformBy(t); }
    protected override Entity Copy() => new CompositeCurve(CurveList.Select(c => c is ICloneable x ? (ICurve)x.Clone() : c));
}

// A planar region bounded by contours; extrusion gives a solid spanning the contours and their moved copies.
public class Region : PointsEntity
{
    public List<ICurve> ContourList { get; } = [];
    public Plane Plane { get; private set; } = Plane.XY;
    public Region(params ICurve[] contours) : this(contours, Plane.XY) { }
    // Side faces an extrusion gets: one per straight segment, one per round curve.
    private int _sides;
    public Region(IEnumerable<ICurve> contours, Plane plane) : base(contours.OfType<Entity>().SelectMany(c => c.GetPoints(null)))
    {
        ContourList.AddRange(contours);
        _sides = ContourList.Sum(c => c is LinearPath lp ? lp.Vertices.Count - 1 : c is CompositeCurve cc ? cc.CurveList.Count : 1);
        Plane = (Plane)plane.Clone();
        if (Vertices.Count >= 3) { var n = Vector3D.Cross(Vertices[1] - Vertices[0], Vertices[2] - Vertices[0]); if (!n.IsZero && !Vector3D.AreParallel(n, Plane.AxisZ)) Plane = new Plane(Vertices[0], n); }
    }
    private Region(List<Point3D> points, Plane plane, int sides) : base(points) { Plane = (Plane)plane.Clone(); _sides = sides; }
    public static Region CreateRectangle(Plane plane, double w, double h) => new([plane.PointAt(0, 0), plane.PointAt(w, 0), plane.PointAt(w, h), plane.PointAt(0, h)], plane, 4);
    public static Region CreateCircle(Plane plane, double radius) => new(Circle(plane, plane.Origin, radius), plane, 1);
    // Along the region's normal by the amount (negative goes the other way).
    public Solid ExtrudeAsSolid(double amount, double tolerance) => new(Extruded(Vertices, Plane.AxisZ * amount), _sides + 2);
    /// <summary>
    /// The tolerance is ignored in this stub; the solid is only the region's outline points plus
    /// the same points moved by (dx, dy, dz), with the side count plus two as its faces.
    /// </summary>
    public Solid ExtrudeAsSolid(double dx, double dy, double dz, double tolerance) => new(Extruded(Vertices, new Vector3D(dx, dy, dz)), _sides + 2);
    public Brep ExtrudeAsBrep(double amount, double draftAngle = 0, double tolerance = 0) => new(Extruded(Vertices, Plane.AxisZ * amount), _sides + 2);
    public override void TransformBy(Transformation t) { base.TransformBy(t); Plane = (Plane)Plane.Clone(); Plane.TransformBy(t); }
    protected override Entity Copy() { var r = new Region(Vertices, Plane, _sides); r.ContourList.AddRange(ContourList); return r; }
}

public class Text : PointsEntity
{
    public enum alignmentType { BaselineLeft, MiddleCenter }
    public string TextString { get; set; }
    public double Height { get; set; }
    public alignmentType Alignment { get; set; }
    public Plane Plane { get; }
    public Text(Plane plane, Point3D insertionPoint, string text, double height, alignmentType alignment = alignmentType.BaselineLeft) : base([insertionPoint])
    { Plane = plane; TextString = text; Height = height; Alignment = alignment; }
    public Text(Plane plane, Point2D insertionPoint, string text, double height, alignmentType alignment = alignmentType.BaselineLeft)
        : this(plane, plane.PointAt(insertionPoint), text, height, alignment) { }
    public Point3D InsertionPoint => Vertices[0];
    protected override Entity Copy() => new Text(Plane, InsertionPoint, TextString, Height, Alignment);
}

public class LinearDim : PointsEntity
{
    public string? TextOverride { get; set; }
    public int Precision { get; set; }
    public Color TextColor { get; set; }
    public colorMethodType TextColorMethod { get; set; } = colorMethodType.byLayer;
    public double TextHeight { get; set; }
    public Plane Plane { get; }
    public LinearDim(Plane plane, Point3D p1, Point3D p2, Point3D dimLinePoint, double textHeight) : base([p1, p2, dimLinePoint]) { Plane = plane; TextHeight = textHeight; }
    public double Value => Vertices[0].DistanceTo(Vertices[1]);
    protected override Entity Copy() => new LinearDim(Plane, Vertices[0], Vertices[1], Vertices[2], TextHeight) { TextOverride = TextOverride, Precision = Precision, TextColor = TextColor };
}

public enum colorMethodType { byLayer, byEntity }
