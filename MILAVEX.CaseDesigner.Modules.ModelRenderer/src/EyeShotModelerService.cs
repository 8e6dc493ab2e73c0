/*
 * Builds block-reference entities for case components and keeps them current in an Eyeshot model
 * through the injected modeler. AddEntityAsync resolves a component, picks its view, applies size
 * and tag data and assigns a fastener. It then fetches a block, transforms and adds the reference,
 * and finally adds extrusion fasteners and propagates the view. A per-component cache of block
 * collections lets ResizeEntity and RestoreEntitySize rebuild trimmed geometry. The cache is
 * cleared when the default fastener changes and is pruned per component when a component is
 * updated or ClearBlockCacheEntry is called. UpdateComponentBlocksAsync removes every entity of
 * one component and re-adds it through AddEntityAsync.
 */
using System.Collections.Concurrent;
using System.Threading;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using Prism.Logging;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using AsyncAwaitBestPractices;
using EntityList = devDept.Eyeshot.EntityList;
using Point3D = devDept.Geometry.Point3D;
using Transformation = devDept.Geometry.Transformation;
using Vector3D = devDept.Geometry.Vector3D;
using Devdept = devDept;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public partial class EyeShotModelerService : IEyeShotModelerService
{
    private const double MaxFloatDifferenceValue = 1E-05;

    private readonly ICaseComponentService _caseComponentService;
    private readonly IComponentDataService _componentDataService;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly ILogger _logger;
    private readonly IEyeShotModeler _eyeShotModeler;
    private readonly IEyeShotRendererInfoService _rendererInfoService;
    private readonly ExtrusionRivetSettings _extrusionRivetSettings;
    private readonly ConstructionSettings _constructionSettings;
    
    /// <summary>
    /// Fastener used for components that carry none of their own. It stays null until a usable
    /// rivet code is configured and successfully fetched.
    /// </summary>
    private CaseComponent? _defaultFastener = null;

    /// <summary>
    /// Keyed by component id. ResizeEntity and RestoreEntitySize silently do nothing when a
    /// component has no entry here.
    /// </summary>
    private readonly ConcurrentDictionary<string, Devdept.Eyeshot.BlockKeyedCollection> _blockCache = new();
    private bool _enableBlockCache = true;

    private readonly SemaphoreSlim _mySemaphoreSlim = new SemaphoreSlim(1);

    public EyeShotModelerService(IEyeShotModeler eyeShotModeler, IComponentDataService componentDataService,
        ICaseComponentService caseComponentService, IEyeShotRendererInfoService rendererInfoService,
        IDocumentManagerService documentManagerService, List<ISettings> settings, ILogger logger)
    {
        _eyeShotModeler = eyeShotModeler;
        _componentDataService = componentDataService;
        _caseComponentService = caseComponentService;
        _rendererInfoService = rendererInfoService;
        _documentManagerService = documentManagerService;
        _logger = logger;
        _extrusionRivetSettings = settings.GetByTypeOrDefault<ExtrusionRivetSettings>();
        _constructionSettings = settings.GetByTypeOrDefault<ConstructionSettings>();

        // The fetch blocks the constructor until the lookup finishes. With no usable code, the
        // field stays null until UpdateDefaultFastener loads it.
        if (_constructionSettings.DefaultRivetCode.IsUsable()) _defaultFastener = _caseComponentService.GetAsync(_constructionSettings.DefaultRivetCode).Result;
    }

    /// <summary>
    /// Returns true only when it reloads, which happens when nothing is loaded or the configured
    /// code differs from the loaded one. Clearing the whole cache stops cached blocks from being
    /// reused with the old fastener. If the lookup returns null, the next call reloads again.
    /// </summary>
    public async Task<bool> UpdateDefaultFastener()
    {
        if (_defaultFastener is null || _defaultFastener.Code != _constructionSettings.DefaultRivetCode)
        {
            _defaultFastener = await _caseComponentService.GetAsync(_constructionSettings.DefaultRivetCode);
            _blockCache.Clear();
            return true;
        }

        return false;
    }

    public IReadOnlyList<Entity> ModelerEntities => _eyeShotModeler.ModelEntities;

    /// <summary>
    /// Returns how many entities were re-added, or 0 when the component is unknown or no model
    /// entity uses it.
    /// </summary>
    public async Task<int> UpdateComponentBlocksAsync(string componentId)
    {
        CaseComponent existingComponent = await _caseComponentService.GetAsync(componentId);
        if (existingComponent is null) return 0;

        //check to see if there are any existing entities that use this component - no reason to update it
        List<Entity> entities = ModelerEntities.Where(x => x.ComponentId() is not null && x.ComponentId().Equals(componentId)).ToList();
        if (entities.Count == 0) return 0;

        List<AddEntityArgs> blockInfoToUpdate = new List<AddEntityArgs>();
        // Every matching entity is cast to BlockReference, so another entity type with this
        // component id throws here.
        foreach (BlockReference entity in entities.Cast<BlockReference>())
        {
            // View, a cloned transformation and parent reference are captured now because the
            // original entities are removed before re-adding.
            blockInfoToUpdate.Add(new AddEntityArgs()
            {
                CaseComponent = existingComponent.CloneWithReference(entity.Id()),
                ViewOrientation = entity.ViewOrientation(),
                Transformation = (Transformation)entity.Transformation.Clone(),
                ParentReference = entity.ParentReference(),
            });
        }

        //remove them
        Dictionary<string, Block> blocks = _eyeShotModeler.ModelBlocks.ToDictionary(p => p.Name);
        HashSet<string> referencedBlocks = Utility.GetReferencedBlocksNames(entities, blocks);
        List<string> blockNamesToRemove = new List<string>(referencedBlocks.Count);
        blockNamesToRemove.AddRange(referencedBlocks);
        // DEFAULT_DRILLING is always kept. The default rivet's root block is kept unless the rivet
        // code contains this component id, so other entities sharing that fastener keep their
        // block.
        blockNamesToRemove.Remove("DEFAULT_DRILLING");
        if (_constructionSettings.DefaultRivetCode.DoesNotContain(componentId)) blockNamesToRemove.Remove(_constructionSettings.DefaultRivetCode + "_ROOTBLOCK");
        
        //remove entities that reference these blocks
        _eyeShotModeler.RemoveBlocks(blockNamesToRemove);

        //remove from cache
        _blockCache.TryRemove(componentId, out _);

        //recreate entities in the order they were initially added, so that the build order is preserved
        int newAddedEntities = 0;
        // Entities are re-added one at a time in capture order. A null result from a failed add
        // simply isn't counted.
        foreach (AddEntityArgs newEntity in blockInfoToUpdate)
        {
            Entity createEntity = await AddEntityAsync(newEntity);
            newAddedEntities += createEntity is null ? 0 : 1;
        }

        return newAddedEntities;
    }

    public void ClearBlockCacheEntry(string componentId)
    {
        _blockCache.TryRemove(componentId, out _);
    }

    public void RefreshRenderer()
    {
        _eyeShotModeler.FlushUnsynchronizedUpdates();
    }

    public void RegenBlockReference(BlockReference blockReference)
    {
        // The modeler regen is requested only when the bounding box is missing, so already
        // computed references are left alone.
        if (blockReference.BoxMin is null || blockReference.BoxMax is null) _eyeShotModeler.RegenBlockReference(blockReference);
    }

    public async Task<Entity> AddEntityAsync(AddEntityArgs args)
    {
        try
        {
            //check to see if the parent reference is an entity, if so - use its view, otherwise - use the default view
            Entity? parent = ModelerEntities.ById(args.ParentReference);
            // A parent entity's view wins. Without a parent, a non-None view from args is used,
            // otherwise the renderer's current view. For example, no parent, args None and a Front
            // renderer view give Front.
            CaseView viewOrientation = parent is null ? args.ViewOrientation != CaseView.None ? args.ViewOrientation : _rendererInfoService.CurrentViewOrientation : parent.ViewOrientation();

            //this probably should never happen . . .
            if (viewOrientation == CaseView.None)
            {
                return null;
            }

            //first get the entity to add 
            CaseComponent? add = args.CaseComponent is null
                ? await _caseComponentService.GetAsync(args.ComponentId)
                : new CaseComponent(args.CaseComponent);

            // Components whose id is "-" are never placed.
            if (add is null || add.ComponentId == "-") return null;

            // Id precedence is args.Id, then the passed component's reference, then the reference
            // already on the fetched component.
            add.UniqueReference = args.Id ?? args.CaseComponent?.UniqueReference ?? add.UniqueReference;
            add.ParentReference = args.ParentReference;

            //set the attributes
            add.DisplayGroup ??= parent?.DisplayGroup();

            // A zero axis in the custom size keeps the component's own value. For example, a
            // 500×40×40 component with args size (800,0,0) becomes 800×40×40.
            if (args.Size.HasValue)
            {
                Size customSize = args.Size.Value;
                double x = customSize.X == 0 ? add.Size.X : customSize.X;
                double y = customSize.Y == 0 ? add.Size.Y : customSize.Y;
                double z = customSize.Z == 0 ? add.Size.Z : customSize.Z;
                add.Size = new Size(x, y, z);
            }

            //set the endcap drillings     
            add.CaseView = viewOrientation;
            add.Tag = args.Tag;

            // Extrusions and inserts get cutting info carrying the X length rounded to one decimal
            // with banker's rounding, so 812.25 becomes 812.2.
            if (add.SubCategoryType == ComponentSubCategory.Extrusion || add.SubCategoryType == ComponentSubCategory.Insert) add.Tag = add.Tag = ExtrusionCuttingInfo.Create(add.Tag).WithLength(add.Size.X.Round(1, MidpointRounding.ToEven));
            add.DefaultParentFace = args.ParentFace ?? add.DefaultParentFace;
            add.Anchors = args.Anchors;
            add.Position = new Position(args.InsertionPointOnParent.X, args.InsertionPointOnParent.Y, args.InsertionPointOnParent.Z);

            if (add.SubCategoryType == ComponentSubCategory.Corner) add.AutoSizeAndPosition = true;

            // Runs before the block lookup and AddExtrusionFasteners, so both see the resolved
            // fastener.
            SetCaseComponentFastener(add);

            Block block = null;
            // Up to ten attempts are made and their exceptions are swallowed. If all fail, block
            // stays null, reading block.Name throws, and the outer catch logs it and returns null.
            for (int maxTry = 10, i = 0; i < maxTry; i++)
            {
                try
                {
                    block = await GetBlockForCaseComponent(add);
                    break;
                }
                catch (Exception)
                {
                }
            }

            BlockReference newBlockReference = new BlockReference(block.Name)
            {
                EntityData = add,
                Selectable = args.Selectable ?? false
            };
            
            // Transformations must be applied first because AlignFastenersOnParent reads the
            // reference's transformation before the entity is added.
            ApplyEntityTransformations(ref newBlockReference, args);
            AlignFastenersOnParent(newBlockReference);

            _eyeShotModeler.AddOrUpdateEntity(newBlockReference);

            //add the fasteners if applicable
            if (add.CategoryType == ComponentCategory.Extrusion) await AddExtrusionFasteners(newBlockReference);
            
            //update the related entities with the entity's view
            SetRelatedViewOrientations(newBlockReference);
            
            return newBlockReference;
        }
        catch (Exception ex)
        {
            _logger.Log(ex);
            return null;
        }

    }

    /// <summary>
    /// Returns an empty list when the component has a 3D operation, has no usable drillings, or no
    /// fastener block name can be ensured. Custom drillings replace the standard ones when usable.
    /// Each drilling becomes a non-selectable reference on the FASTENER layer placed at the
    /// drilling point.
    /// </summary>
    private async Task<List<BlockReference>> GetFastenersForEntity(CaseComponent caseComponent)
    {
        if (caseComponent.Operation3D != Operation3D.None) return new List<BlockReference>();

        List<Drilling> drillings = caseComponent.CustomDrillings.IsUsable() ? caseComponent.CustomDrillings : caseComponent.Drillings;
        if (drillings.IsNotUsable()) return new List<BlockReference>();
        
        string? fastenerName = await EnsureFastenerBlocksExists(caseComponent.FastenerComponent?.Code);
        if (fastenerName is null) return new List<BlockReference>();
        
        List<BlockReference> fasteners = new List<BlockReference>();
        foreach (Drilling d in drillings)
        {
            BlockReference br = new BlockReference(new Point3D(d.X, d.Y, d.Z), fastenerName, 0)
            {
                Selectable = false,
                LayerName = "FASTENER"
            };

            //z- fasteners keep their orientation, all others are rotated onto their drilling axis
            if (d.DirectionalAxis.ToString() != "Z-")
            {
                Vector3D rotationAxis = new Vector3D();
                int angle = 90;
    
                // Rotations are about the insertion point. X+ turns 90° about −Y, X− about +Y, Y+
                // about +X and Y− about −X, while Z+ flips 180° about +X.
                switch (d.DirectionalAxis.ToString())
                {
                    case "X+":
                        rotationAxis = Vector3D.AxisMinusY;
                        break;
                    case "X-":
                        rotationAxis = Vector3D.AxisY;
                        break;
                    case "Y+":
                        rotationAxis = Vector3D.AxisX;
                        break;
                    case "Y-":
                        rotationAxis = Vector3D.AxisMinusX;
                        break;
                    case "Z+":
                        rotationAxis = Vector3D.AxisX;
                        angle = 180;
                        break;
                }

                br.Rotate(Utility.DegToRad(angle), rotationAxis, br.InsertionPoint);
            }
            
            fasteners.Add(br);
        }
        return fasteners;
    }

    /// <summary>
    /// Only runs for components flagged as mounted on their parent and whose parent is a block
    /// reference in the model.
    /// </summary>
    private void AlignFastenersOnParent(BlockReference entity)
    {
        CaseComponent cp = entity.CaseComponent();
        if (cp.AreFastenersMountedOnParent is false) return;
        
        
        BlockReference? parent = ModelerEntities.ById(cp.ParentReference) as BlockReference;
        if (parent is null) return;
        
        //get referenced entity
        List<BlockReference> fasteners = new();
        fasteners.AddRange(entity.GetEntities(_eyeShotModeler.ModelBlocks).ByLayerName("FASTENER").Cast<BlockReference>());
        
        
        //equality works best as a vector . . .
        Vector3D directionOfAxis = parent.Direction(Vector3D.AxisZ);

        // For each coordinate, the parent box's max is chosen when the parent's Z direction is
        // positive on that axis and the min otherwise. This selects the box face the direction
        // points toward.
        double xAxisResolvedPoint = (directionOfAxis.X > 0 ? parent.BoxMax.X : parent.BoxMin.X);
        double yAxisResolvedPoint = (directionOfAxis.Y > 0 ? parent.BoxMax.Y : parent.BoxMin.Y);
        double zAxisResolvedPoint = (directionOfAxis.Z > 0 ? parent.BoxMax.Z : parent.BoxMin.Z);
    

        // The dot product with the direction gives the face's distance along that axis. For
        // example, direction (0,0,1) and BoxMax.Z 120 give 120.
        double maxDistancePossible = (new Vector3D(xAxisResolvedPoint, yAxisResolvedPoint, zAxisResolvedPoint) * directionOfAxis).Round(2, MidpointRounding.ToEven);
            
        foreach (BlockReference fastener in fasteners)
        {
            // The fastener point is moved into model space, then its coordinate along the axis is
            // set to the face distance. The offset's length is used as a local +Z shift, so only
            // its magnitude is kept, not its sign.
            Point3D fastenerInsertionPointNotTrasformed = fastener.InsertionPoint().Clone() as Point3D;
            fastenerInsertionPointNotTrasformed.TransformBy(entity.Transformation);
            
            Point3D fastenerAlignmentPoint = fastenerInsertionPointNotTrasformed.Clone() as Point3D;
            fastenerAlignmentPoint = fastenerAlignmentPoint.SetPoint3DComponentValue(directionOfAxis, maxDistancePossible);

            Vector3D moveDistance = new Vector3D(fastenerInsertionPointNotTrasformed, fastenerAlignmentPoint);
            moveDistance.TransformBy(entity.Transformation);
            fastener.Translate(new Vector3D(0, 0, moveDistance.Length));
        }
    }

    /// <summary>
    /// Only acts on Trim_X components with a cache entry. It replaces the solid and fastener
    /// entities of the model block, which is shared by name, so every reference to that block
    /// changes. It then sets the X size to newLength while keeping Y and Z.
    /// </summary>
    public void ResizeEntity(string entityId, double newLength, double shiftOffset = 0)
    {
        BlockReference? blockReference = ModelerEntities.ById(entityId) as BlockReference;
        if (blockReference is null) return;

        if (blockReference.CaseComponent().Operation3D != Operation3D.Trim_X) return;

        if (_blockCache.TryGetValue(blockReference.ComponentId(), out Devdept.Eyeshot.BlockKeyedCollection blocks) is false) return;
        
        
        //get the new entities
        EntityList newEntities = ApplyTrimmXOperation(blocks, newLength, shiftOffset).ToEntityList();

        Block block = _eyeShotModeler.ModelBlocks[blockReference.BlockName];

        //remove the current entities and add the new ones
        block.Entities.RemoveAll(x => new List<string>()
        {
            "GEOMETRY_SOLID", "FASTENER"
        }.Contains(x.LayerName));
        block.Entities.AddRange(newEntities);
        //regenerate the block
        UpdateBlock(block);
        //update the entity
        blockReference.CaseComponent().Size = new Size(newLength, blockReference.CaseComponent().Size.Y, blockReference.CaseComponent().Size.Z);

        _eyeShotModeler.AddOrUpdateEntity(blockReference);
    }

    public void RestoreEntitySize(string entityId)
    {
        BlockReference? blockReference = ModelerEntities.ById(entityId) as BlockReference;
        if (blockReference is null) return;
        
        if (_blockCache.TryGetValue(blockReference.ComponentId(), out Devdept.Eyeshot.BlockKeyedCollection blocks) is false) return;

        //take the fasteners as they are and clone the geometry of the cached source block
        EntityList entityList = new EntityList();
        // The first cached block is taken as the source component block. Only block references
        // inside it are visited, so other entity types there are not restored.
        Block sourceComponentBlock = blocks[0];
        foreach (BlockReference br in sourceComponentBlock.Entities.OfType<BlockReference>())
        {
            if (br.LayerName == "FASTENER")
            {
                // Fastener references are reused as they are, while solids are cloned so that the
                // model block and the cache do not share geometry.
                entityList.Add(br);
                continue;
            }

            List<Solid> cloned = new();
            cloned.AddRange(br.GetEntities(blocks).ByLayerName("GEOMETRY_SOLID").Select(x => x.Clone() as Solid));
            IEnumerable<Solid> entities = cloned.AsReadOnly();

            entityList.AddRange(entities);
        }
        
        Block block = _eyeShotModeler.ModelBlocks[blockReference.BlockName];

        //remove the current entities and add the new ones
        block.Entities.RemoveAll(x => new List<string>()
        {
            "GEOMETRY_SOLID", "FASTENER"
        }.Contains(x.LayerName));
        // The size on the case component is not reset here. The block is rebuilt and the entity
        // refreshed through UpdateEntity.
        block.Entities.AddRange(entityList);
        //regenerate the block
        UpdateBlock(block);
        //update the entity
        UpdateEntity(blockReference);
    }

    
    /// <summary>
    /// Precedence is custom fastener, then an existing fastener, then the default, which is marked
    /// as coming from settings.
    /// </summary>
    private void SetCaseComponentFastener(CaseComponent caseComponent)
    {
        //a custom fastener wins, otherwise fall back to the default fastener
        if (caseComponent.CustomFastenerComponent is not null)
        {
            caseComponent.FastenerComponent = (Component)caseComponent.CustomFastenerComponent;
            return;
        }

        if (caseComponent.FastenerComponent is null)
        {
            caseComponent.FastenerComponent = _defaultFastener;
            caseComponent.FastenerFromSettings = true;
        }

        // Fasteners taken from settings follow default changes. For example, a component flagged
        // with rivet R1 switches to R2 once R2 is the default, and keeps R1 if the default is
        // null.
        if (caseComponent.FastenerFromSettings && _defaultFastener is not null && caseComponent.FastenerComponent?.Code != _defaultFastener.Code) caseComponent.FastenerComponent = (Component)_defaultFastener;
    }
}
