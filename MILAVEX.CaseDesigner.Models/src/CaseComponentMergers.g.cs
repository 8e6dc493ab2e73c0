#pragma warning disable
namespace MILAVEX.CaseDesigner.Models
{
    public static class CaseComponentMergers
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        public static void MergeTo(this global::MILAVEX.CaseDesigner.Models.TemplateComponent source, global::MILAVEX.CaseDesigner.Models.CaseComponent destination)
        {
            if (source.AxisRotation.HasValue)
            {
                destination.AxisRotation = source.AxisRotation.Value;
            }

            if (source.Position.HasValue)
            {
                destination.Position = source.Position.Value;
            }

            if (source.Tag != null)
            {
                destination.Tag = source.Tag;
            }

            if (source.Visible.HasValue)
            {
                destination.Visible = source.Visible.Value;
            }

            destination.IsTemplateComponent = source.IsTemplateComponent;
            destination.ParentReference = source.ParentReference;
            if (source.Rotation.HasValue)
            {
                destination.Rotation = source.Rotation.Value;
            }

            if (source.RotationInY.HasValue)
            {
                destination.RotationInY = source.RotationInY.Value;
            }

            if (source.RotationInX.HasValue)
            {
                destination.RotationInX = source.RotationInX.Value;
            }

            destination.UniqueReference = source.UniqueReference;
            if (source.DisplayGroup != null)
            {
                destination.DisplayGroup = source.DisplayGroup;
            }

            if (source.Direction3D != null)
            {
                destination.Direction3D = MapToDirection3D(source.Direction3D);
            }

            if (source.VectorRotation.HasValue)
            {
                destination.VectorRotation = MapToVectorRotation(source.VectorRotation.Value);
            }

            destination.ComponentId = source.ComponentId;
            if (source.Size.HasValue)
            {
                destination.Size = source.Size.Value;
            }

            if (source.Deletable.HasValue)
            {
                destination.Deletable = source.Deletable.Value;
            }
        }

        private static global::devDept.Geometry.Vector3D MapToVector3D(global::devDept.Geometry.Vector3D source)
        {
            if (source != null)
            {
                return (global::devDept.Geometry.Vector3D)source.Clone();
            }
            else
            {
                return new global::devDept.Geometry.Vector3D();
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.Direction3D MapToDirection3D(global::MILAVEX.CaseDesigner.Models.Direction3D source)
        {
            return new global::MILAVEX.CaseDesigner.Models.Direction3D() { X = source.X, Y = source.Y, Z = source.Z };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.VectorRotation MapToVectorRotation(global::MILAVEX.CaseDesigner.Models.VectorRotation source)
        {
            return new global::MILAVEX.CaseDesigner.Models.VectorRotation() { Vector3D = MapToVector3D(source.Vector3D), Angle = source.Angle };
        }
    }
}
