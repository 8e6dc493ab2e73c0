using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using Block = devDept.Eyeshot.Block;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using Entity = devDept.Eyeshot.Entities.Entity;
using Vector3D = devDept.Geometry.Vector3D;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Most members take entity ids or names as strings, so callers need not hold entity references.
/// </summary>
public interface IEyeShotModelerService
{
    IReadOnlyList<Entity> ModelerEntities { get; }

    #region public methodes

    Task<Entity?> AddEntityAsync(AddEntityArgs e);

    void UpdateEntity(Entity entity);

    void RotateEntityIncremental(Entity entity, double angle, Vector3D? rotationAxis = null);

    /// <summary>
    /// Children stay where they are unless alsoChildEntities is true.
    /// </summary>
    void MoveEntity(string entityName, Vector3D delta, bool alsoChildEntities = false);

    int RemoveEntity(string entityName);

    int RemoveEntities(IList<string> entityNames);

    int RemoveEntities(Func<Entity, bool> match);
    
    /// <summary>
    /// Defaults to CaseView.All, so leaving out the view removes matches in every view; pass a view
    /// to limit it.
    /// </summary>
    int RemoveAll(ComponentSubCategory subCategory, CaseView viewOrientation = CaseView.All);

    int RemoveAllEntities(ComponentCategory category, CaseView viewOrientation = CaseView.All);

    void SetVisibility(string id, bool visible);
    /// <summary>
    /// The entity overload below defaults alsoUpdateChildren to true, unlike MoveEntity, where
    /// moving children is opt-in.
    /// </summary>
    void SetVisibility(IEnumerable<string> ids, bool visible);

    /// <summary>
    /// Takes only ids with no flag; SetSelectability switches a single entity on or off.
    /// </summary>
    void SetSelectable(List<string> ids);

    void UpdateBlock(Block block);

    void UpdateBlocks(List<Block> blocks);

    Task<int> UpdateComponentBlocksAsync(string code);

    bool RemoveBlock(string name);

    int RemoveBlocks(List<string> names);

    int RemoveBlocks(Func<Block, bool> match);

    void RefreshRenderer();

    void SetLayerName(string id, string layerName);

    Task AddExtrusionFasteners(BlockReference extrusion);

    void MoveEntity(string entityName, Direction direction);

    /// <summary>
    /// Sets the possible parents on an entity
    /// </summary>
    bool SetAnchors(string entityId, params ComponentCategory[] allowedParentTypes);

    /// <summary>
    /// Applies anchors on an entity
    /// </summary>
    void ApplyAnchors(string? entityId = null);

    /// <summary>
    /// maxDepthCut defaults to false for both toolshape getters.
    /// </summary>
    Brep GetToolshapeAsBrep(BlockReference entity, bool maxDepthCut = false);

    Brep GetBoxedToolshape(BlockReference entity, bool maxDepthCut = false);

    IEnumerable<Brep> GetDrillingsAsBrep(BlockReference entity);

    /// <summary>
    /// With no arguments, the angle is -90 and no rotation axis is given.
    /// </summary>
    void RotateEntityAbsolute(Entity entity, double angle = -90.0, Vector3D? rotationAxis = null);

    /// <summary>
    /// Attempts to set the parent of the entity
    /// </summary>
    BlockReference TrySetEntityParent(string entityId, params ComponentCategory[] allowedParentTypes);
    
    void SetVisibility(IEnumerable<Entity> entities, bool visible, bool alsoUpdateChildren = true);
    void RegenBlockReference(BlockReference blockReference);
    void SetSelectability(string entityId, bool value);
    Task<bool> UpdateDefaultFastener();
    
    bool Is2DCenteredOnParent(string entityId, Orientation orientation);
    bool Is2DCenterOnParentPossible(string entityId, Orientation orientation);
    /// <summary>
    /// Fasteners are left out so they do not widen the box used for sizing or alignment.
    /// </summary>
    BoundingBox GetBoundingBoxWithoutFasteners(string entityId);
    BoundingBox GetBoundingBoxWithoutFasteners(IEnumerable<BlockReference> input);

    List<Entity> GetAllowedParentIds(AllowedParents allowedParents);
    List<double> GetExtrusionFastenerPositions(double extrusionLength);
    /// <summary>
    /// Each Has check has a Get counterpart that returns the matching entities instead of a bool.
    /// </summary>
    bool HasIntersectingEntities(BlockReference entity);
    bool HasIntersectingEntitiesWithToolshape(BlockReference entity);
    List<BlockReference> GetIntersectingEntities(BlockReference entity);
    List<BlockReference> GetIntersectingEntitiesWithToolshape(BlockReference entity);
    Solid GetToolshapeAsSolid(BlockReference entity, double alternativeSizeZ = 0);
    void ClearBlockCacheEntry(string componentId);
    /// <summary>
    /// Resizes the specified entity to the new length.
    /// Handles both regular entities (ximension, extrusions) and block references.
    /// For regular entities: modifies geometry directly (5-point rectangle for ximensions, box for extrusions).
    /// For block references: applies scale transformation.
    /// </summary>
    /// <param name="entityId">The ID of the entity to resize</param>
    /// <param name="newLength">The new length for the entity along the X-axis (will be treated as positive value)</param>
    /// <param name="shiftOffset">The offset applied to manual shift location, default is 0</param>
    void ResizeEntity(string entityId, double newLength, double shiftOffset = 0);

    /// <summary>
    /// Restores the size of the specified entity to its original automatically calculated dimensions.
    /// </summary>
    void RestoreEntitySize(string entityId);

    /// <summary>
    /// Restores the size and position of the specified entity to its original automatically calculated dimensions.
    /// </summary>
    void ResetAutoSizeAndPosition(string entityId);

    /// <summary>
    /// Aligns the specified entity so that its bounding box is fully inside the bounding box
    /// of its closest parent. Movement is limited to the plane defined by the entity's normal.
    /// Also sets the entity's parent to the closest one.
    /// </summary>
    /// <returns>
    /// True if the entity was moved; false if no parent was found, already aligned,
    /// entity not found, or not allowed on parent.
    /// </returns>
    bool AlignEntityToClosestParent(string entityId);

    /// <summary>
    /// Sets the parent for all entities that do not have any.
    /// </summary>
    void SetParentsForOrphans();

    /// <summary>
    /// Finds the closest parent for the specified entity
    /// </summary>
    BlockReference? FindParentByRayTrace(BlockReference entity);

    /// <summary>
    /// Finds the closest parents for the specified entity by ray tracing
    /// It goes in both directions of the rayTraceVector
    /// </summary>
    BlockReference? FindParentByRayTrace(Point3D insertionPoint, Vector3D rayTraceVector, AllowedParents allowedParents, string? specificCode = null);

    /// <summary>
    /// Gets the entity alignment vectors that can be used to align an entity on its closest parent
    /// </summary>
    List<Vector3D> GetEntityAlignmentVectorsToClosestParent(string entityId);

    /// <summary>
    /// Aligns entities to closest parent entity
    /// </summary>
    void AlignEntitiesToClosestParent();

    Task UpdateModelFasteners();

    bool IsToolshapeOutsideEntityBounding(BlockReference entity);
    void TransformEntity(string entityId, Transformation transformation);
    /// <summary>
    /// AlignEntityToClosestParent returns false for a parent the entity is not allowed on; use this
    /// to test a parent id first.
    /// </summary>
    bool IsEntityAllowedOnParent(string entityId, string parentId);
    #endregion
} 
