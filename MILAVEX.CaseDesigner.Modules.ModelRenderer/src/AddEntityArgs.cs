using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    /// <summary>
    /// Describes one entity to place: where it goes on the model, the view and the parent face, and
    /// which parent categories may accept it.
    /// </summary>
    public class AddEntityArgs
    {
        public string? ComponentId { get; set; }
        public string? ParentReference { get; set; }
        public Point3D InsertionPointOnModel { get; set; }
        public Point2D InsertionPointOnView { get; set; }
        public ParentFace? ParentFace { get; set; }
        /// <summary>
        /// Defaults to the origin so a missing parent offset is never null.
        /// </summary>
        public Point3D InsertionPointOnParent { get; set; } = new Point3D();
        public CaseView ViewOrientation { get; set; }
        public Transformation Transformation { get; set; }
        public Size? Size { set; get; }
        public string? Tag { get; set; }
        public ComponentCategory[]? AllowedParentCategories { get; set; }
        public string? Id { get; set; }
        public CaseComponent? CaseComponent { get; set; }
        /// <summary>
        /// Null leaves the selectable choice to the receiver instead of forcing true or false.
        /// </summary>
        public bool? Selectable { get; set; } = null;
        public Anchors? Anchors { get; set; }
        public double? RotationInX { get; set; }
        public double? RotationInY { get; set; }
        public double? RotationInZ { get; set; }
        public VectorRotation? VectorRotation { get; set; }
    }
}
