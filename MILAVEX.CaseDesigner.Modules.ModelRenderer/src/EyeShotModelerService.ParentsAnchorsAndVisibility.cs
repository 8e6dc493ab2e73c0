/*
 * Assigns entities to parents, records and reapplies their anchor distances within a parent,
 * toggles visibility and selectability, and answers overlap and centering queries against the
 * modeler's entities. TrySetEntityParent finds the closest allowed parent and carries part and
 * connector rotation over to it. SetAnchors resolves or establishes that parent, then stores how
 * far the entity's insertion point sits from the parent's nearer box edge on X and Y. ApplyAnchors
 * later reverses this, moving each anchored entity back to those distances. The visibility,
 * selectability and auto-size setters change entity flags and then push the affected entities to
 * _eyeShotModeler through AddOrUpdateEntities.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public partial class EyeShotModelerService : IEyeShotModelerService
{
    /// <summary>
    /// Returns the chosen parent, or null when the id is unknown or no allowed parent is found. If
    /// the closest parent is already the current one, it is still returned, but nothing changes and
    /// the renderer is not refreshed.
    /// </summary>
    public BlockReference? TrySetEntityParent(
        string entityId,
        params ComponentCategory[] allowedParentTypes
    )
    {
        var entity = ModelerEntities.GetEntityById(entityId);
        if (entity is null)
        {
            return null;
        }

        // When the caller passes no usable categories, the search falls back to components and
        // shapes.
        allowedParentTypes = allowedParentTypes.IsUsable()
            ? allowedParentTypes
            : [ComponentCategory.COMPONENT, ComponentCategory.SHAPE];

        // Get current parent
        var parentEntity = ModelerEntities.GetEntityById(entity.ParentReference());

        // Find best parent
        var bestParent = entity.FindClosestParent(
            ModelerEntities,
            allowedParentTypes: allowedParentTypes
        );
        if (bestParent is null)
        {
            return null;
        }

        // Set new parent
        if (entity.ParentReference() != bestParent.Id())
        {
            // The new parent reference is written before the rotation correction, and that
            // correction reads both the old and the new parent's angles.
            entity.CaseComponent().ParentReference = bestParent.Id();

            // Correct rotation angle; an entity with no resolvable current parent has no old angle
            // to correct from, so it keeps its rotation.
            var rotationChange = parentEntity is not null &&
                Math.Abs(bestParent.RotationAngle() - parentEntity.RotationAngle())
                > MaxFloatDifferenceValue;
            if (rotationChange)
            {
                // Only parts and connectors are re-rotated; entities of other categories keep
                // their current rotation when their parent changes.
                var entityHasOrientation = entity.Category() is ComponentCategory.PART or ComponentCategory.CONNECTOR;
                if (entityHasOrientation)
                {
                    // The entity is rotated to absolute 0, its stored Rotation is set to the old
                    // parent's angle, and it is rotated to the new parent's angle. Rotation ends
                    // at 0 whatever it held before.
                    RotateEntityAbsolute(entity, 0);
                    entity.CaseComponent().Rotation = parentEntity.RotationAngle();
                    RotateEntityAbsolute(entity, bestParent.RotationAngle());
                    entity.CaseComponent().Rotation = 0;
                }
            }

            // The refresh happens only when the parent actually changed.
            RefreshRenderer();
        }

        return bestParent;
    }

    /// <summary>
    /// Returns false when the id does not resolve to a BlockReference, or when it has no resolvable
    /// parent and none can be found. A parent that already resolves is used as is;
    /// TrySetEntityParent is only tried when it does not.
    /// </summary>
    public bool SetAnchors(
        string entityId,
        params ComponentCategory[] allowedParentTypes
    )
    {
        if (ModelerEntities.ById(entityId) is not BlockReference entity)
        {
            return false;
        }

        var parentEntity =
            ModelerEntities.GetEntityById(entity.ParentReference())
            ?? TrySetEntityParent(entityId, allowedParentTypes);

        if (parentEntity is null)
        {
            return false;
        }

        entity.CaseComponent().DisplayGroup = GetDisplayGroup(entity, parentEntity);
        // The insertion point is cloned so that the entity's own point is not moved, then
        // converted into the parent's local frame for comparison with the parent's box.
        var entityPoint = (Point3D)entity.InsertionPoint.Clone();
        entityPoint.TransformBy(parentEntity.Transformation.InvertedTransformation());

        var entityBoundingBox = parentEntity.BoundingBoxWithoutFasteners(
            _eyeShotModeler.ModelBlocks
        );
        var entityBoundingBoxMin = entityBoundingBox.BoxMin;
        var entityBoundingBoxMax = entityBoundingBox.BoxMax;
        var entityMidPoint = Point3D.MidPoint(
            entityBoundingBoxMin,
            entityBoundingBoxMax
        );

        var horizontalAnchor = new HorizontalAnchor(
            HorizontalOrientation.None,
            0
        );
        // Points within 0.1 of the box midpoint on X get no horizontal anchor. Otherwise the
        // distance is taken from the nearer edge. For a box from 0 to 100, X = 30 gives Left 30
        // and X = 80 gives Right 20.
        if (Math.Abs(entityMidPoint.X - entityPoint.X) > .1)
        {
            var xDistance = entityPoint.X < entityMidPoint.X
                ? entityPoint.X - entityBoundingBoxMin.X
                : entityBoundingBoxMax.X - entityPoint.X;
            var xOrientation = entityPoint.X < entityMidPoint.X
                ? HorizontalOrientation.Left
                : HorizontalOrientation.Right;
            horizontalAnchor = new HorizontalAnchor(xOrientation, xDistance);
        }

        var verticalAnchor = new VerticalAnchor(VerticalOrientation.None, 0);
        // This repeats the X logic on Y: Below is measured from the box minimum and Above from the
        // maximum. For a box from 0 to 60, Y = 45 gives Above 15.
        if (Math.Abs(entityMidPoint.Y - entityPoint.Y) > .1)
        {
            var yDistance = entityPoint.Y < entityMidPoint.Y
                ? entityPoint.Y - entityBoundingBoxMin.Y
                : entityBoundingBoxMax.Y - entityPoint.Y;
            var yOrientation = entityPoint.Y < entityMidPoint.Y
                ? VerticalOrientation.Below
                : VerticalOrientation.Above;
            verticalAnchor = new VerticalAnchor(yOrientation, yDistance);
        }

        entity.CaseComponent().Anchors = new Anchors(
            horizontalAnchor,
            verticalAnchor
        );

        return true;
    }

    /// <summary>
    /// With a null id, every anchored entity is repositioned; otherwise only the matching one is.
    /// Entities whose parent does not resolve to a BlockReference are skipped.
    /// </summary>
    public void ApplyAnchors(string? entityId = null)
    {
        var entitiesWithAnchors = ModelerEntities
            .Where(x => x.HasAnchors())
            .WhereIf(entityId is not null, x => x.Id() == entityId);

        foreach (var entity in entitiesWithAnchors.Cast<BlockReference>())
        {
            if (ModelerEntities.ById(entity.ParentReference())
                is not BlockReference parentEntity)
            {
                continue;
            }

            var entityPoint = (Point3D)entity.InsertionPoint.Clone();
            entityPoint.TransformBy(parentEntity.Transformation.InvertedTransformation());

            var entityBoundingBox = parentEntity.BoundingBoxWithoutFasteners(
                _eyeShotModeler.ModelBlocks
            );
            var entityBoundingBoxMin = entityBoundingBox.BoxMin;
            var entityBoundingBoxMax = entityBoundingBox.BoxMax;

            double xDistance = entityPoint.X;
            var horizontalAnchor = entity.Anchors()!.Value.HorizontalAnchor;
            if (horizontalAnchor.Orientation != HorizontalOrientation.None)
            {
                // Stored distances are reapplied against the parent's current box, so anchors
                // follow resizing. If the box now spans X from 0 to 200, Left 30 gives X = 30 and
                // Right 20 gives X = 180.
                xDistance = horizontalAnchor.Orientation == HorizontalOrientation.Left
                    ? entityBoundingBoxMin.X + horizontalAnchor.Distance
                    : entityBoundingBoxMax.X - horizontalAnchor.Distance;
            }

            double yDistance = entityPoint.Y;
            var verticalAnchor = entity.Anchors()!.Value!.VerticalAnchor;
            if (verticalAnchor.Orientation != VerticalOrientation.None)
            {
                yDistance = verticalAnchor.Orientation == VerticalOrientation.Below
                    ? entityBoundingBoxMin.Y + verticalAnchor.Distance
                    : entityBoundingBoxMax.Y - verticalAnchor.Distance;
            }

            // An axis with no anchor keeps the current coordinate in the parent's local frame; Z is
            // always kept.
            var targetPoint = new Point3D(xDistance, yDistance, entityPoint.Z);
            // The offset is built in the parent's local frame and then transformed by the parent's
            // transformation into model space before it is passed to MoveEntity.
            var moveVector = new Vector3D(entityPoint, targetPoint);
            moveVector.TransformBy(parentEntity.Transformation);

            MoveEntity(entity.Id(), moveVector);
        }
    }

    public void SetVisibility(string entityId, bool visible)
    {
        SetVisibility([entityId], visible);
    }

    /// <summary>
    /// Unknown ids and entities already in the requested state are skipped, and the modeler is only
    /// updated when at least one entity changed.
    /// </summary>
    public void SetVisibility(IEnumerable<string> entityIds, bool visible)
    {
        var visibilityChangedEntities = new EntityList();
        foreach (var entityId in entityIds)
        {
            if (ModelerEntities.ById(entityId) is not { } entity)
            {
                continue;
            }

            if (entity.Visible == visible)
            {
                continue;
            }

            entity.Visible = visible;
            visibilityChangedEntities.Add(entity);
        }

        if (visibilityChangedEntities.Any())
        {
            _eyeShotModeler.AddOrUpdateEntities([.. visibilityChangedEntities]);
        }
    }

    /// <summary>
    /// Unlike the id-based overload, this one sets and pushes every given entity, plus its children
    /// when requested, even if it is already in the requested state. Empty input returns without
    /// touching the modeler.
    /// </summary>
    public void SetVisibility(
        IEnumerable<Entity> entities,
        bool visible,
        bool alsoUpdateChildren = true
    )
    {
        var visibilityChangedEntities = new EntityList();

        foreach (var entity in entities)
        {
            visibilityChangedEntities.Add(entity);
            if (alsoUpdateChildren)
            {
                visibilityChangedEntities.AddRange(GetChildEntityIds(entity));
            }
        }

        if (visibilityChangedEntities.Any() is false)
        {
            return;
        }

        foreach (var entity in visibilityChangedEntities)
        {
            entity.Visible = visible;
        }

        _eyeShotModeler.AddOrUpdateEntities([.. visibilityChangedEntities]);
    }

    /// <summary>
    /// Afterwards, exactly the listed ids are selectable, and a null list makes every entity
    /// unselectable. Only entities whose flag differs are updated. With ids ["a"], a non-selectable
    /// "a" and a selectable "b" both change. AddOrUpdateEntities is called even when nothing
    /// changed.
    /// </summary>
    public void SetSelectable(List<string> ids)
    {
        var changedEntities = ModelerEntities
            .Where(x => ids is null ? x.Selectable : x.Selectable != ids.Contains(x.Id()))
            .ToList();

        foreach (var entity in changedEntities)
        {
            entity.Selectable = ids?.Contains(entity.Id()) ?? false;
        }

        _eyeShotModeler.AddOrUpdateEntities(changedEntities);
    }

    /// <summary>
    /// Does nothing for an unknown id or when the flag already equals value.
    /// </summary>
    public void SetSelectability(string entityId, bool value)
    {
        var entity = ModelerEntities.ById(entityId);
        if (entity is null || entity.Selectable == value)
        {
            return;
        }

        entity.Selectable = value;
        _eyeShotModeler.AddOrUpdateEntity(entity);
    }

    /// <summary>
    /// Turns off automatic sizing and positioning for the entity; an unknown id is ignored.
    /// </summary>
    public void ResetAutoSizeAndPosition(string entityId)
    {
        var entity = ModelerEntities.ById(entityId);
        if (entity is null)
        {
            return;
        }

        entity.CaseComponent().AutoSizeAndPosition = false;
        _eyeShotModeler.AddOrUpdateEntities([entity]);
    }

    /// <summary>
    /// Overlap is judged only by comparing axis-aligned BoxMin and BoxMax, and the entity itself is
    /// excluded by id.
    /// </summary>
    public List<BlockReference> GetIntersectingEntities(BlockReference entity)
    {
        List<BlockReference> intersectingEntities = [];
        intersectingEntities.AddRange(
            ModelerEntities
                .Where(x => x.Id() != entity.Id())
                .Where(
                    x => Utility.DoOverlap(
                        entity.BoxMin,
                        entity.BoxMax,
                        x.BoxMin,
                        x.BoxMax
                    )
                )
                .Cast<BlockReference>()
        );

        return intersectingEntities;
    }

    /// <summary>
    /// Only entities that carry a tool shape are considered, and each one's tool shape, as a solid,
    /// is tested for box overlap against the given entity's own box.
    /// </summary>
    public List<BlockReference> GetIntersectingEntitiesWithToolshape(BlockReference entity)
    {
        return ModelerEntities
            .WithToolShape()
            .Where(x => x.Id() != entity.Id())
            .Cast<BlockReference>()
            .Where(
                x =>
                    Utility.DoOverlap(
                        GetToolshapeAsSolid(x).BoxMin,
                        GetToolshapeAsSolid(x).BoxMax,
                        entity.BoxMin,
                        entity.BoxMax
                    )
            )
            .ToList();
    }

    public bool HasIntersectingEntities(BlockReference entity)
    {
        return GetIntersectingEntities(entity).Count is not 0;
    }

    public bool HasIntersectingEntitiesWithToolshape(BlockReference entity)
    {
        return GetIntersectingEntitiesWithToolshape(entity).Count is not 0;
    }

    public bool Is2DCenteredOnParent(string entityId, Orientation orientation)
    {
        var entity = ModelerEntities.ById(entityId);
        if (entity is null)
        {
            return false;
        }

        var parentEntity = ModelerEntities.ById(entity.ParentReference());
        if (parentEntity is null)
        {
            return false;
        }

        // The offset between the two 2D centers is swapped when the parent is not horizontal, so X
        // and Y become axes relative to the parent. Example: a vertical parent with offset (0.005,
        // 3) becomes (3, 0.005), so Vertical is centered and Horizontal is not.
        var distance = new Vector2D(
            entity.Center2D(),
            parentEntity.Center2D()
        );
        if (parentEntity.GetOrientation() is not Orientation.Horizonatal)
        {
            Utility.Swap(ref distance.X, ref distance.Y);
        }

        return
            orientation is Orientation.Horizonatal
            && Math.Abs(distance.X) < .01
            || orientation is Orientation.Vertical
            && Math.Abs(distance.Y) < .01;
    }

    /// <summary>
    /// Centering is possible only when the parent is strictly larger than the child along the
    /// tested extent. Any orientation other than Horizonatal is treated as the vertical case, and a
    /// non-horizontal parent swaps width and height.
    /// </summary>
    public bool Is2DCenterOnParentPossible(string entityId, Orientation orientation)
    {
        var entity = ModelerEntities.ById(entityId);
        if (entity is null)
        {
            return false;
        }

        var parentEntity = ModelerEntities.ById(entity.ParentReference());
        if (parentEntity is null)
        {
            return false;
        }

        var childBoundings = entity.Bounding2D();
        var parentBoundings = parentEntity.Bounding2D();
        if (orientation is not Orientation.Horizonatal)
        {
            return parentEntity.GetOrientation() is not Orientation.Horizonatal
                ? parentBoundings.Width > childBoundings.Width
                : parentBoundings.Height > childBoundings.Height;
        }

        return parentEntity.GetOrientation() is not Orientation.Horizonatal
            ? parentBoundings.Height > childBoundings.Height
            : parentBoundings.Width > childBoundings.Width;
    }

    /// <summary>
    /// Despite the name, this returns entities. It concatenates the matches for categories,
    /// subcategories and component ids without removing duplicates, so an entity matching several
    /// criteria appears more than once. A null argument gives an empty list.
    /// </summary>
    public List<Entity> GetAllowedParentIds(AllowedParents? allowedParents)
    {
        List<Entity> allowedParentIds = [];
        if (allowedParents is null)
        {
            return allowedParentIds;
        }

        if (allowedParents.Categories.IsUsable())
        {
            allowedParentIds.AddRange(
                ModelerEntities.ByCategories([.. allowedParents.Categories])
            );
        }

        if (allowedParents.SubCategories.IsUsable())
        {
            allowedParentIds.AddRange(
                ModelerEntities.BySubCategories([.. allowedParents.SubCategories])
            );
        }

        if (allowedParents.ComponentIds.IsUsable())
        {
            allowedParentIds.AddRange(
                ModelerEntities.ByIds([.. allowedParents.ComponentIds])
            );
        }

        return allowedParentIds;
    }
}
