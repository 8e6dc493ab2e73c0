/*
 * Records a snap location on a block reference, holding the entity, axis, point, snap kind and
 * mirror value, with an id that is unique per entity.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

public class SnapPoint
{
    public SnapPoint(string tag, Entity entity, Axis axis, Point3D point, SnapType snapType = SnapType.Component, double mirrorValue = 0)
    {
        // Tag "Left" on entity id "B1" gives "B1_Left"; a tag that already contains the entity id
        // is kept, so Clone does not prefix it twice.
        Id = tag.DoesNotContain(entity.Id()) ? entity.Id() + "_" + tag : tag;
        // Entity.Id() is read from the original entity, but any entity that is not a
        // BlockReference leaves this property null.
        Entity = entity as BlockReference;
        Axis = axis;
        Point = point;
        SnapType = snapType;
        MirrorValue = mirrorValue;
    }

    public BlockReference Entity { get; set; }
    public Axis Axis { get; set; }
    public devDept.Geometry.Point3D Point { get; set; }
    public SnapType SnapType { get; set; }
    public double MirrorValue { get; set; }
    public string Id { get; set; }

    public SnapPoint Clone()
    {
        // The point is copied, but the clone shares the same entity and axis objects.
        return new SnapPoint(Id, Entity, Axis, Point.Clone() as Point3D, SnapType, MirrorValue);
    }
}
