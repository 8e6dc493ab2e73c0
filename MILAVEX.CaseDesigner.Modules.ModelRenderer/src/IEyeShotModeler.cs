using Entity = devDept.Eyeshot.Entities.Entity;
using BlockReference = devDept.Eyeshot.Entities.BlockReference;
using Block = devDept.Eyeshot.Block;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Entities and blocks are keyed by name: single and list removals take names, and the removal
/// events report names rather than objects. ModelEntities is read-only, so every change goes
/// through the AddOrUpdate and Remove members; the Remove members return how many items went,
/// except RemoveBlock, which returns true or false. AddOrUpdate replaces an entry with the same
/// name instead of adding a second one. Changes made on a worker thread need
/// FlushUnsynchronizedUpdates to reach the renderer, and painting or attribute changes on a block
/// reference need RegenBlockReference to show.
/// </summary>
public interface IEyeShotModeler : IEyeShotModel
{
    /// <summary>
    /// Fires when model entities are changed
    /// </summary>
    event EventHandler<IReadOnlyList<Entity>>? EntitiesChanged;

    /// <summary>
    /// Fires when model blocks are updated
    /// </summary>
    event EventHandler<BlockKeyedCollection>? BlocksUpdated;

    /// <summary>
    /// Fires when entities are removed from model
    /// </summary>
    event EventHandler<List<string>>? EntitiesRemoved;

    /// <summary>
    /// Fires when blocks are removed from model
    /// </summary>
    event EventHandler<List<string>>? BlocksRemoved;

    /// <summary>
    /// Shared entities list
    /// </summary>
    IReadOnlyList<Entity> ModelEntities { get; }

    /// <summary>
    /// Shared model blocks collection
    /// </summary>
    BlockKeyedCollection ModelBlocks { get; }

    /// <summary>
    /// Add or update entity in the shared model
    /// </summary>
    /// <param name="entity">entity to add or udpate</param>
    void AddOrUpdateEntity(Entity entity);

    /// <summary>
    /// Add or update entities in the shared model
    /// </summary>
    /// <param name="entities">entities to add or udpate</param>
    void AddOrUpdateEntities(List<Entity> entities);

    /// <summary>
    /// Remove entity from the shared model
    /// </summary>
    /// <param name="entityName">entity name to remove</param>
    /// <returns>number of entities removed</returns>
    int RemoveEntity(string entityName);

    /// <summary>
    /// Remove entities from the shared model
    /// </summary>
    /// <param name="match">matching criteria</param>
    /// <returns>number of entities removed</returns>
    int RemoveEntities(Func<Entity, bool> match);

    /// <summary>
    /// Remove entities from the shared model
    /// </summary>
    /// <param name="entityNames">names of entities to remove</param>
    /// <returns>number of entities removed</returns>
    int RemoveEntities(IList<string> entityNames);

    /// <summary>
    /// Add or update model block
    /// </summary>
    /// <param name="block">block to add or update</param>
    void AddOrUpdateBlock(Block block);
    
    /// <summary>
    /// Add or update model blocks
    /// </summary>
    /// <param name="blocks">blocks to add or update</param>
    void AddOrUpdateBlocks(BlockKeyedCollection blocks);

    /// <summary>
    /// Remove block from the shared model
    /// </summary>
    /// <param name="name">block name to remove</param>
    /// <returns>true if removed</returns>
    bool RemoveBlock(string name);

    /// <summary>
    /// Remove blocks that match criteria from the shared model
    /// </summary>
    /// <param name="match">matching criteria</param>
    /// <returns>number of blocks removed</returns>
    int RemoveBlocks(Func<Block, bool> match);
    
    /// <summary>
    /// Remove blocks from the shared model
    /// </summary>
    /// <param name="names">names of blocks to remove</param>
    /// <returns>number of blocks removed</returns>
    int RemoveBlocks(List<string> names);

    /// <summary>
    /// Refresh data in renderer when the entities are changed on worker thread
    /// </summary>
    void FlushUnsynchronizedUpdates();

    /// <summary>
    /// Regens a block reference so any entity painting and/or attribute changes are also applied
    /// </summary>
    /// <param name="blockReference">block reference that should be updated</param>
    void RegenBlockReference(BlockReference blockReference);
}
