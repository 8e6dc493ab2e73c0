using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SpecialComponentSubCategory = MILAVEX.CaseDesigner.Core.EyeShot.SpecialComponentSubCategory;
using EditEntityAction = MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.EditEntityAction;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Provides services for mirroring entities along specific planes, including planar panels, angle extrusions, and
/// edge extrusions, as well as handling view-based mirroring operations.
/// </summary>
/// <remarks>MirrorService enables programmatic mirroring of 3D model entities using standard planes and custom
/// mirror options. It supports mirroring individual entities as well as all entities associated with a specific view
/// orientation. The service is designed for integration with 3D modeling applications and relies on EyeShot's geometric
/// utilities for accurate transformations and parent resolution. Thread safety depends on the underlying
/// IEyeShotModelerService implementation; consult documentation for that service for concurrency guarantees.</remarks>
public class MirrorService : IMirrorService
{
    #region Private Fields

    private readonly IEyeShotModelerService _eyeShotModelerService;

    /// <summary>
    /// Gets the collection of entities currently managed by the EyeShot modeler service.
    /// </summary>
    private IReadOnlyList<Entity> ModelerEntities => _eyeShotModelerService.ModelerEntities;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the MirrorService class with the specified EyeShot modeler service.
    /// </summary>
    /// <param name="eyeShotModelerService">The EyeShot modeler service used to perform 3D modeling operations. Cannot be null.</param>
    public MirrorService(IEyeShotModelerService eyeShotModelerService)
    {
        _eyeShotModelerService = eyeShotModelerService;
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Returns a list of available mirror options for the specified entity.
    /// </summary>
    /// <remarks>
    /// The returned mirror options are omitting some semantics. 
    /// i.e. a Bottom Panel mirrored along the X-Axis will can also be the Top Panel.
    /// 
    /// This method is used to create the list of possilbe setMirrorOptions within the CaseDesigner
    /// </remarks> 
    /// <param name="entityId">The unique identifier of the entity for which to retrieve mirror options. Cannot be null or empty.</param>
    /// <returns>A list of MirrorOption objects representing the mirroring options available for the specified entity. Returns
    /// an empty list if the entity does not exist or has no mirror options.</returns>
    public List<MirrorOption> GetEntityMirrorOptions(string entityId)
    {
        var result = new List<MirrorOption>();

        // Only block references can be mirrored, and an unknown id gives an empty list.
        var entity = ModelerEntities.ById(entityId) as BlockReference; // this is the entity to mirror

        if (entity is null)
            return result;

        var parent = ModelerEntities.ById(entity.ParentReference()) as BlockReference;

        if (parent is null)          
            return result;
        
        // Wall braces are handled the same way as angle profiles.
        if (parent.SubCategory().IsAngleExtrusion() || parent.SubCategory() == SpecialComponentSubCategory.WallBrace)
            return GetMirrorOptionsForAngleExtrusion(entity, parent);

        else if (parent.SubCategory().IsEdgeExtrusion())
            return GetMirrorOptionsForEdgeExtrusion(entity, parent);

        else
            return GetMirrorOptionsForPanel(entity, parent);
    }

    /// <summary>
    /// Mirrors entities associated with the specified view orientation across a plane defined by that orientation.
    /// </summary>
    /// <remarks>All user-added entities linked to the specified view are mirrored according to the view's mirror plane.
    /// Only entities with a valid mirror option for the view's plane are included in the result. This method does not
    /// modify the orientation of the original entities.</remarks>
    /// <param name="viewOrientation">The view orientation defining the mirror plane and set of entities to be mirrored.</param>
    /// <returns>A list of entities that have been mirrored along the specified view's plane. The list will be empty if no
    /// entities are eligible for mirroring.</returns>
    public async Task<List<Entity>> MirrorView(Models.CaseView viewOrientation)
    {
        var mirroredResult = new List<Entity>();

        var entities = 
            _eyeShotModelerService
            .ModelerEntities
            .UserAddedEntities()
            .Where(x => x.RelatedViewOrientations().Contains(viewOrientation))
            .Cast<BlockReference>()
            .ToList();

        var mirrorPlane = viewOrientation.AsPlane();

        foreach(var entity in entities)
        {   
            // The option is matched by plane equality. Options whose planes were moved to the
            // parent's centre only match when the view's plane is the same.
            var option = GetEntityMirrorOptions(entity.Id())
                .Where(x => x.MirrorPlane == mirrorPlane)
                .FirstOrDefault();


            if(option != null)
            {
                // Mirrored copies are added one at a time. Later entities are evaluated against a
                // model that already holds the earlier copies.
                var mirroredEntity = await ApplyMirrorOption(option);

                if(mirroredEntity != null)
                    mirroredResult.Add(mirroredEntity);
            }
        }

        return mirroredResult;
    }

    /// <summary>
    /// Applies the specified mirror option to create a mirrored entity and adds it to the application model.
    /// </summary>
    /// <param name="mirrorOption">The mirror option that defines which entity to mirror and how the mirroring operation should be performed.
    /// Must reference valid source and parent entities.
    /// </param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the mirrored entity if the operation is
    /// successful; otherwise, <see langword="null"/> if the source or parent entity could not be found.</returns>
    public async Task<Entity?> ApplyMirrorOption(MirrorOption mirrorOption)
    {
        if (ModelerEntities.ById(mirrorOption.SourceEntityId) is not BlockReference entity)        
            return null;

        if (ModelerEntities.ById(mirrorOption.ParentId) is not BlockReference parent)        
            return null;

        var angle = entity.RotationAngle();
        var rotation = entity.CaseComponent().VectorRotation;

        // A flipped option turns the copy by 180 degrees, and the result is then normalised. For
        // example, 270 plus 180 gives 450, which normalises to 90.
        angle += mirrorOption.FlipMirrorResult ? 180 : 0;

        angle = angle.NormalizeRotationAngle();

        var addEntityArgs = new AddEntityArgs
        {
            ComponentId = entity.ComponentId(),
            RotationInZ = angle,
            ParentReference = mirrorOption.ParentId,
            Selectable = entity.Selectable,
            VectorRotation = entity.CaseComponent().VectorRotation,
        };

        // The mirrored point is stored in world coordinates and is converted into the parent's
        // frame here. Its Z value is dropped, so the copy sits on the parent's surface.
        var relative = mirrorOption.MirroredInsertionPoint.ToRelativeInsertionPointOnParent(parent.Transformation);

        addEntityArgs.InsertionPointOnParent = new Point3D(relative.X, relative.Y, 0);        

        // The service's result is passed back as it is, so null means the add failed.
        var mirroredEntity = await _eyeShotModelerService.AddEntityAsync(addEntityArgs);        

        if (mirroredEntity is null)
            return null; 

        return mirroredEntity;
    }
    #endregion

    #region Private Methods
    private List<MirrorOption> GetMirrorOptionsForPanel(BlockReference entity, BlockReference parent)
    {
        // Only the part of the offset along the panel's local Y axis counts, and it is doubled.
        // For example, an insertion point 5 from the centre along local Y gives an offset of 10.
        var sourceOffset = (entity.InsertionPoint() - entity.Center()).AsVector * entity.Direction(Vector3D.AxisY) * 2;
        var result = new List<MirrorOption>();

        // the three standard planes (base)
        var standardPlanes = new List<Plane> { Plane.XY, Plane.ZX, Plane.YZ }; 

        foreach (var plane in standardPlanes)
        {
            var transformation = Transformation.CreateReflection(plane);         
                                    
            var mirroredInsertionPoint = (Point3D)entity.InsertionPoint.Clone();

            mirroredInsertionPoint.TransformBy(transformation);

            if (Vector3D.AreParallel(entity.Direction(Vector3D.AxisY), plane.Equation))
            {
                // The sign is +1 or -1 depending on which side of the plane the mirrored point
                // lands, and 0 if the point lies on the plane. A 0 wipes the offset for every
                // later plane in the loop, because sourceOffset is shared across iterations.
                var signForMirrorPanelEntityThickness = Math.Sign((mirroredInsertionPoint - entity.InsertionPoint()).AsVector * plane.Equation);
                
                // This changes sourceOffset for all the planes that follow, not just this one, so
                // the order of the planes affects the result.
                sourceOffset *= signForMirrorPanelEntityThickness;
            }

            // A panel counts as vertical here when its parent's local Z axis is parallel to the
            // plane normal. The value drives both the flip decision and whether the parent-centred
            // option is offered.
            var isEntityVerticalPanel = Vector3D.AreParallel(parent.Direction(Vector3D.AxisZ), plane.Equation);
            
            var rotationVector = entity.DefaultVectorRotation().Vector3D;

            // The default rotation vector is taken from the entity's frame to world space before
            // it is reflected, so the ray is cast in the world direction of the mirrored copy.
            rotationVector.TransformBy(entity.Transformation);

            rotationVector.TransformBy(transformation);

            // Components that attach to the back face of their parent look the opposite way, so
            // the ray is reversed for them. Otherwise the ray trace would miss the parent on that
            // side.
            if (entity.CaseComponent().DefaultParentFace == ParentFace.Back)
                rotationVector.Negate();

            var overlappingParent = _eyeShotModelerService.FindParentByRayTrace(mirroredInsertionPoint, rotationVector,entity.AllowedParents());

            // An entity that is already centred on the plane would mirror onto itself, so no
            // option is offered for it.
            if (overlappingParent is not null && !IsEntityCenteredForMirrorPlane(entity, overlappingParent, plane))
            {
                var transformedBoundingBox = entity.TransformedBoundingBox(transformation);
                var parentBoundingBox = new BoundingBox(overlappingParent.BoxMin, overlappingParent.BoxMax);

                // The original parent is accepted without a size check. Any other parent found by
                // the ray must hold the reflected box in the 2D rectangle of the entity's view.
                if (overlappingParent.Id() == parent.Id() || FitBounding2D(transformedBoundingBox, parentBoundingBox, entity.ViewOrientation()))
                {
                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = mirroredInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                        ParentId = overlappingParent.Id(),
                        FlipMirrorResult = MustMirrorResultBeFlipped(entity, mirroredInsertionPoint, isEntityVerticalPanel),                       
                    });
                }
            }

            // The parent-centred option is only built for panels that are not vertical and are not
            // already centred in their parent along the plane normal.
            if(isEntityVerticalPanel == false && IsEntityCenteredForMirrorPlane(entity, parent, plane) == false)
            {
                // This is the parent's distance from the world origin along the plane normal. For
                // example, a parent at X=300 mirrored across YZ gives 300, which moves the plane
                // to the parent's centre plane.
                var parentInsertionPointOffset = parent.InsertionPoint().AsVector * plane.Equation;

                // If the parent sits on the world plane, the result would repeat the origin
                // mirror, so it is skipped. The exact comparison with 0 means that a tiny
                // floating-point offset still produces an option.
                if (parentInsertionPointOffset != 0)
                {
                    // The Plane instances are translated in place. Each list entry is a fresh
                    // instance from Plane.XY and the others, and it is cloned when it is stored in
                    // an option, so options added earlier keep their plane.
                    plane.Translate(plane.Equation * parentInsertionPointOffset);

                    transformation = Transformation.CreateReflection(plane);

                    mirroredInsertionPoint = (Point3D)entity.InsertionPoint.Clone();

                    mirroredInsertionPoint.TransformBy(transformation);

                    if (Vector3D.AreParallel(entity.Direction(Vector3D.AxisY), plane.Equation))
                    {
                        // The copy keeps the source's orientation, so it is shifted by twice the insertion point's
                        // offset from the centre along the plane normal, whichever side of the plane it lies on.
                        var transationVector = plane.Equation * ((entity.InsertionPoint() - entity.Center()).AsVector * plane.Equation * 2);

                        // for Horizontal Panels
                        // move mirrored insertionpoint by source offset
                        // if source entity is larger then mirrored entity will move inside of parent
                        // if source entity is smaller then mirrored entity will move out of the parent
                        mirroredInsertionPoint = mirroredInsertionPoint + transationVector;
                        
                    }
                    // This option carries no FlipMirrorResult, so it defaults to false and
                    // ApplyMirrorOption keeps the source's rotation angle.
                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = mirroredInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                        ParentId = parent.Id(),
                    });
                }
            }
        }

        return result;
    }

    private List<MirrorOption> GetMirrorOptionsForEdgeExtrusion(BlockReference entity, BlockReference parent)
    {
        var result = new List<MirrorOption>();

        // the three standard planes (base)
        var standardPlanes = new List<Plane> { Plane.XY, Plane.ZX, Plane.YZ };

        foreach (var plane in standardPlanes)
        {
            var transformation = Transformation.CreateReflection(plane);

            // create an alignment vector for the mirror calculation
            var (alignedInsertionPoint, rotationVector) = GetMirrorPointAndRotationVector(entity, transformation);

            // get the closets parent via ray-tracing
            var allowedParents = new AllowedParents(ComponentCategory.Panel);
            // Only panels are accepted as parents, and the current parent's component is passed to
            // the ray trace as a separate argument.
            var parentByRayTracing = _eyeShotModelerService.FindParentByRayTrace(alignedInsertionPoint, rotationVector, allowedParents, parent.ComponentId());
            
            // A hit whose orientation differs from the current parent's is treated as no hit, so
            // the fallback search below runs instead.
            if(parentByRayTracing.GetOrientation() != parent.GetOrientation())
                parentByRayTracing = null;

            // we found a parent via ray-tracing
            if (parentByRayTracing is not null)
            {
                // check if the new entity fits into the parent
                var transformedBoundingBox = entity.TransformedBoundingBox(transformation);
                var parentBoundingBox = new BoundingBox(parentByRayTracing.BoxMin, parentByRayTracing.BoxMax);
                
                // Both conditions must hold: the reflected box has to fit the hit parent, and the
                // entity must not already sit centred on the plane.
                if (FitBounding2D(transformedBoundingBox, parentBoundingBox, entity.ViewOrientation(), parent.GetOrientation()) && IsEntityCenteredForMirrorPlane(entity, parent, plane) == false)
                {
                    // this option don't need to be flipped because the direction is relative to parent
                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        ParentId = parentByRayTracing.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = alignedInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                    });
                }
            }
            else // search for a parent which never falls within the ray-tracing results
            {
                // When no parent is hit, a panel with the same component and orientation but a
                // different rotation angle is used as the target.
                var equallyAlignedEdgeExtrusion = FindEquallyAlignedEdgeExtrusion(parent);

                if (equallyAlignedEdgeExtrusion is not null)
                {
                    // The plane is then anchored at the insertion point of the grandparent. If the
                    // grandparent cannot be found, the method returns at once and skips the
                    // remaining planes.
                    var cpar = ModelerEntities.ById(parent.ParentReference()) as BlockReference;

                    if (cpar is null)
                        return result;

                    // Multiplying by the absolute values of the normal keeps only the coordinate
                    // along the normal. For example, a point (100, 50, 20) with the YZ plane gives
                    // (100, 0, 0).
                    var anchorPoint = GetPoint3DByVectorValue(cpar.InsertionPoint(), plane);
                    var test = new Vector3D(plane.Origin, anchorPoint);

                    plane.Translate(test);

                    transformation = Transformation.CreateReflection(plane);
                    alignedInsertionPoint = (Point3D)entity.InsertionPoint.Clone();

                    alignedInsertionPoint.TransformBy(transformation);

                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        ParentId = equallyAlignedEdgeExtrusion.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = alignedInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                    });
                }
            }

            // The parent-centred option for an edge profile only applies when the parent's local X
            // axis is parallel to the plane normal.
            if(Vector3D.AreParallel(parent.Direction(Vector3D.AxisX), plane.Equation) && IsEntityCenteredForMirrorPlane(entity, parent, plane) == false)
            {
                var parentInsertionPointOffset = parent.InsertionPoint().AsVector * plane.Equation;

                if (parentInsertionPointOffset != 0)
                {
                    plane.Translate(new Vector3D(plane.Origin, Point3D.Origin + plane.Equation * parentInsertionPointOffset));

                    transformation = Transformation.CreateReflection(plane);
                    // The parent-centred point here is a straight reflection of the insertion
                    // point. The closest-parent alignment vectors are not used in this branch.
                    alignedInsertionPoint = entity.InsertionPoint.Clone() as Point3D;
                    alignedInsertionPoint.TransformBy(transformation);

                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        ParentId = parent.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = alignedInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                    });
                }
            }
        }

        return result;
    }

    private List<MirrorOption> GetMirrorOptionsForAngleExtrusion(BlockReference entity, BlockReference parent)
    {
        var result = new List<MirrorOption>();   

        // the three standard planes (base)
        var standardPlanes = new List<Plane> { Plane.XY, Plane.ZX, Plane.YZ };

        foreach (var plane in standardPlanes)
        {
            var transformation = Transformation.CreateReflection(plane);

            // create an alignment vector for the mirror calculation
            var (alignedInsertionPoint, rotationVector) = GetMirrorPointAndRotationVector(entity, transformation);

            var parentByRayTracing = _eyeShotModelerService.FindParentByRayTrace(alignedInsertionPoint, rotationVector, entity.AllowedParents());

            // we found a parent via ray-tracing
            if (parentByRayTracing is not null)
            {
                // check if the new entity fits into the parent
                var transformedBoundingBox = entity.TransformedBoundingBox(transformation);
                var parentBoundingBox = new BoundingBox(parentByRayTracing.BoxMin, parentByRayTracing.BoxMax);

                if (FitBounding2D(transformedBoundingBox, parentBoundingBox, entity.ViewOrientation(), parent.GetOrientation()))
                {
                    // this option don't need to be flipped because the direction is relative to parent
                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        MirroredInsertionPoint = alignedInsertionPoint,
                        ParentId = parentByRayTracing.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirrorType = GetMirrorTypeByPlane(plane),
                    });
                }
            }

            // Unlike edge profiles, angle profiles and wall braces get this option even when they
            // are centred, because there is no centring check here.
            if (Vector3D.AreParallel(parent.Direction(Vector3D.AxisX), plane.Equation))
            {
                var parentInsertionPointOffset = parent.InsertionPoint().AsVector * plane.Equation;

                if (parentInsertionPointOffset != 0)
                {
                    plane.Translate(plane.Equation * parentInsertionPointOffset);

                    transformation = Transformation.CreateReflection(plane);
                    alignedInsertionPoint = entity.InsertionPoint.Clone() as Point3D;
                    alignedInsertionPoint.TransformBy(transformation);

                    result.Add(new MirrorOption
                    {
                        SourceEntityId = entity.Id(),
                        ParentId = parent.Id(),
                        MirrorPlane = (Plane)plane.Clone(),
                        MirroredInsertionPoint = alignedInsertionPoint,
                        MirrorType = GetMirrorTypeByPlane(plane),
                    });
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Calculates the mirrored insertion point and rotation vector for a given entity using the specified mirroring
    /// transformation.
    /// </summary>
    /// <param name="entity">The block reference entity whose insertion point and rotation are to be mirrored. Cannot be null.</param>
    /// <param name="mirrorTransformation">The transformation to apply for mirroring the entity's insertion point and rotation vector.</param>
    /// <returns>A tuple containing the mirrored insertion point and the mirrored rotation vector for the entity. The first
    /// item is the mirrored Point3D; the second is the mirrored Vector3D representing the rotation.</returns>
    private (Point3D point, Vector3D rotationVector) GetMirrorPointAndRotationVector(BlockReference entity, Transformation mirrorTransformation)
    {
        var alignedInsertionPoint = (Point3D)entity.InsertionPoint.Clone();
        // The vector is a direction, but it receives the same translations and transformations as
        // the point, so both move together.
        var rotationVector = entity.DefaultVectorRotation().Vector3D;

        rotationVector.TransformBy(entity.Transformation);

        // All alignment vectors are applied in order before the mirror transformation. Reflecting
        // first would send the copy to a different place.
        foreach (var alignmentVector in _eyeShotModelerService.GetEntityAlignmentVectorsToClosestParent(entity.Id()))
        {
            alignedInsertionPoint.TransformBy(Transformation.CreateTranslation(alignmentVector));
            rotationVector.TransformBy(Transformation.CreateTranslation(alignmentVector));
        }

        alignedInsertionPoint.TransformBy(mirrorTransformation);
        rotationVector.TransformBy(mirrorTransformation);

        return (alignedInsertionPoint, rotationVector);
    }


    /// <summary>
    /// Creates a new Point3D whose coordinates are scaled by the absolute values of the specified plane's normal vector
    /// coordinates.
    /// </summary>
    /// <remarks>This method scales each coordinate of the input point by the corresponding absolute value of
    /// the plane's normal vector. The result can be used to determine the effective contribution of each axis direction
    /// relative to the plane.</remarks>
    /// <param name="point">The original 3D point to be scaled. Cannot be null.</param>
    /// <param name="plane">The plane whose normal vector components are used to scale the point. Cannot be null.</param>
    /// <returns>A Point3D whose X, Y, and Z components are multiplied by the absolute values of the plane's normal vector
    /// components, respectively.</returns>
    private static Point3D GetPoint3DByVectorValue(Point3D point, Plane plane)
    {
        return new Point3D(
            point.X * Math.Abs(plane.Equation.X),
            point.Y * Math.Abs(plane.Equation.Y),
            point.Z * Math.Abs(plane.Equation.Z));
    }

    /// <summary>
    /// Determines the appropriate mirror transformation type for reflecting entities across the specified plane.
    /// </summary>
    /// <remarks>The returned EditEntityAction value is based on the provided plane's origin and normal vector.
    /// If the plane does not correspond to a supported mirror type, the method returns
    /// EditEntityAction.Undefined.</remarks>
    /// <param name="mirrorPlane">The plane used to define the mirroring operation. The plane's origin and normal vector determine the mirror
    /// transformation applied.</param>
    /// <returns>An EditEntityAction value indicating the mirror transformation type for the specified plane. Returns
    /// Undefined if the plane does not match a supported mirror type.</returns>
    private static EditEntityAction GetMirrorTypeByPlane(Plane mirrorPlane)
    {
        // Each axis whose normal component is exactly 0 is added to the name, so the XY plane with
        // normal (0,0,1) gives "XY". The name then selects an EditEntityAction value by text
        // match.
        string axis = mirrorPlane.Equation.X == 0 ? "X" : "";

        if (mirrorPlane.Equation.Y == 0)
            axis += "Y";
        if (mirrorPlane.Equation.Z == 0)
            axis += "Z";

        // Planes left at the world origin map to MirrorOrigin… values. Any plane that has been
        // translated maps to MirrorParent… values. If no enum member has that name, the result is
        // Undefined.
        string enumName = mirrorPlane.Origin == Point3D.Origin
                ? "MirrorOrigin" + axis
                : "MirrorParent" + axis;

        if (Enum.TryParse(enumName, out EditEntityAction action))
        {
            return action;
        }

        return EditEntityAction.Undefined;
    }

    /// <summary>
    /// Determines whether the specified entity overlaps with its mirrored position after applying the given
    /// transformation.
    /// </summary>
    /// <param name="entity">The entity to test for overlap with its mirrored counterpart. Cannot be null.</param>
    /// <param name="mirrorTransformation">The transformation used to mirror the entity, represented as a geometric transformation in 3D space.</param>
    /// <returns>true if the entity and its mirrored position overlap; otherwise, false.</returns>
    private static bool DoMirrorOverlapOriginalEntity(Entity entity, Transformation mirrorTransformation)
    {
        var transformation = mirrorTransformation;

        Utility.ComputeBoundingBox(transformation, [entity.BoxMin, entity.BoxMax], out var transformedBoxMin, out var transformedBoxMax);

        return Utility.DoOverlapOrTouchWithIntersectionBox(entity.BoxMin, entity.BoxMax, transformedBoxMin, transformedBoxMax, out var overlappingSize);
    }

    /// <summary>
    /// Determines whether the specified rectangle fits within the outer boundary of the second rectangle using the
    /// given orientation.
    /// </summary>
    /// <remarks>The method uses the EyeShot orientation system to transform the input rectangles before
    /// comparing their dimensions. Both input rectangles must use the same orientation.</remarks>
    /// <param name="first">The rectangle to test for fitting within the outer boundary of the second rectangle. Must have the same
    /// orientation as the second rectangle.</param>
    /// <param name="second">The rectangle whose outer boundary is used to test the fit of the first rectangle. Must have the same
    /// orientation as the first rectangle.</param>
    /// <param name="orientation">The orientation to apply when comparing the two rectangles. The default tests both axes.</param>
    /// <returns>true if the first rectangle fits within the outer boundary of the second rectangle using the specified orientation; otherwise, false.</returns>
    private static bool FitBounding2D(BoundingBox first, BoundingBox second, Models.CaseView view, MILAVEX.CaseDesigner.Core.EyeShot.Orientation orientation = MILAVEX.CaseDesigner.Core.EyeShot.Orientation.Undefined)
    {
        // Both boxes are reduced to 2D rectangles in the same view before the containment test, so
        // depth along the viewing axis is ignored.
        var transformedBoundingBox = first.RectangleBoundingBox(view);
        var parentBoundingBox = second.RectangleBoundingBox(view);
        var result = parentBoundingBox.Contains(transformedBoundingBox, orientation);
        return result;
    }

    /// <summary>
    /// Finds an edge extrusion block reference that shares the same alignment as the specified parent entity.
    /// </summary>
    /// <param name="currentParent">The block reference representing the current parent entity to match alignment against. Must not be null.</param>
    /// <returns>A block reference representing an edge extrusion with equal alignment to the specified parent; or null if no
    /// such entity is found.</returns>
    private BlockReference? FindEquallyAlignedEdgeExtrusion(BlockReference currentParent)
    {
        if (currentParent.Category() != ComponentCategory.Panel)
            return null;

        // The first match is taken. If several panels qualify, which one is used depends on the
        // enumeration order of the entities.
        var result = ModelerEntities.ByView(currentParent.ViewOrientation())
          .OriginalEntities()
          .Where(x => x.ComponentId().Equals(currentParent.ComponentId()))
          .Where(x => x.GetOrientation() == currentParent.GetOrientation())
          .Where(x => x.RotationAngle() != currentParent.RotationAngle())
          .Where(x => x.Id() != currentParent.Id())
          .FirstOrDefault() as BlockReference;

        return result;
    }

    /// <summary>
    /// Determines whether the mirrored result of the specified source entity should be flipped across its mirroring
    /// plane.
    /// </summary>
    /// <remarks>The flip is performed when the direction from the source entity's insertion point to the
    /// mirrored point aligns with the entity's vertical axis, or when the <paramref name="mirrorOpposite"/> parameter
    /// is set to <see langword="true"/>. This method does not modify the input entity.</remarks>
    /// <param name="sourceEntity">The original block reference entity whose mirrored result is being evaluated.</param>
    /// <param name="mirroredPoint">The point in three-dimensional space that results from mirroring the source entity.</param>
    /// <param name="mirrorOpposite">Specifies whether to force mirroring across the opposite plane. If <see langword="true"/>, the
    /// mirrored result is flipped regardless of the entity's orientation.</param>
    /// <returns><see langword="true"/> if the mirrored point should be flipped based on the vertical alignment of the entity
    /// or the value of <paramref name="mirrorOpposite"/>; otherwise, <see langword="false"/>.</returns>
    private static bool MustMirrorResultBeFlipped(BlockReference sourceEntity, Point3D mirroredPoint, bool mirrorOpposite)
    {
        var vectorToMirroredPoint = new Vector3D(sourceEntity.InsertionPoint(), mirroredPoint);
        
        // The axes are rounded to one decimal so that near-parallel directions are treated as
        // parallel when tested.
        var entityYAxis = sourceEntity.Direction(Vector3D.AxisY).Round(1);
        
        // Panels whose local Y axis points along world Z are never flipped, whatever
        // mirrorOpposite says.
        if (Vector3D.AreParallel(entityYAxis, Vector3D.AxisZ) == false)
        {
            var vectorToMirroredPointByZAxis = vectorToMirroredPoint.Clone() as Vector3D;
            vectorToMirroredPointByZAxis = vectorToMirroredPointByZAxis.Round(1);
            // If the mirrored point equals the insertion point, the vector is zero before it is
            // normalized.
            vectorToMirroredPointByZAxis.Normalize();
            
            if (Vector3D.AreParallel(entityYAxis, vectorToMirroredPointByZAxis) || mirrorOpposite)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines whether the specified entity is centered in its parent along the axis defined by the given mirror
    /// plane.
    /// </summary>
    /// <param name="entity">The entity to evaluate. Must be a valid reference representing a block in the parent.</param>
    /// <param name="parent">The parent block containing the entity. Must be a valid reference representing the parent block.</param>
    /// <param name="mirrorPlane">The plane used for mirroring. The method checks if the entity is centered along the axis defined by this plane.</param>
    /// <returns>True if the entity is centered in the parent along the specified mirror plane; otherwise, false.</returns>
    private static bool IsEntityCenteredForMirrorPlane(BlockReference entity, BlockReference parent, Plane mirrorPlane)
    {
        var translationVector = parent.InsertionPoint() - entity.InsertionPoint();

        // Only the offset along the plane normal is tested, with an exact comparison to 0. For
        // example, a parent at (0,0,0) and an entity at (0,40,0) are centred for the YZ plane, but
        // not for the ZX plane.
        var entityIsCentered = (translationVector.AsVector * (mirrorPlane.Equation as Vector3D)) == 0;

        return entityIsCentered;
    }
    #endregion
}
