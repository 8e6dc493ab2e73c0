/*
 * Pairs a component's snapping plane with a reference plane and measures how far the component
 * must move to snap. Id, normal and snap type come from the reference plane. Distance is
 * recomputed on every read, while Distance_old is fixed at construction.
 */
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

public record SnappingOption
{
    public string Id { get; init; }
    public SnappingPlane ComponentPlane { get; init; }
    public SnappingPlane RefPlane { get; init; }
    public bool IsParentSnappingOption => SnapType is SnapType.Parent or SnapType.ParentSnapping;
    public Vector3D Normal => RefPlane.Normal;
    public SnapType SnapType => RefPlane.SnapType;
    public double Distance_old { get; set; }
    /// <summary>
    /// The origin difference is rounded to two decimals, projected on the reference normal and made
    /// absolute: origins (0,0,10) and (0,0,3.456) with normal (0,0,1) give 6.54.
    /// </summary>
    public double Distance => Math.Abs((RefPlane.Plane.Origin - ComponentPlane.Plane.Origin).Round(2).AsVector * Normal);

    public Vector3D SnappingDelta()
    {
        // Non-parallel planes cannot snap, so a zero vector means no move.
        if (!ComponentPlane.IsParallelTo(RefPlane))
            return new Vector3D();

        if (SnapType == SnapType.ComponentMirror)
        {
            var refPlanePoint = (RefPlane.MirrorValue * Normal).AsPoint;
            // In the mirror case, the target is the reference MirrorValue along the normal, and
            // the start is the component origin projected onto that normal.
            return new Vector3D((ComponentPlane.Plane.Origin.AsVector * Normal * Normal).AsPoint, refPlanePoint);
        }
        else
        {
            // Each point is the plane's normal scaled by its equation's D term, and the delta runs
            // from the reference point to the component point.
            var componentPlanePoint = ((Vector3D)ComponentPlane.Plane.Equation * ComponentPlane.Plane.Equation.D).AsPoint;
            var wallPlanePoint = ((Vector3D)RefPlane.Plane.Equation * RefPlane.Plane.Equation.D).AsPoint;
            return new Vector3D(wallPlanePoint, componentPlanePoint);
        }
    }

    public SnappingOption(SnappingPlane componentPlane, SnappingPlane refPlane)
    {
        ComponentPlane = componentPlane;
        RefPlane = refPlane;
        Id = refPlane.Id + " | " + componentPlane.Id;
        var distanceVector = (refPlane.Plane.Origin - componentPlane.Plane.Origin).Round(2).AsVector;
        // Computed once here, so later plane transforms do not update it, unlike Distance.
        Distance_old = Math.Abs(distanceVector * Normal);
    }
}
