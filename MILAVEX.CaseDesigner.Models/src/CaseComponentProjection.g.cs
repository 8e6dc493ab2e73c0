#pragma warning disable
using System.Linq;

namespace MILAVEX.CaseDesigner.Models
{
    public static class CaseComponentProjection
    {
        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        public static void ProjectTo(this global::MILAVEX.CaseDesigner.Models.Component component, global::MILAVEX.CaseDesigner.Models.CaseComponent caseComponent)
        {
            caseComponent.ComponentId = component.ComponentId;
            caseComponent.Code = component.Code;
            caseComponent.DefaultCode = component.DefaultCode;
            caseComponent.Description = component.Description;
            caseComponent.DefaultDescription = component.DefaultDescription;
            caseComponent.CustomerIds = component.CustomerIds;
            caseComponent.Size = component.Size;
            caseComponent.CalculationUnit = component.CalculationUnit;
            caseComponent.Deletable = component.Deletable;
            caseComponent.Id = component.Id;
            caseComponent.Movable = component.Movable;
            caseComponent.Rotatable = component.Rotatable;
            caseComponent.Operation3D = component.Operation3D;
            caseComponent.Weight = component.Weight;
            caseComponent.DefaultBasePrice = component.DefaultBasePrice;
            caseComponent.Active = component.Active;
            caseComponent.MaxAllowed = component.MaxAllowed;
            caseComponent.Tags = component.Tags;
            caseComponent.CustomBasePrice = component.CustomBasePrice;
            caseComponent.CustomBasePriceSurcharge = component.CustomBasePriceSurcharge;
            caseComponent.CustomMachiningTime = component.CustomMachiningTime;
            caseComponent.CustomAssemblyTime = component.CustomAssemblyTime;
            caseComponent.CustomCode = component.CustomCode;
            caseComponent.CustomDescription = component.CustomDescription;
            caseComponent.CustomShowInSelectionLists = component.CustomShowInSelectionLists;
            caseComponent.CustomKeywords = component.CustomKeywords;
            caseComponent.AdditionalProperties = MapProps(component.AdditionalProperties);
            if (component.Asset3D != null)
            {
                caseComponent.Asset3D = MapToBinary(component.Asset3D);
            }
            else
            {
                caseComponent.Asset3D = null;
            }

            caseComponent.HasAsset3D = component.HasAsset3D;
            if (component.Category != null)
            {
                caseComponent.Category = MapToCategory(component.Category);
            }
            else
            {
                caseComponent.Category = null;
            }

            if (component.SubCategory != null)
            {
                caseComponent.SubCategory = MapToCategory(component.SubCategory);
            }
            else
            {
                caseComponent.SubCategory = null;
            }

            if (component.Thumb != null)
            {
                caseComponent.Thumb = MapToBinary(component.Thumb);
            }
            else
            {
                caseComponent.Thumb = null;
            }

            if (component.FastenerComponent != null)
            {
                caseComponent.FastenerComponent = MapToComponent(component.FastenerComponent);
            }
            else
            {
                caseComponent.FastenerComponent = null;
            }

            if (component.ToolShape != null)
            {
                caseComponent.ToolShape = MapToToolShape(component.ToolShape);
            }
            else
            {
                caseComponent.ToolShape = null;
            }

            if (component.Drillings != null)
            {
                caseComponent.Drillings = MapToListOfDrilling(component.Drillings);
            }
            else
            {
                caseComponent.Drillings = null;
            }

            if (component.ParentSnapping != null)
            {
                caseComponent.ParentSnapping = MapToParentSnapping(component.ParentSnapping);
            }
            else
            {
                caseComponent.ParentSnapping = null;
            }

            if (component.CustomToolShape != null)
            {
                caseComponent.CustomToolShape = MapToToolShape(component.CustomToolShape);
            }
            else
            {
                caseComponent.CustomToolShape = null;
            }

            if (component.CustomDrillings != null)
            {
                caseComponent.CustomDrillings = MapToListOfDrilling(component.CustomDrillings);
            }
            else
            {
                caseComponent.CustomDrillings = null;
            }

            if (component.CustomParentSnapping != null)
            {
                caseComponent.CustomParentSnapping = MapToParentSnapping(component.CustomParentSnapping);
            }
            else
            {
                caseComponent.CustomParentSnapping = null;
            }

            if (component.CustomFastenerComponent != null)
            {
                caseComponent.CustomFastenerComponent = MapToComponent(component.CustomFastenerComponent);
            }
            else
            {
                caseComponent.CustomFastenerComponent = null;
            }

            caseComponent.FastenerCode = component.FastenerCode;
            caseComponent.IsUserComponent = component.IsUserComponent;
            caseComponent.CustomRoutingLayer = component.CustomRoutingLayer;
            caseComponent.CustomToolShapeLayer = component.CustomToolShapeLayer;
            caseComponent.CustomDrillingLayer = component.CustomDrillingLayer;
            caseComponent.CustomExecuteDrillings = component.CustomExecuteDrillings;
            caseComponent.UnitFactor = component.UnitFactor;
            caseComponent.Url = component.Url;
            if (component.AllowedParents != null)
            {
                caseComponent.AllowedParents = MapToAllowedParents(component.AllowedParents);
            }
            else
            {
                caseComponent.AllowedParents = null;
            }

            caseComponent.IsTransactable = component.IsTransactable;
            caseComponent.DefaultMachiningTime = component.DefaultMachiningTime;
            caseComponent.DefaultAssemblyTime = component.DefaultAssemblyTime;
            caseComponent.DefaultExecuteDrillings = component.DefaultExecuteDrillings;
            caseComponent.IsExternalComponent = component.IsExternalComponent;
            caseComponent.SalesRegions = component.SalesRegions.ToList();
            caseComponent.DefaultParentFace = component.DefaultParentFace;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        public static void CloneTo(this global::MILAVEX.CaseDesigner.Models.CaseComponent source, global::MILAVEX.CaseDesigner.Models.CaseComponent destination)
        {
            destination.Anchors = source.Anchors;
            destination.AxisRotation = source.AxisRotation;
            destination.CaseView = source.CaseView;
            destination.Groups = source.Groups.ToList();
            destination.Position = source.Position;
            destination.Tag = source.Tag;
            destination.Visible = source.Visible;
            destination.IsTemplateComponent = source.IsTemplateComponent;
            destination.ParentReference = source.ParentReference;
            destination.Rotation = source.Rotation;
            destination.RotationInY = source.RotationInY;
            destination.RotationInX = source.RotationInX;
            destination.UniqueReference = source.UniqueReference;
            destination.SplitSnapPoint = MapToEntitySnapping(source.SplitSnapPoint);
            destination.NumberOfFasteners = source.NumberOfFasteners;
            destination.DisplayGroup = source.DisplayGroup;
            if (source.Direction3D != null)
            {
                destination.Direction3D = MapToDirection3D(source.Direction3D);
            }
            else
            {
                destination.Direction3D = null;
            }

            destination.FastenerFromSettings = source.FastenerFromSettings;
            if (source.VectorRotation.HasValue)
            {
                destination.VectorRotation = MapToVectorRotation(source.VectorRotation.Value);
            }
            else
            {
                destination.VectorRotation = default;
            }

            destination.RelatedViewOrientations = source.RelatedViewOrientations.ToList();
            destination.AutoSizeAndPosition = source.AutoSizeAndPosition;
            destination.ComponentId = source.ComponentId;
            destination.Code = source.Code;
            destination.DefaultCode = source.DefaultCode;
            destination.Description = source.Description;
            destination.DefaultDescription = source.DefaultDescription;
            destination.CustomerIds = source.CustomerIds;
            destination.Size = source.Size;
            destination.CalculationUnit = source.CalculationUnit;
            destination.Deletable = source.Deletable;
            destination.Id = source.Id;
            destination.Movable = source.Movable;
            destination.Rotatable = source.Rotatable;
            destination.Operation3D = source.Operation3D;
            destination.Weight = source.Weight;
            destination.DefaultBasePrice = source.DefaultBasePrice;
            destination.Active = source.Active;
            destination.MaxAllowed = source.MaxAllowed;
            destination.Tags = source.Tags;
            destination.CustomBasePrice = source.CustomBasePrice;
            destination.CustomBasePriceSurcharge = source.CustomBasePriceSurcharge;
            destination.CustomMachiningTime = source.CustomMachiningTime;
            destination.CustomAssemblyTime = source.CustomAssemblyTime;
            destination.CustomCode = source.CustomCode;
            destination.CustomDescription = source.CustomDescription;
            destination.CustomShowInSelectionLists = source.CustomShowInSelectionLists;
            destination.CustomKeywords = source.CustomKeywords;
            destination.AdditionalProperties = MapProps(source.AdditionalProperties);
            if (source.Asset3D != null)
            {
                destination.Asset3D = MapToBinary(source.Asset3D);
            }
            else
            {
                destination.Asset3D = null;
            }

            destination.HasAsset3D = source.HasAsset3D;
            if (source.Category != null)
            {
                destination.Category = MapToCategory(source.Category);
            }
            else
            {
                destination.Category = null;
            }

            if (source.SubCategory != null)
            {
                destination.SubCategory = MapToCategory(source.SubCategory);
            }
            else
            {
                destination.SubCategory = null;
            }

            if (source.Thumb != null)
            {
                destination.Thumb = MapToBinary(source.Thumb);
            }
            else
            {
                destination.Thumb = null;
            }

            if (source.FastenerComponent != null)
            {
                destination.FastenerComponent = MapToComponent(source.FastenerComponent);
            }
            else
            {
                destination.FastenerComponent = null;
            }

            if (source.ToolShape != null)
            {
                destination.ToolShape = MapToToolShape(source.ToolShape);
            }
            else
            {
                destination.ToolShape = null;
            }

            if (source.Drillings != null)
            {
                destination.Drillings = MapToListOfDrilling(source.Drillings);
            }
            else
            {
                destination.Drillings = null;
            }

            if (source.ParentSnapping != null)
            {
                destination.ParentSnapping = MapToParentSnapping(source.ParentSnapping);
            }
            else
            {
                destination.ParentSnapping = null;
            }

            if (source.CustomToolShape != null)
            {
                destination.CustomToolShape = MapToToolShape(source.CustomToolShape);
            }
            else
            {
                destination.CustomToolShape = null;
            }

            if (source.CustomDrillings != null)
            {
                destination.CustomDrillings = MapToListOfDrilling(source.CustomDrillings);
            }
            else
            {
                destination.CustomDrillings = null;
            }

            if (source.CustomParentSnapping != null)
            {
                destination.CustomParentSnapping = MapToParentSnapping(source.CustomParentSnapping);
            }
            else
            {
                destination.CustomParentSnapping = null;
            }

            if (source.CustomFastenerComponent != null)
            {
                destination.CustomFastenerComponent = MapToComponent(source.CustomFastenerComponent);
            }
            else
            {
                destination.CustomFastenerComponent = null;
            }

            destination.FastenerCode = source.FastenerCode;
            destination.IsUserComponent = source.IsUserComponent;
            destination.CustomRoutingLayer = source.CustomRoutingLayer;
            destination.CustomToolShapeLayer = source.CustomToolShapeLayer;
            destination.CustomDrillingLayer = source.CustomDrillingLayer;
            destination.CustomExecuteDrillings = source.CustomExecuteDrillings;
            destination.UnitFactor = source.UnitFactor;
            destination.Url = source.Url;
            if (source.AllowedParents != null)
            {
                destination.AllowedParents = MapToAllowedParents(source.AllowedParents);
            }
            else
            {
                destination.AllowedParents = null;
            }

            destination.IsTransactable = source.IsTransactable;
            destination.DefaultMachiningTime = source.DefaultMachiningTime;
            destination.DefaultAssemblyTime = source.DefaultAssemblyTime;
            destination.DefaultExecuteDrillings = source.DefaultExecuteDrillings;
            destination.IsExternalComponent = source.IsExternalComponent;
            destination.SalesRegions = source.SalesRegions.ToList();
            destination.DefaultParentFace = source.DefaultParentFace;
        }

        private static global::MILAVEX.CaseDesigner.Models.Props MapProps(global::MILAVEX.CaseDesigner.Models.Props source)
        {
            return source.Clone();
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
        private static global::MILAVEX.CaseDesigner.Models.Binary MapToBinary(global::MILAVEX.CaseDesigner.Models.Binary source)
        {
            return new global::MILAVEX.CaseDesigner.Models.Binary(source.Content == null ? null : (byte[])source.Content.Clone(), source.Description, source.Extension, source.Id);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.Category MapToCategory(global::MILAVEX.CaseDesigner.Models.Category source)
        {
            return new global::MILAVEX.CaseDesigner.Models.Category(source.Id, source.Description, source.EnumValue, source.ParentCategoryId, source.AdminOnly, source.Sort);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.Component MapToComponent(global::MILAVEX.CaseDesigner.Models.Component source)
        {
            var target = new global::MILAVEX.CaseDesigner.Models.Component();
            target.ComponentId = source.ComponentId;
            target.Code = source.Code;
            target.DefaultCode = source.DefaultCode;
            target.Description = source.Description;
            target.DefaultDescription = source.DefaultDescription;
            target.CustomerIds = source.CustomerIds;
            target.Size = source.Size;
            target.CalculationUnit = source.CalculationUnit;
            target.Deletable = source.Deletable;
            target.Id = source.Id;
            target.Movable = source.Movable;
            target.Rotatable = source.Rotatable;
            target.Operation3D = source.Operation3D;
            target.Weight = source.Weight;
            target.DefaultBasePrice = source.DefaultBasePrice;
            target.Active = source.Active;
            target.MaxAllowed = source.MaxAllowed;
            target.Tags = source.Tags;
            target.CustomBasePrice = source.CustomBasePrice;
            target.CustomBasePriceSurcharge = source.CustomBasePriceSurcharge;
            target.CustomMachiningTime = source.CustomMachiningTime;
            target.CustomAssemblyTime = source.CustomAssemblyTime;
            target.CustomCode = source.CustomCode;
            target.CustomDescription = source.CustomDescription;
            target.CustomShowInSelectionLists = source.CustomShowInSelectionLists;
            target.CustomKeywords = source.CustomKeywords;
            target.AdditionalProperties = MapProps(source.AdditionalProperties);
            if (source.Asset3D != null)
            {
                target.Asset3D = MapToBinary(source.Asset3D);
            }
            else
            {
                target.Asset3D = null;
            }

            target.HasAsset3D = source.HasAsset3D;
            if (source.Category != null)
            {
                target.Category = MapToCategory(source.Category);
            }
            else
            {
                target.Category = null;
            }

            if (source.SubCategory != null)
            {
                target.SubCategory = MapToCategory(source.SubCategory);
            }
            else
            {
                target.SubCategory = null;
            }

            if (source.Thumb != null)
            {
                target.Thumb = MapToBinary(source.Thumb);
            }
            else
            {
                target.Thumb = null;
            }

            if (source.FastenerComponent != null)
            {
                target.FastenerComponent = MapToComponent(source.FastenerComponent);
            }
            else
            {
                target.FastenerComponent = null;
            }

            if (source.ToolShape != null)
            {
                target.ToolShape = MapToToolShape(source.ToolShape);
            }
            else
            {
                target.ToolShape = null;
            }

            if (source.Drillings != null)
            {
                target.Drillings = MapToListOfDrilling(source.Drillings);
            }
            else
            {
                target.Drillings = null;
            }

            if (source.ParentSnapping != null)
            {
                target.ParentSnapping = MapToParentSnapping(source.ParentSnapping);
            }
            else
            {
                target.ParentSnapping = null;
            }

            if (source.CustomToolShape != null)
            {
                target.CustomToolShape = MapToToolShape(source.CustomToolShape);
            }
            else
            {
                target.CustomToolShape = null;
            }

            if (source.CustomDrillings != null)
            {
                target.CustomDrillings = MapToListOfDrilling(source.CustomDrillings);
            }
            else
            {
                target.CustomDrillings = null;
            }

            if (source.CustomParentSnapping != null)
            {
                target.CustomParentSnapping = MapToParentSnapping(source.CustomParentSnapping);
            }
            else
            {
                target.CustomParentSnapping = null;
            }

            if (source.CustomFastenerComponent != null)
            {
                target.CustomFastenerComponent = MapToComponent(source.CustomFastenerComponent);
            }
            else
            {
                target.CustomFastenerComponent = null;
            }

            target.FastenerCode = source.FastenerCode;
            target.IsUserComponent = source.IsUserComponent;
            target.CustomRoutingLayer = source.CustomRoutingLayer;
            target.CustomToolShapeLayer = source.CustomToolShapeLayer;
            target.CustomDrillingLayer = source.CustomDrillingLayer;
            target.CustomExecuteDrillings = source.CustomExecuteDrillings;
            target.UnitFactor = source.UnitFactor;
            target.Url = source.Url;
            if (source.AllowedParents != null)
            {
                target.AllowedParents = MapToAllowedParents(source.AllowedParents);
            }
            else
            {
                target.AllowedParents = null;
            }

            target.IsTransactable = source.IsTransactable;
            target.DefaultMachiningTime = source.DefaultMachiningTime;
            target.DefaultAssemblyTime = source.DefaultAssemblyTime;
            target.DefaultExecuteDrillings = source.DefaultExecuteDrillings;
            target.IsExternalComponent = source.IsExternalComponent;
            target.SalesRegions = source.SalesRegions.ToList();
            target.DefaultParentFace = source.DefaultParentFace;
            return target;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.ToolShape MapToToolShape(global::MILAVEX.CaseDesigner.Models.ToolShape source)
        {
            return new global::MILAVEX.CaseDesigner.Models.ToolShape(source.InsertionX, source.InsertionY, source.InsertionZ, source.SizeX, source.SizeY, source.SizeZ, source.CornerRadii, source.CutEdgeExtrusions);
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.Drilling MapToDrilling(global::MILAVEX.CaseDesigner.Models.Drilling source)
        {
            return new global::MILAVEX.CaseDesigner.Models.Drilling() { DirectionalAxisString = source.DirectionalAxisString, Diameter = source.Diameter, DirectionalAxis = source.DirectionalAxis, Tag = source.Tag, X = source.X, Y = source.Y, Z = source.Z, Enabled = source.Enabled };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::System.Collections.Generic.List<global::MILAVEX.CaseDesigner.Models.Drilling> MapToListOfDrilling(global::System.Collections.Generic.IReadOnlyCollection<global::MILAVEX.CaseDesigner.Models.Drilling> source)
        {
            var target = new global::System.Collections.Generic.List<global::MILAVEX.CaseDesigner.Models.Drilling>(source.Count);
            foreach (var item in source)
            {
                target.Add(MapToDrilling(item));
            }

            return target;
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.ParentSnapping MapToParentSnapping(global::MILAVEX.CaseDesigner.Models.ParentSnapping source)
        {
            return new global::MILAVEX.CaseDesigner.Models.ParentSnapping() { Axis = source.Axis, Value = source.Value, OriginY = source.OriginY };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.AllowedParents MapToAllowedParents(global::MILAVEX.CaseDesigner.Models.AllowedParents source)
        {
            return new global::MILAVEX.CaseDesigner.Models.AllowedParents() { Categories = source.Categories.ToList(), SubCategories = source.SubCategories.ToList(), ComponentIds = source.ComponentIds.ToList() };
        }

        [global::System.CodeDom.Compiler.GeneratedCode("Riok.Mapperly", "4.1.1.0")]
        private static global::MILAVEX.CaseDesigner.Models.EntitySnapping MapToEntitySnapping(global::MILAVEX.CaseDesigner.Models.EntitySnapping source)
        {
            return new global::MILAVEX.CaseDesigner.Models.EntitySnapping() { EntityName = source.EntityName, Axis = source.Axis };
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
