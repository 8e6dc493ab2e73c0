#region Imports
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core.EyeShot;
using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Collections.Immutable;
#endregion
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Syncronizes a <see cref="devDept.Eyeshot.DesignDocument"/> with a domain and digital model representation of
/// a case and its contents. This component is designed to syncronize server-side information with client-side
/// display objects.
/// </summary>
public class EyeShotModeler : IEyeShotModeler, IEyeShotModel {

    #region Events

    public event EventHandler<IReadOnlyList<Entity>>? EntitiesChanged;
    public event EventHandler<List<string>>? EntitiesRemoved;
    public event EventHandler<BlockKeyedCollection>? BlocksUpdated;
    public event EventHandler<List<string>>? BlocksRemoved;
    #endregion
    #region Fiedls

    private readonly object _lock = new();
    private readonly DesignDocument _designDocument = new();
    /// <summary>
    /// Queues are concurrent because they are filled under _lock but drained without it during a
    /// flush.
    /// </summary>
    private readonly ConcurrentQueue<EntityKey> _unRefreshedBlockNames = new();
    private readonly ConcurrentQueue<EntityKey> _unRefreshedEntityNames = new();
    private readonly SynchronizationContext? _syncRoot = SynchronizationContext.Current;
    #endregion
    #region Constructors

	/// <summary>
	/// Create a <see cref="EyeShotModeler"/> instance that emits entity changes on the synchronization context
	/// it was created on
	/// </summary>
    public EyeShotModeler() {
        // The document is set up in inches with default layers and line types before any entity or
        // block is added.
        _designDocument.Units = linearUnitsType.Inches;
        _designDocument.Layers.CreateDefaultLayers();
        _designDocument.LineTypes.CreateDefaultLineTypes();
    }
    #endregion Constructors
    #region Properties

	/// <summary>
	/// Tracks if the <see cref="EyeShotModeler"/> has any queued, unsynquonized blocks to be updated.
	/// A publically consumable signal to call, <see cref="FlushUnsynchronizedUpdates"/> so outside consumers can make
	/// modules listening for changes is a very specialized ask. Typical use is periodically checking this property
	/// in a closet timer with the MainThread as a method whose job is to determine if blocks are unrefreshed, and
	/// call <see cref="FlushUnsynchronizedUpdates"/> for updates to observers.
	/// </summary>
    public bool HasUnsynchronizedBlocks => !_unRefreshedBlockNames.IsEmpty;

    /// <summary>
    /// Tracks if the <see cref="EyeShotModeler"/> has any queued, unsynquonized entities to be updated.
    /// A publically consumable signal to call, <see cref="FlushUnsynchronizedUpdates"/> so outside consumers can make
    /// modules listening for changes is a very specialized ask. Typical use is periodically checking this property
    /// in a closet timer with the MainThread as a method whose job is to determine if entities are unrefreshed, and
    /// call <see cref="FlushUnsynchronizedUpdates"/> for updates to observers.
    /// </summary>
    public bool HasUnsynchronizedEntities => !_unRefreshedEntityNames.IsEmpty;


	/// <summary>
	/// Remove is treated apart from Add and Update at flush time. Add and Update are both resolved
	/// from the current document and published as changed.
	/// </summary>
	private enum CrudActionType {
        Add,
        Update,
        Remove
    }

    /// <summary>
    /// Internal, but KVP record for keeping track of entity names and updates as they come in out
    /// of order
    /// </summary>
    /// <param name="Name">Entity unique name</param>
    /// <param name="Action">Serves as a template for what the insertion should do either update or remove</param>
    private record EntityKey(string Name, CrudActionType Action);


    #endregion
    #region Class-Specific Domain Entity Manipulation

	/// <summary>
	/// Regenerates the internal entities of a block reference, if a block reference with its id is in the model
	/// </summary>
	/// <param name="blockReference"></param>
	public void RegenBlockReference(BlockReference blockReference) {
        lock (_lock) {
            // Only a BlockReference already in the model with this id is regenerated; the argument
            // itself is regenerated, not the stored instance.
            var design = ModelEntities.ById(blockReference.Id());
            if (design is BlockReference) blockReference.Regen(new RegenParams(1, _designDocument));
        }
    }

	/// <summary>
	/// A synchronized collection of add or update actions.
	/// </summary>
	/// <param name="blocks">The keyed collection to add or update, via Name</param>
	public void AddOrUpdateBlocks(BlockKeyedCollection blocks) {
        if (blocks.Count == 0) return;

        // Iterates over a copy, so later changes to the caller's collection do not affect this
        // loop.
        var immutableBlocks = blocks.ToImmutableArray();
        lock (_lock) {
            foreach (var block in immutableBlocks) {
                // Make sure no null description properties make it into the network collection, as that breaks serialization
                block.Description ??= "";
                // TryAdd fails when a block with that name already exists; the existing entry is
                // then replaced at its index and queued as an Update.
                if (_designDocument.Blocks.TryAdd(block)) _unRefreshedBlockNames.Enqueue(new(block.Name, CrudActionType.Add));
                else {
                    var index = _designDocument.Blocks.IndexOf(_designDocument.Blocks[block.Name]);
                    _designDocument.Blocks[index] = block;
                    _unRefreshedBlockNames.Enqueue(new(block.Name, CrudActionType.Update));
                }
            }
        }
    }
    #endregion

    #region IEyeshotModel Properties

    /// <summary>
    /// A synchronized snapshot of all entities in the design document. 
    /// </summary>
    /// <remarks>
    /// This is a synchronous source of the model's entities, and will reflect
    /// all entity additions/modifications. This property resides on the domain model
    /// and serves all domain-specific consumers 
    /// as of the time it was called. This does not necessarily
    /// represent entities visible in downstream consumers, as the EyeShot updates may be delayed
    /// vs. the model representation. 
    /// </remarks>
    public IReadOnlyList<Entity> ModelEntities {
        get {
            // Returns an array copy, so callers can enumerate it without holding the lock while
            // other threads change the document.
            lock (_lock) { return _designDocument.Entities.ToArray(); }
        }
    }

    /// <summary>
    /// A snapshot of all the dictionary's Block Types that may contain block references within
    /// their composition
    /// </summary>
    /// <remarks>
    /// This is a synchronous source of the model's blocks, and will reflect
    /// all block/blockreference modifications. Much like <see cref="ModelEntities"/>, this 
    /// property serves all domain-specific consumers that desire an accurate snapshot right as of the 
    /// time it was taken. This does not necessarily represent entities visible in downstream consumers
    /// </remarks>
    public BlockKeyedCollection ModelBlocks {
        get {
            lock(_lock){
                // Copies into a new collection so changes to the result never touch the document's
                // own block collection.
                BlockKeyedCollection output = new();
			    foreach(var block in _designDocument.Blocks) output.Add(block);
				return output;
            }
        }
	}
    #endregion

    #region IEyeshotModel Methods

    /// <summary>
    /// Add or update an entire block type into eyeshot via this individual method
    /// </summary>
    /// <param name="block">The block to update/add</param>
    public void AddOrUpdateBlock(Block block) {
        var collection = new BlockKeyedCollection();
        collection.Add(block);
        AddOrUpdateBlocks(collection);
    }

    /// <summary>
    /// Remove an entire BlockType by name. <see cref="AddOrUpdateBlock(Block)"/> for more details about
    /// block syncronization. 
    /// </summary>
    /// <param name="name">The Name of the block to remove</param>
    public bool RemoveBlock(string name) => RemoveBlocks([name]) > 0;

    /// <summary>
    /// This method is a practical DRY overload for <see cref="RemoveBlocks(List{string})"/> where the argument for removal
    /// is a predicate. This method will safely obtain a list of eligible block names, then pass them
    /// to the <see cref="RemoveBlocks(List{string})"/> method for safe removal.
    /// </summary>
    /// <param name="match">Predicate used to select names of Block Types to eventually remove</param>
    /// <returns>Returns the count of removed items from <see cref="Document.Blocks"/> lineage</returns>
    public int RemoveBlocks(Func<Block, bool> match) {
        lock (_lock) {
            // Names are gathered while the lock is held, and RemoveBlocks(List) takes the same
            // lock again on this thread. This works because lock is re-entrant, and it keeps the
            // match and the removal from interleaving with other writers.
            List<string> names = _designDocument.Blocks.Where(match).Select(x => x.Name).ToList();
            return RemoveBlocks(names);
        }
    }

    /// <summary>
    /// A syncronized removal of Block Types by name. The removed names are queued so their removal
    /// is published on the next <see cref="FlushUnsynchronizedUpdates"/>.
    /// </summary>
    /// <param name="names">Names of the Block Types to remove</param>
    /// <returns>Returns the count of removed items from <see cref="Document.Blocks"/> lineage</returns>
    public int RemoveBlocks(List<string> names) {
        int result = 0;
        // An unusable list returns 0 and queues nothing.
        if (!names.IsUsable()) return result;
        lock (_lock) {
            // The count covers only blocks that actually existed.
            result = _designDocument.Blocks.Reduce(x => names.Contains(x.Name));
        }
        // Queuing happens outside the lock, and every requested name is queued even if no block
        // with that name was removed.
        PushToUnSynchronziedBlockNames(names, CrudActionType.Remove);
        return result;
    }

	/// <summary>
	/// Add or Update a single <see cref="Entity"/> subtype to eyeshot via its overload
	/// </summary>
	/// <param name="entity">The entity to update or add</param>
    public void AddOrUpdateEntity(Entity entity) {
        AddOrUpdateEntities([entity]);
    }

	/// <summary>
	/// A synronized add-or-update action for <see cref="Entity"/> subtype collections. 
	/// </summary>
	/// <remarks>
	/// This new values of the enumberable will replace existing entities with an Id match in the collection
	/// This method operates on a list to expose the <see cref="ImmutableList{T}.FindIndex(Predicate{T})"/> feature that will, in tight loops
	/// allows the <see cref="EyeShotModeler"/> class to efficiently check against a larger and larger collection (entities stacking up in the lineage)
	/// </remarks>
	/// <param name="entities">Collection of entities to add or update</param>
    public void AddOrUpdateEntities(List<Entity> entities) {
        lock (_lock) {

            // Ids are read once before the loop. Replacing in place keeps every index, and new
            // entities are appended at the end, so the positions found here still point at the
            // same entities.
            var designEntityIds = _designDocument.Entities.Ids().ToImmutableList();
            foreach (var entity in entities) {

                // Matching is by Id(). A match replaces the stored entity at its position;
                // otherwise the entity is appended and queued as an Add.
                var position = designEntityIds.FindIndex(x => x.Equals(entity.Id()));
                if (position > -1) {
                    _designDocument.Entities[position] = entity;
                    // The queue key holds the entity's Id(), which is what the flush uses to look
                    // it up in the snapshot.
                    _unRefreshedEntityNames.Enqueue(new(entity.Id(), CrudActionType.Update));
                }
                else {
                    _designDocument.Entities.Add(entity);
                    _unRefreshedEntityNames.Enqueue(new(entity.Id(), CrudActionType.Add));
                }
            }
        }
    }

	/// <summary>
	/// This method is an overload for <see cref="RemoveEntities(IList{string})"/>
	/// It will safely remove entities in the <see cref="ModelEntities"/> collection by 
	/// a predefined name. Internally, it will create the enumberables and invoke <see cref="RemoveEntities(IList{string})"/>.
	/// </summary>
	/// <param name="name"></param>
	/// <returns></returns>
    public int RemoveEntity(string name) => RemoveEntities([name]);

	/// <summary>
	/// A practical overload for <see cref="RemoveEntity(string)"/> and <see cref="RemoveEntities(IList{string})"/> that remove entities
	/// by a predicate formatted removal. This method will safely obtain a named list for eligile entities, and then
	/// invoke the <see cref="RemoveEntities(IList{string})"/> method
	/// </summary>
	/// <param name="match">A predicate to find entities to remove</param>
	/// <returns>Numeric count of removed items from the <see cref="ModelEntities"/> collection</returns>
    public int RemoveEntities(Func<Entity, bool> match) {
        lock (_lock) {
            // Uses the same re-entrant lock as the list overload, so selection and removal form
            // one critical section.
            var entityNames = _designDocument.Entities.Where(match).Select(x => x.Id()).ToList();
            return RemoveEntities(entityNames);
        }
    }

	/// <summary>
	/// A syncronized removal method that will remove elements from the <see cref="ModelEntities"/> collection
	/// via a string collection. 
	/// </summary>
	/// <param name="entityNames">A collection of names for entities to be removed.</param>
	/// <returns>Numeric count of removed items from the <see cref="ModelEntities"/> collection</returns>
    public int RemoveEntities(IList<string> entityNames) {
        var count = 0;
        lock (_lock) {
            // RemoveAll may remove several entities per name, so the count can exceed the number
            // of names.
            foreach (var name in entityNames) { count += _designDocument.Entities.RemoveAll(x => x.Id() == name); }
            // Every requested name is queued as removed, whether or not anything matched it.
            PushToUnsynchronizedEntityNames(entityNames, CrudActionType.Remove);
        }
        return count;

    }
    #endregion

    #region Entity/Description Synchronization

    #region Delagate Event Syncronzation

    /// <summary>
    /// This will flush all un-refreshed blocks and/or entity names, publishing their values
	/// to observers on the Main Thread via events that are specific to their addition, updating, and removal
    /// </summary>
    public void FlushUnsynchronizedUpdates() {
        // Blocks are flushed before entities. Subscribers therefore receive block definitions
        // before the entity changes of the same flush.
        FlushUnsynchronizedBlocks();
        FlushUnsynchronizedEntities();
    }
    /// <summary>
    /// This is an EventHander that will syncronize entities on the MainThread and emit them to 
	/// downstream Subscribers.
	/// 
	/// It does this by draining <see cref="EyeShotModeler._unRefreshedEntityNames"/>, whose names could potentially 
	/// be horribly out of date by the time they're used. Then, it creates a <see cref="FrozenDictionary{TKey, TValue}"/> of
	/// all entities <see cref="DesignDocument"/>. By checking key existance in this dictionary, we can both 
	/// garuntee that the entity exists (and safely obtain it), and also emit removed events. 
    /// </summary>
    private void FlushUnsynchronizedEntities() {
        FrozenDictionary<string, Entity> databaseEntities;
        lock (_lock) {
            // The snapshot is taken under the lock. The rest of the flush then works without
            // holding it, so adds and removes on other threads are not blocked while events are
            // raised.
            databaseEntities = _designDocument.Entities.ToFrozenDictionary(b => b.Id(), b => b);
        }
        var capturedEntities = new Dictionary<string, Entity>();
        var removedEntityNames = new HashSet<string>();
        // Drains the queue in arrival order, so repeated keys for one name merge into one outgoing
        // item. Example: Add, Update, Update for "A" gives a single entry for "A" in the changed
        // event.
        while (_unRefreshedEntityNames.TryDequeue(out var key)) {
            if (key.Action == CrudActionType.Remove) removedEntityNames.Add(key.Name);
            else {
                // Adds and updates are resolved against the snapshot taken above, not against the
                // queued object. If the entity was removed before this flush, its name is not in
                // the snapshot and nothing is emitted for it as changed.
                if (databaseEntities.TryGetValue(key.Name, out var entity)) {
                    // Indexing rather than Add keeps one entry per name when the same name was
                    // queued several times.
                    capturedEntities[key.Name] = entity;
                }
            }
        }
        // Removals are raised before changes. A name removed and then added again within one batch
        // therefore reaches subscribers first as removed and then as changed, and ends up present.
        RaiseEntitiesRemovedEvent(removedEntityNames.ToList());
        RaiseEntitiesChanged(capturedEntities.Values.ToArray());
    }
    /// <summary>
    /// This is an EvenHanlder that will syncronize Blocks on the MainThread and emit them to 
    /// downstream subscribers
	/// 
	/// It does this by draining <see cref="EyeShotModeler._unRefreshedBlockNames"/>, whose names could potentially 
	/// be horribly out of date by the time they're used. Then, it creates a <see cref="FrozenDictionary{TKey, TValue}"/> of
	/// all blocks <see cref="DesignDocument"/>. By checking key existance in this dictionary, we can both 
	/// garuntee that the block exists (and safely obtain it), and also emit removed events. 
	/// 
	/// This reconciliation is required so that an add -> update -> remove event pattern where for a series of queue-events
	/// each block for an eyeshot path is only updated once; as this keeps overall time small (i.e if someone adds/removes many
	/// properties on a block without saving, or the user is playing with enum attributes) excess updates are unnecesary, and cause
	/// unnecesary refresh durations of expensive client methods. 
    /// </summary>
    private void FlushUnsynchronizedBlocks() {

        // Returns early when there is nothing to publish, which avoids building a dictionary of
        // every block. The entity flush has no such check; its raise methods skip empty lists
        // instead.
        if (_unRefreshedBlockNames.IsEmpty) return;

        FrozenDictionary<string, Block> databaseBlocks;
        lock (_lock) {
            databaseBlocks = _designDocument.Blocks.ToFrozenDictionary(b => b.Name, b => b);
        }
        var capturedBlocks = new Dictionary<string, Block>();
        var removedBlockNames = new HashSet<string>();

        while (_unRefreshedBlockNames.TryDequeue(out var key)) {

            // Removal names are collected even if the block never existed, because every name
            // passed to RemoveBlocks is queued whether or not it matched.
            if (key.Action == CrudActionType.Remove) removedBlockNames.Add(key.Name);
            else {
                if (databaseBlocks.TryGetValue(key.Name, out var entity)) {
                    capturedBlocks[key.Name] = entity;
                }
            }

        }

        // As with entities, removals go out first, so a block removed and re-added in the same
        // batch ends as updated.
        RaiseBlocksRemoved(removedBlockNames.ToList());
        RaiseBlocksUpdatedEvent(capturedBlocks.Values);


    }

	/// <summary>
	/// Raises <see cref="EntitiesChanged"/> on the captured synchronization context when there are updated entities
	/// </summary>
	/// <param name="updatedEntities"></param>
	private void RaiseEntitiesChanged(IReadOnlyList<Entity> updatedEntities) {
        if (updatedEntities.Count == 0) return;
        // Send is synchronous: this call returns only after every handler has run on the captured
        // context. _syncRoot is captured when the instance is constructed, so it must be created
        // on a thread that has a synchronization context, such as the WPF thread.
        _syncRoot!.Send(TriggerEventHandlerInvocationOnSyncRoot, updatedEntities);
        return;

        // The payload is passed through Send as an object and cast back, so it must be the same
        // type that was handed to Send above.
        void TriggerEventHandlerInvocationOnSyncRoot(object? entities) => EntitiesChanged?.Invoke(this, (IReadOnlyList<Entity>)entities!);
    }

    private void RaiseEntitiesRemovedEvent(List<string> removedEntityNames) {
        if (removedEntityNames.Count == 0) return;
        _syncRoot!.Send(TriggerEventHandlerInvocationOnSyncRoot, removedEntityNames);
        return;

        void TriggerEventHandlerInvocationOnSyncRoot(object? entities) => EntitiesRemoved?.Invoke(this, (List<string>)entities!);
    }

    private void RaiseBlocksRemoved(List<string> removedBlockNames) {
        if (removedBlockNames.Count == 0) return;
        _syncRoot!.Send(TriggerBlocksRemovedEventHandlerOnSyncRoot, removedBlockNames);
        return;

        void TriggerBlocksRemovedEventHandlerOnSyncRoot(object? blocks) => BlocksRemoved?.Invoke(this, (List<string>)blocks!);
    }

    private void RaiseBlocksUpdatedEvent(IEnumerable<Block> updatedBlocks) {
        if (!updatedBlocks.Any()) return;
        _syncRoot!.Send(TriggerBlocksUpdatedEventHandlerOnSyncRoot, updatedBlocks);
        return;

        // Subscribers get a new collection built from the captured values, not one of the
        // document's own collections.
        void TriggerBlocksUpdatedEventHandlerOnSyncRoot(object? blocks) => BlocksUpdated?.Invoke(this,
            new devDept.Eyeshot.BlockKeyedCollection((IEnumerable<Block>)blocks!));
    }
    #endregion

    #region Local Entity Synchronization Scheduling

    /// <summary>
    /// This will place un-syncronized entity names in queue awaiting a future update. 
    /// </summary>
    /// <param name="input">Collection of entityNames that are not yet updated</param>
    private void PushToUnsynchronizedEntityNames(IEnumerable<string> input, CrudActionType crudAction) {
        foreach (var value in input) _unRefreshedEntityNames.Enqueue(new(value, crudAction));
    }
    /// <summary>
    /// This will place un-syncronized block names in queue awaiting a future update. 
    /// </summary>
    /// <param name="input">Collection of block names that are not yet updated</param>
    private void PushToUnSynchronziedBlockNames(IEnumerable<string> input, CrudActionType crudAction) {
        foreach (var value in input) _unRefreshedBlockNames.Enqueue(new(value, crudAction));
    }
    #endregion
    #endregion
}
