/*
 * Wraps a private copy of a plane together with its entity id and snap kind. It remembers the
 * initial origin and normal so the id and mirror value stay stable while the plane moves.
 * Transform poses the plane relative to its initial position instead of stacking moves. The
 * validity checks decide which pairs of planes can form snapping options.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

public record SnappingPlane
{
    private readonly Vector3D _parentOffset;
    /// <summary>
    /// Holds the last transform so the next call can undo it; starts as identity, meaning nothing
    /// to undo.
    /// </summary>
    private Transformation _lastAppliedTransformation = Transformation.CreateIdentity();

    public SnappingPlane(Plane plane, string entityId, SnapType snapType = SnapType.Component, Vector3D parentOffset = null)
    {
        // Cloning keeps the transforms in this class from moving the caller's plane.
        Plane = plane.Clone() as Plane;
        EntityId = entityId;
        SnapType = snapType;
        InitialOrigin = Plane.Origin.Clone() as Point3D;
        InitialNormal = Plane.Equation.Clone() as Vector3D;
        _parentOffset = parentOffset;
    }

    public Plane Plane { get; private set; }
    public string EntityId { get; init; }
    public SnapType SnapType { get; set; }
    public Point3D Origin => Plane.Origin;
    public Point3D InitialOrigin { get; init; }
    public Vector3D Normal => Plane.Equation;
    public Vector3D InitialNormal { get; init; }

    /// <summary>
    /// Reflects the initial origin through the parent offset and projects it on the initial normal:
    /// offset (5,0,0), origin (2,0,0) and normal (1,0,0) give (10-2)*1 = 8. Other snap types, or a
    /// missing offset, give 0.
    /// </summary>
    public double MirrorValue => SnapType switch
    {
        SnapType.ComponentMirror when _parentOffset is not null =>
            (2 * _parentOffset - InitialOrigin.AsVector) * InitialNormal,
        _ => 0
    };

    /// <summary>
    /// Built from initial values, so the id does not change when the plane is transformed.
    /// </summary>
    public string Id => $"{EntityId} | {InitialOrigin} | {InitialNormal.AsPoint}";

    public void Transform(Transformation transformation)
    {
        // A transform with neither translation nor rotation is ignored and does not undo the
        // previous transform.
        if (!transformation.HasTranslation && !transformation.HasRotation)
            return;

        // Undoing the previous transform first makes each transform absolute, so applying T twice
        // leaves the plane at T, not at T twice.
        if (!_lastAppliedTransformation.IsIdentity())
            Plane.TransformBy(_lastAppliedTransformation.InvertedTransformation());

        Plane.TransformBy(transformation);
        _lastAppliedTransformation = transformation;
    }

    public bool CoinsideWith(SnappingPlane other, double margin)
    {
        return Plane.CoinsideWith(other.Plane, margin);
    }

    public bool IsParallelTo(SnappingPlane other)
    {
        return Plane.IsParallelTo(other.Plane);
    }

    public bool IsValidParentSnappingOption(SnappingPlane other)
    {
        return SnapType is SnapType.ParentSnapping && other.SnapType is SnapType.ParentSnapping;
    }

    public bool IsValidSnappingOption(SnappingPlane other, double snappingMargin)
    {
        // Two parent-snapping planes always pair, whatever their positions.
        if (SnapType == SnapType.ParentSnapping && other.SnapType == SnapType.ParentSnapping)
            return true;

        if (SnapType == SnapType.ComponentMirror)
            return IsValidMirrorSnappingOption(other, snappingMargin);

        // Other planes must coincide within the margin, and either share a snap type or be a
        // component plane meeting a parent plane; the reverse order does not qualify.
        return CoinsideWith(other, snappingMargin) &&
               (SnapType == other.SnapType || (SnapType == SnapType.Component && other.SnapType == SnapType.Parent));
    }

    private bool IsValidMirrorSnappingOption(SnappingPlane other, double snappingMargin)
    {
        if (!IsParallelTo(other) || SnapType != SnapType.ComponentMirror || other.SnapType != SnapType.ComponentMirror)
            return false;

        // This is the signed offset of the origin along its own normal, negated when the normals
        // are opposite so it is measured in the other plane's direction.
        var dotProduct = Normal * Plane.Origin.AsVector;
        if (Vector3D.AreOpposite(Normal, other.Normal))
            dotProduct *= -1;

        // The margin is halved on each side: a margin of 2 and a mirror value of 8 accept values
        // from 7 to 9.
        var margin = snappingMargin * 0.5; //it is 0.5 snappingMargin
        return dotProduct.InRange(other.MirrorValue - margin, other.MirrorValue + margin);
    }
}
