/*
 * Rotates case component block references about their insertion point, builds world-space
 * tool-shape and drilling geometry, places extrusion fasteners, measures bounds that skip
 * fasteners, and re-parents orphaned entities. Geometry is read from the block definitions in
 * _eyeShotModeler.ModelBlocks. Changes are pushed back through AddOrUpdateEntity or
 * AddOrUpdateBlocks. The rotation methods also write the resulting angle onto the entity's
 * CaseComponent. Fastener placement rewrites the extrusion's block and its Drillings list
 * together, so fastener ids and drilling tags stay paired.
 */
using System.Diagnostics.CodeAnalysis;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using Block = devDept.Eyeshot.Block;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using BoundingBox = MILAVEX.CaseDesigner.Core.EyeShot.BoundingBox;
using Brep = devDept.Eyeshot.Entities.Brep;
using Entity = devDept.Eyeshot.Entities.Entity;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Region = devDept.Eyeshot.Entities.Region;
using Solid = devDept.Eyeshot.Entities.Solid;
using Utility = devDept.Geometry.Utility;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public partial class EyeShotModelerService : IEyeShotModelerService
{
    #region Methods - Rotation

    /// <summary>
    /// Collects the component's own CaseView plus one elevation or plan view for each parent plane
    /// whose world-space normal lands exactly on an axis. The HashSet keeps a view from being
    /// listed twice when several planes face the same way, and a plane with a tilted normal adds no
    /// view.
    /// </summary>
    private static void SetRelatedViewOrientations(Entity? entity)
    {
        if (entity == null)
            return;

        var component = entity.CaseComponent();
        var planes = component.ParentPlanes();

        HashSet<CaseView> views = [component.CaseView];

        foreach (var plane in planes)
        {
            // The cast assumes the entity is a BlockReference; the plane is moved into world space
            // before its normal is compared.
            plane.TransformBy(((BlockReference)entity).Transformation);

            // For components that attach to the outer face, the plane is flipped, so a plane
            // facing +Y yields FrontElevation instead of RearElevation.
            if (component.DefaultParentFace == ParentFace.Outter)
                plane.Flip();

            var normal = plane.Equation.PositiveZero();
            if (normal == Vector3D.AxisMinusY)
                views.Add(CaseView.FrontElevation);

            if (normal == Vector3D.AxisY)
                views.Add(CaseView.RearElevation);

            if (normal == Vector3D.AxisMinusX)
                views.Add(CaseView.LeftElevation);

            if (normal == Vector3D.AxisX)
                views.Add(CaseView.RightElevation);

            if (normal == Vector3D.AxisMinusZ)
                views.Add(CaseView.BottomPlan);

            if (normal == Vector3D.AxisZ)
                views.Add(CaseView.TopPlan);
        }

        component.RelatedViewOrientations = views
            .ToList();
    }

    /// <summary>
    /// Rotates by angle degrees through the insertion point about rotationAxis, which defaults to Z
    /// and is expressed in the entity's own frame. It then stores the accumulated angle on the
    /// component. For Z the base is entity.RotationAngle(); for any other axis it is the stored
    /// VectorRotation angle, or 0 when none is stored.
    /// </summary>
    public void RotateEntityIncremental(Entity? entity, double angle, Vector3D? rotationAxis = null)
    {
        if (entity == null)
            return;

        rotationAxis ??= Vector3D.AxisZ;
        angle = angle.NormalizeRotationAngle();

        var point = ((BlockReference)entity).InsertionPoint;

        // The axis is cloned, so transforming it into entity space leaves rotationAxis unchanged
        // for the Z comparisons below.
        var axis = (Vector3D)rotationAxis.Clone();
        axis.TransformBy(((BlockReference)entity).Transformation);

        entity.Rotate(Utility.DegToRad(angle), axis, point);

        var targetAngle = ((rotationAxis != Vector3D.AxisZ ? entity.CaseComponent().VectorRotation?.Angle ?? 0 : entity.RotationAngle()) + angle)
            .NormalizeRotationAngle();

        if (rotationAxis == Vector3D.AxisZ)
            entity.CaseComponent().Rotation = targetAngle;
        else
            entity.CaseComponent().VectorRotation = targetAngle == 0 ? null : new VectorRotation(rotationAxis, targetAngle);

        _eyeShotModeler.AddOrUpdateEntity(entity);
    }

    /// <summary>
    /// Turns the entity so its rotation reaches angle by rotating through the difference. Example:
    /// a current RotationAngle of 30 and the default -90 give a -120 degree turn. A zero difference
    /// returns without touching the modeler. The component's stored Rotation is not updated here.
    /// </summary>
    public void RotateEntityAbsolute(Entity? entity, double angle = -90, Vector3D? rotationAxis = null)
    {
        if (entity == null)
            return;

        var currentRotationAngle = entity.RotationAngle() * -1 + angle;
        if (currentRotationAngle == 0)
            return;

        // Without an explicit axis, the axis comes from the entity's view orientation.
        rotationAxis ??= entity.ViewOrientation().RotationVector3D();

        var point = ((BlockReference)entity).InsertionPoint;

        entity.Rotate(Utility.DegToRad(currentRotationAngle), rotationAxis, point);
        _eyeShotModeler.AddOrUpdateEntity(entity);
    }

    #endregion

    #region Methods - Update Modeler

    public void UpdateBlock(Block block)
    {
        _eyeShotModeler.AddOrUpdateBlocks([block]);
    }

    public void UpdateBlocks(List<Block> blocks)
    {
        // The list is wrapped in a BlockKeyedCollection, which the modeler's batch update takes.
        _eyeShotModeler.AddOrUpdateBlocks(new BlockKeyedCollection(blocks));
    }

    public void UpdateEntity(Entity entity)
    {
        _eyeShotModeler.AddOrUpdateEntity(entity);
    }

    #endregion

    #region Methods - Getters

    /// <summary>
    /// Returns true when either corner of the TOOLSHAPE solid's box falls outside the entity's box,
    /// with zero tolerance. Returns false when the entity has no tool shape or no such solid is
    /// found.
    /// </summary>
    public bool IsToolshapeOutsideEntityBounding(BlockReference? entity)
    {
        if (!entity.HasToolshape())
            return false;

        var toolshape = entity.ExplodeDeep(_eyeShotModeler.ModelBlocks)
            .OfType<Solid>()
            .FirstOrDefault(x => x.LayerName == "TOOLSHAPE");

        if (toolshape == null)
            return false;

        return !Utility.IsPointInside(toolshape.BoxMin, entity.BoxMin, entity.BoxMax, 0, true)
            || !Utility.IsPointInside(toolshape.BoxMax, entity.BoxMin, entity.BoxMax, 0, true);
    }

    /// <summary>
    /// Builds the cut body by extruding the TOOLSHAPE_REGION region of the nested TOOLSHAPE
    /// reference by the height of that reference's first entity. With maxDepthCut the body is
    /// lengthened by 100 and shifted down 100, so a height of 40 gives a body from z=-100 to z=40.
    /// Returns null when the reference, solid or region is missing.
    /// </summary>
    public Brep? GetToolshapeAsBrep(BlockReference? entity, [SuppressMessage("ReSharper", "CommentTypo")] bool maxDepthCut = false)
    {
        var blocks = _eyeShotModeler.ModelBlocks;

        if (entity?.GetEntities(blocks).FirstOrDefault(x => x is BlockReference && x.LayerName == "TOOLSHAPE") is not BlockReference toolshapeReference)
            return null;

        var solid = toolshapeReference.GetEntities(blocks).FirstOrDefault();
        if (solid == null)
            return null;

        var region = toolshapeReference.GetEntities(blocks).FirstOrDefault(x => x.LayerName == "TOOLSHAPE_REGION") as Region;
        if (region == null)
            return null;

        // Full depth
        var depth = solid.BoxSize.Z + (maxDepthCut ? 100 /* 100mm above Case Max Height */ : 0);

        var brep = region.ExtrudeAsBrep(depth, 0, 0);
        if (maxDepthCut)
            brep.Translate(0, 0, -100 /* 100mm below Case Min Height */);

        brep.Regen(1);

        // Only the outer entity's transformation is applied, not the nested tool-shape reference's
        // own.
        brep.TransformBy(entity.Transformation);
        brep.UpdateBoundingBox(new TraversalParams(null));
        return brep;
    }

    /// <summary>
    /// Returns an axis-aligned box with the TOOLSHAPE solid's size, centred on that solid's centre.
    /// With maxDepthCut a 100 unit Z vector is passed through the entity's transformation, and the
    /// absolute value of each of its components is added to the box size. If that transformation
    /// maps Z onto Y, the Y size grows by 100. Because the box stays centred, 50 of that growth
    /// lies on each side.
    /// </summary>
    public Brep? GetBoxedToolshape(BlockReference? entity, [SuppressMessage("ReSharper", "CommentTypo")] bool maxDepthCut = false)
    {
        var toolshape = entity?
            .ExplodeDeep(_eyeShotModeler.ModelBlocks)
            .FirstOrDefault(x => x is Solid && x.LayerName == "TOOLSHAPE");

        if (toolshape == null)
            return null;

        var extrusionDirection = new Vector3D();
        if (maxDepthCut)
        {
            extrusionDirection.Z = 100 /* 100mm above Case Max Height */;
            extrusionDirection.TransformBy(entity!.Transformation);
        }

        var brep = Brep.CreateBox(toolshape.BoxSize.X + Math.Abs(extrusionDirection.X), toolshape.BoxSize.Y + Math.Abs(extrusionDirection.Y), toolshape.BoxSize.Z + Math.Abs(extrusionDirection.Z));
        brep.Regen(1);

        var translationVector = new Vector3D(
            brep.Center(false),
            toolshape.Center(false)
        );
        brep.Translate(translationVector);
        brep.UpdateBoundingBox(new TraversalParams(null));
        return brep;
    }

    /// <summary>
    /// Returns a clone of the first Solid in the first TOOLSHAPE reference, placed in world space.
    /// Cloning keeps the scale and transform below out of the shared block definition.
    /// </summary>
    public Solid? GetToolshapeAsSolid(BlockReference? entity, double alternativeSizeZ = 0)
    {
        var solid = entity?
            .GetEntities(_eyeShotModeler.ModelBlocks)
            .OfType<BlockReference>()
            .FirstOrDefault(x => x.LayerName == "TOOLSHAPE")?
            .GetEntities(_eyeShotModeler.ModelBlocks)
            .OfType<Solid>()
            .FirstOrDefault()?
            .CloneWithEntityData();

        if (solid == null)
            return null;

        // A non-zero alternativeSizeZ rescales the height to that value; a height of 20 and an
        // alternativeSizeZ of 50 give a factor of 2.5.
        if (alternativeSizeZ != 0)
            solid.Scale(1, 1, alternativeSizeZ / solid.BoxSize.Z);

        solid.TransformBy(entity!.Transformation);
        return solid;
    }

    /// <summary>
    /// Replaces each DRILLING Brep with a clean extruded cylinder aligned to its bounding box.
    /// Template components yield an empty list.
    /// </summary>
    public IEnumerable<Brep> GetDrillingsAsBrep(BlockReference? entity)
    {
        IList<Brep> breps = new List<Brep>();

        if (entity!.IsTemplateComponent())
            return breps;

        var drillings = entity.ExplodeDeep(_eyeShotModeler.ModelBlocks)
            .ByLayerName("DRILLING")
            .Where(x => x is Brep);

        foreach (var drilling in drillings)
        {
            drilling.Regen(1);

            // find plane
            var plane = Plane.XY;
            var radius = drilling.BoxSize.X / 2;
            var depth = -drilling.BoxSize.Z;
            if (Math.Abs(drilling.BoxSize.X - drilling.BoxSize.Z) < MaxFloatDifferenceValue)
            {
                plane = Plane.XZ;
                depth = -drilling.BoxSize.Y;
            }
            else if (Math.Abs(drilling.BoxSize.Y - drilling.BoxSize.Z) < MaxFloatDifferenceValue)
            {
                plane = Plane.YZ;
                radius = drilling.BoxSize.Y / 2;
                depth = -drilling.BoxSize.X;
            }

            var brep = Region.CreateCircle(plane, radius).ExtrudeAsBrep(depth, 0, 0);
            brep.Regen(1);

            // The new cylinder is moved so its minimum corner sits on the drilling's minimum
            // corner.
            var translationVector = new Vector3D(
                brep.BoxMin,
                drilling.BoxMin
            );

            brep.Translate(translationVector);
            breps.Add(brep);
        }

        return breps;
    }

    #endregion

    #region Getters / Extrusion

    /// <summary>
    /// Places fastener references into a clone of the extrusion's block. One fastener goes at each
    /// computed position along Size.X for each drilling, and the Drillings list is then replaced to
    /// match. Custom drillings take precedence over the standard ones.
    /// </summary>
    public async Task AddExtrusionFasteners(BlockReference extrusion)
    {
        var drillings = extrusion.CaseComponent().CustomDrillings.IsUsable()
            ? extrusion.CaseComponent().CustomDrillings
            : extrusion.CaseComponent().Drillings;

        if (drillings.IsNotUsable())
            return;

        // rule: max two drillings of complete tag per extrusion x pos
        if (drillings.Count > 2)
            drillings.RemoveRange(2, drillings.Count - 2);

        // With a single drilling, first and last are the same item.
        drillings.FirstOrDefault()!.X = 0;
        drillings.LastOrDefault()!.X = 0;

        var entityKey = await EnsureFastenerBlocksExists(extrusion.CaseComponent().FastenerComponent?.Code);
        if (entityKey == null)
            return;

        var fastenerPositions = GetExtrusionFastenerPositions(extrusion.CaseComponent().Size.X);
        if (fastenerPositions.Count == 0)
            return;
            
        var block = _eyeShotModeler.ModelBlocks[extrusion.BlockName].CloneWithEntityData();
        var shape = block.Entities.FirstOrDefault(x => x is Solid) as Solid;
        if (shape == null)
            return;

        // Each fastener's EntityData and its drilling's Tag share one counter value. Three
        // positions and two drillings give ids 0 to 5.
        var idCounter = 0;
        var finalDrillings = new List<Drilling>();
        foreach (var position in fastenerPositions)
        {
            foreach (var drilling in drillings)
            {
                var fastener = new BlockReference(
                    new Point3D(position + shape.Center(true).X, drilling.Y, drilling.Z),
                    entityKey,
                    0)
                    { Selectable = false, LayerName = "FASTENER", EntityData = idCounter.ToString() };

                // Every axis other than "Z-" gets a 90 degree turn about X through the insertion
                // point.
                if (drilling.DirectionalAxis.ToString() != "Z-")
                    fastener.Rotate(Utility.DegToRad(90), Vector3D.AxisX, fastener.InsertionPoint);

                block.Entities.Add(fastener);

                var newDrilling = drilling.Clone();
                newDrilling.X = position;
                newDrilling.Tag = idCounter.ToString();
                finalDrillings.Add(newDrilling);
                idCounter++;
            }
        }

        UpdateBlock(block);
        extrusion.CaseComponent().Drillings = finalDrillings;
    }

    /// <summary>
    /// Merges the world-space box corners of each reference's direct entities, skipping the
    /// FASTENER layer and entities with a missing or zero-size box. An empty result gives a box at
    /// the origin.
    /// </summary>
    public BoundingBox GetBoundingBoxWithoutFasteners(IEnumerable<BlockReference> input)
    {
        var entityBounds = new List<Point3D>();

        foreach (var entity in input)
        {
            entity.GetEntities(_eyeShotModeler.ModelBlocks)
                .Where(x => x.LayerName != "FASTENER")
                .Where(x => x.BoxMin != null && x.BoxMax != null)
                .Where(x => x.BoxMin != x.BoxMax)
                .ToList()
                .ForEach(x =>
                {
                    // The corners are cloned so transforming them leaves the entity's own box
                    // untouched.
                    Point3D min = (Point3D)x.BoxMin.Clone();
                    Point3D max = (Point3D)x.BoxMax.Clone();
                    min?.TransformBy(entity.Transformation);
                    max?.TransformBy(entity.Transformation);
                    entityBounds.Add(min);
                    entityBounds.Add(max);
                });
        }

        if (entityBounds.IsNotUsable())
            return new BoundingBox(Point3D.Origin, Point3D.Origin);

        Utility.BoundingBox(entityBounds, out var min2, out var max2);
        return new BoundingBox(min2, max2);
    }

    public BoundingBox GetBoundingBoxWithoutFasteners(string entityId)
    {
        var entity = ModelerEntities.GetEntityById(entityId);
        // An unknown id yields a default BoundingBox instead of the origin box above.
        if (entity == null)
            return new BoundingBox();

        return GetBoundingBoxWithoutFasteners([entity]);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Finds user-added entities whose parent reference is empty or names no current entity. For
    /// each one a parent is found by ray trace, then its anchors are reset. Entities where the
    /// trace finds nothing keep their old reference.
    /// </summary>
    public void SetParentsForOrphans()
    {
        var allEntityIds = ModelerEntities.Ids();

        var entitiesWithInvalidParent = ModelerEntities
            .UserAddedEntities()
            .Where(x => x.CaseComponent().ParentReference.IsNotUsable() || allEntityIds.Contains(x.CaseComponent().ParentReference ?? string.Empty) == false).ToList();

        foreach (var entity in entitiesWithInvalidParent)
        {
            var parentReference = FindParentByRayTrace(entity as BlockReference);
            if (parentReference == null)
                continue;

            entity.CaseComponent().ParentReference = parentReference.Id();
            SetAnchors(entity.Id());
        }
    }

    #endregion
}
