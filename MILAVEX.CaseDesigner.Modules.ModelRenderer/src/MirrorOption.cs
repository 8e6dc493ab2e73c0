/*
 * A settings holder for one mirror operation on an entity: what is mirrored, across which plane,
 * what edit action it counts as and whether the result is flipped.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public class MirrorOption
{
    public string SourceEntityId { get; set; }
    public Plane MirrorPlane { get; set; }
    public Point3D MirroredInsertionPoint { get; set; }
    public string ParentId { get; set; }
    public EditEntityAction MirrorType { get; set; }
    public bool FlipMirrorResult { get; set; }
}
