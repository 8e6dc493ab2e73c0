/*
 * Places, exchanges, rotates, mirrors and removes castors on a case model and keeps the panels and
 * extrusions around them cut to fit. Surface castors replace placeholder entities on castor boards
 * at the same position, rotation and tag. Corner castors replace a corner entity in place, keeping
 * its id and transformation. Edge castors are added along an extrusion, can be spaced
 * automatically, and make the extrusion unselectable once three sit on it. In 2D screen mode,
 * castors of the edit view chosen by ApplyCastorDepthOffsets are moved out by their depth and
 * tracked in a shared set. AlignRaisedEntitiesOnClosestParent later puts them back and runs the
 * panel booleans and extrusion cuts that adding edge castors and mirroring skip in 2D.
 */
using AsyncAwaitBestPractices;
using devDept.Geometry;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Castor handling on top of the base interaction class, which calls the Internal overrides below;
/// every public operation reads and changes entities through ModelerEntities and the modeler
/// service.
/// </summary>
public class CastorService : EntityInteractableBase, ICastorService
{
    private readonly IEyeShotModelerService _eyeshotModelerService;
    private readonly EyeShotRendererService _eyeShotRendererService;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly IPanelService _panelService;
    private readonly IExtrusionService _extrusionService;
    private readonly IPaddingService _paddingService;
    private readonly IMirrorService _mirrorService;
    private readonly CastorSettings _castorSettings;
    private readonly GeneralSettings _generalSettings;
    
    /// <summary>
    /// Component id used for placeholder entities; surface castors are matched against it, and
    /// removing a surface castor puts an entity with this id back in its place.
    /// </summary>
    public string CastorPlaceHolderComponentId { get; } =
        "WPH2_6C6D925D35654BAFA098D23FDB7EC687";
    
    /// <summary>
    /// View whose direction RaiseEntityFor2D moves entities along; it is set by
    /// ApplyCastorDepthOffsets and reset to Front after alignment.
    /// </summary>
    private CaseView _editView;
    /// <summary>
    /// Ids of entities that RaiseEntityFor2D has moved out of their parent's plane; an id is added
    /// at most once, so an entity is never raised twice.
    /// </summary>
    private readonly HashSet<string> _raisedEntitiesFor2D = [];
    private bool _executeMirrorViewBooleanOperation = false;

    public CastorService(
        IEyeShotModelerService entityInteractionService,
        EyeShotRendererService eyeShotRendererService,
        ICaseComponentService caseComponentService,
        IDocumentManagerService documentManagerService,
        IPanelService panelService,
        IExtrusionService extrusionService,
        IPaddingService paddingService,
        IEnumerable<ISettings> settings,
        IMirrorService mirrorService)
        : base(caseComponentService)
    {
        _eyeshotModelerService = entityInteractionService;
        _eyeShotRendererService = eyeShotRendererService;
        _documentManagerService = documentManagerService;
        _panelService = panelService;
        _extrusionService = extrusionService;
        _paddingService = paddingService;
        _mirrorService = mirrorService;
        // Both settings objects are resolved from the injected collection by type, with a default
        // when no instance of that type is present.
        _castorSettings = SettingsSetup.GetByTypeOrDefault<CastorSettings>(settings);
        _generalSettings = SettingsSetup.GetByTypeOrDefault<GeneralSettings>(settings);
    }

    
    /// <summary>
    /// Marks Wheels and CastorBoards as the categories that castor operations affect.
    /// </summary>
    protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
    {
        affectedCategories.Add(ComponentCategory.Wheels);
        affectedCategories.Add(ComponentCategory.CastorBoards);
    }
    
    /// <summary>
    /// Picks the add path by subcategory: a corner castor replaces its parent in place, an edge
    /// castor is added onto the parent extrusion, and any other castor is placed only when the
    /// parent is a castor placeholder. It returns null if the parent is not a BlockReference or
    /// none of these cases applies.
    /// </summary>
    protected override async Task<Entity> AddInternalAsync(CaseComponent caseComponent, string parentId,
        Point2D insertionPointOnParent)
    {
        if (ModelerEntities.ById(parentId) is not BlockReference parent)
        {
            return null;
        }

        if (caseComponent.SubCategoryType == ComponentSubCategory.CornerCastor)
        {
            return await ExchangeCornerCastor(parent, caseComponent.ComponentId);
        }

        if (caseComponent.SubCategoryType == ComponentSubCategory.EdgeCastor)
        {
            return await AddEdgeCastor(caseComponent, parentId, insertionPointOnParent) ?? null;
        }

        return parent.SubCategory().Equals(ComponentSubCategory.CastorPlaceHolder) ?
            await ExchangeInternalAsync(parent, caseComponent.ComponentId) :
            null;
    }
    
    /// <summary>
    /// Only corner and edge castors are actually rotated; any other BlockReference still ends with
    /// true and a renderer refresh. Panels and extrusions are cut again only when the castor has a
    /// tool shape.
    /// </summary>
    protected override Task<bool> RotateInternalAsync(Entity entity, double angle)
    {
        if (entity is not BlockReference blockReference)
        {
            return Task.FromResult(false);
        }

        if (blockReference.SubCategory() == ComponentSubCategory.CornerCastor ||
            blockReference.SubCategory() == ComponentSubCategory.EdgeCastor)
        {
            RotateCornerOrEdgeCastor(blockReference);
            
            if (blockReference.HasToolshape())
            {
                var overlappingPanelIds = _panelService.GetIntersectingPanelIds(entity as BlockReference);
                _panelService.BooleanPanels(overlappingPanelIds, false);
                _extrusionService.CutExtrusionsForEntity(entity.Id());
            }
        }
        // Dropping the id means a later alignment will not move this entity back, and
        // RaiseEntityFor2D may raise it again.
        _raisedEntitiesFor2D.Remove(entity.Id());
        _eyeshotModelerService.RefreshRenderer();

        return Task.FromResult(true);
    }
    
    /// <summary>
    /// Corner castors are exchanged back to the corner component, and edge castors are deleted
    /// outright. Any other castor is exchanged for a placeholder, which is then hidden so the board
    /// looks empty.
    /// </summary>
    protected override async Task<bool> RemoveInternalAsync(Entity entity)
    {
        if (entity.SubCategory() == ComponentSubCategory.CornerCastor)
        {
            return await RemoveCornerCastor((BlockReference)entity);
        }

        if (entity.SubCategory() == ComponentSubCategory.EdgeCastor)
        {
            return RemoveEdgeCastor((BlockReference)entity);
        }

        var placeHolder = await ExchangeAsync(entity.Name(), CastorPlaceHolderComponentId);
        _eyeshotModelerService.SetVisibility(placeHolder.Id(), false);

        return true;
    }
    
    /// <summary>
    /// Corner and edge castors are exchanged in place, keeping their id and transformation; all
    /// other castors are rebuilt at their stored position.
    /// </summary>
    protected override async Task<Entity> ExchangeInternalAsync(Entity selectedCastor, string newComponentId)
    {
        return selectedCastor.SubCategory() switch
        {
            ComponentSubCategory.CornerCastor or ComponentSubCategory.EdgeCastor =>
                await ExchangeCornerCastor((BlockReference)selectedCastor, newComponentId),
            _ =>
                await ExchangeSurfaceCastor(selectedCastor, newComponentId)
        };
    }
    
    /// <summary>
    /// Moves the castor onto its board's center line along one axis, chosen from the requested
    /// orientation and the board's own orientation. For example, a Horizontal request on a Vertical
    /// board sets only Y to the board center, and the other coordinate is kept.
    /// </summary>
    protected override async Task<bool> CenterOnParentAsync(string entityId, Orientation orientation)
    {
        var castor = _eyeshotModelerService.ModelerEntities.ById(entityId);
        if (castor == null)
        {
            return false;
        }

        var board = _eyeshotModelerService.ModelerEntities.ById(castor.ParentReference());
        if (board == null)
        {
            return false;
        }

        var currentPosition = castor.InsertionPoint2D();
        var newPosition = (Point2D)currentPosition.Clone();
        var boardOrientation = board.GetOrientation();
        var boardCenter = board.Center2D();

        if (orientation == Orientation.Horizontal)
        {
            if (boardOrientation == Orientation.Horizontal)
            {
                newPosition.X = boardCenter.X;
            }
            else
            {
                newPosition.Y = boardCenter.Y;
            }
        }
        else
        {
            if (boardOrientation == Orientation.Horizontal)
            {
                newPosition.Y = boardCenter.Y;
            }
            else
            {
                newPosition.X = boardCenter.X;
            }
        }

        // The move is the difference between the old and new 2D point, turned into 3D in the
        // castor's view orientation.
        var vector2D = new Vector2D(currentPosition, newPosition);
        _eyeshotModelerService.MoveEntity(entityId, vector2D.ToVector3D(castor.ViewOrientation()), false);
        _eyeshotModelerService.SetAnchors(entityId);
        // If another entity with the same component already sits there, the castor is pushed along
        // X so the two do not coincide.
        AddAllreadyAddedOffset(castor);

        // In 2D the boolean and cut run right away for just this castor, and the fastener
        // visibility and paddings are refreshed after it.
        if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
        {
            var overlappingPanelIds = _panelService.GetIntersectingPanelIds(castor as BlockReference);
            _panelService.BooleanPanels(overlappingPanelIds, false);
            _extrusionService.CutExtrusionsForEntity(castor.Id());

            _extrusionService.SetExtrusionFastenersVisibility();
            _paddingService.RecalculatePaddings().SafeFireAndForget();
        }

        return true;
    }
    
    /// <summary>
    /// Returns the id of the mirrored castor, or an empty string when the mirror service creates
    /// nothing.
    /// </summary>
    protected override async Task<string> MirrorAsyncInternal(string entityId, MirrorOption mirrorOption)
    {
        var selectedCastor = ModelerEntities.ById(entityId);

        var newCastor = await _mirrorService.ApplyMirrorOption(mirrorOption);

        if (newCastor == null)
        {
            return "";
        }
        
        var newCastorId = newCastor.Id();

        // The flag records whether any mirror since the last alignment crosses the edit view's plane.
        // The opposite view is cut only when the raised entities are aligned again.
        _executeMirrorViewBooleanOperation |= _editView.AsPlane() == mirrorOption.MirrorPlane;

        AddAllreadyAddedOffset(newCastor);

        _eyeshotModelerService.SetAnchors(newCastorId);

        // In 2D the new castor is raised like the others and its booleans wait for alignment; in
        // 3D panels and extrusions are cut at once and the castor is snapped to its closest
        // parent.
        if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
        {
            RaiseEntityFor2D(newCastor);   
        }
        else
        {

            _panelService.BooleanPanelsForEntity(newCastorId, false);
            _extrusionService.CutExtrusionsForEntity(newCastorId);

            _paddingService.RecalculatePaddings().SafeFireAndForget();
            _eyeshotModelerService.AlignEntityToClosestParent(newCastorId);
        }
        
        _extrusionService.SetExtrusionFastenersVisibility();

        return newCastorId;
    }

    /// <summary>
    /// A placeholder is shown only when visibility is requested and its parent entity is visible,
    /// so placeholders on hidden boards stay hidden.
    /// </summary>
    public void SetCastorPlaceHoldersVisibility(bool visibility)
    {
        foreach (var castor in ModelerEntities.BySubCategory(ComponentSubCategory.CastorPlaceHolder))
        {
            var parentVisibility = ModelerEntities.ById(castor.ParentReference()).Visible;
            _eyeshotModelerService.SetVisibility(castor.Id(), visibility && parentVisibility);
        }
    }

    /// <summary>
    /// Overwrites the caller's args so that the entity added is always a selectable placeholder.
    /// </summary>
    public async Task<Entity> AddWheelPlaceHolderAsync(AddEntityArgs e)
    {
        e.ComponentId = CastorPlaceHolderComponentId;
        e.Selectable = true;
        return await _eyeshotModelerService.AddEntityAsync(e);
    }

    /// <summary>
    /// Matches each old castor to a placeholder on the new board by Tag and exchanges it for the
    /// old component. Old castors whose tag has no placeholder on the new board are skipped, and
    /// the result is always true.
    /// </summary>
    public async Task<bool> RestoreCastorsOnCastorBoardsAsync(
        string oldWheelBoardId,
        IEnumerable<CastorOnCastorBoard> oldCastors,
        string newWheelBoardId)
    {
        foreach (var oldCastor in oldCastors)
        {
            var newCastorPlaceHolder = ModelerEntities.FirstOrDefault(x =>
                x.CaseComponent().ParentReference == newWheelBoardId &&
                x.CaseComponent().Tag == oldCastor.Tag);

            if (newCastorPlaceHolder == null)
            {
                continue;
            }

            await ExchangeAsync(newCastorPlaceHolder.Id(), oldCastor.ComponentId);
            _eyeshotModelerService.RemoveEntity(newCastorPlaceHolder.Id());
        }

        return true;
    }

    /// <summary>
    /// Builds preset entries from Wheels-category entities, after the Reduce call filters them on
    /// being a placeholder or a template component.
    /// </summary>
    public List<PresetComponent> GetPresetComponentsForCurrentConfiguration()
    {
        var presetComponents = new List<PresetComponent>();

        presetComponents.AddRange(
            ModelerEntities.ByCategories(ComponentCategory.Wheels)
                .Reduce(x =>
                    x.CaseComponent().ComponentId.Equals(CastorPlaceHolderComponentId) ||
                    x.IsTemplateComponent())
                .Select(x => x.ToPresetComponent()));

        return presetComponents;
    }

    /// <summary>
    /// Every existing edge castor is removed first, even when the preset has no usable components.
    /// Then each preset entry that resolves to a Wheels component is applied: edge castors are
    /// added with the preset's anchors and rotation, and a placeholder with the same parent and tag
    /// is exchanged for the component.
    /// </summary>
    public async Task<bool> ApplyPresetAsync(Preset preset)
    {
        ModelerEntities.BySubCategory(ComponentSubCategory.EdgeCastor)
            .Cast<BlockReference>().ToList().ForEach(c => RemoveEdgeCastor(c));

        if (preset.PresetComponents.IsNotUsable())
        {
            return true;
        }

        foreach (var presetCastor in preset.PresetComponents)
        {
            var castorComponent = await CaseComponentService.GetAsync(presetCastor.ComponentId);

            if (castorComponent == null || castorComponent.CategoryType != ComponentCategory.Wheels)
            {
                continue;
            }

            if (castorComponent.SubCategoryType == ComponentSubCategory.EdgeCastor)
            {
                castorComponent.Anchors = presetCastor.Anchors;
                castorComponent.VectorRotation = presetCastor.VectorRotation;
                await AddEdgeCastor(castorComponent, presetCastor.ParentReference, Point2D.Origin);
            }

            var placeHolder = ModelerEntities.FirstOrDefault(x =>
                x.ComponentId().Equals(CastorPlaceHolderComponentId) &&
                x.ParentReference().Equals(presetCastor.ParentReference) &&
                x.Tag().Equals(presetCastor.Tag));

            if (placeHolder is not null)
            {
                await ExchangeInternalAsync(placeHolder, presetCastor.ComponentId);
            }
        }

        // All placeholders are hidden at the end, including any left unfilled by the preset.
        SetCastorPlaceHoldersVisibility(false);
        return true;
    }
    
    /// <summary>
    /// Acts only for corner and edge castors; any other subcategory is ignored.
    /// </summary>
    public void RemoveAll(ComponentSubCategory subCategory)
    {
        if (subCategory != ComponentSubCategory.CornerCastor && subCategory != ComponentSubCategory.EdgeCastor)
        {
            return;
        }

        _eyeshotModelerService.RemoveAll(subCategory);
    }

    /// <summary>
    /// Counts edge castors under the part of the id before the first "|", so a parent id that
    /// carries a suffix after "|" still finds its castors. It is true at three or more.
    /// </summary>
    public bool MaxAmountRecessedCastorsPlaced(string parentId)
    {
        return  ModelerEntities.BySubCategory(ComponentSubCategory.EdgeCastor)
            .ByParent(parentId.Split("|").First()).Count() >= 3;
    }

    /// <summary>
    /// Puts the raised entities back on their parents, then re-booleans all panels and cuts the
    /// extrusions of the edit view. The opposite view is cut as well if a mirror crossed the edit
    /// plane. Finally the edit view is reset to Front and the mirror flag is cleared.
    /// </summary>
    public async Task<bool> AlignRaisedEntitiesOnClosestParent()
    {
        if (_raisedEntitiesFor2D.Count == 0)
        {
            return true;
        }
        
        foreach (var entity in _raisedEntitiesFor2D)
        {
            UndoRaisedEntityFor2D(entity);
        }
        
        _panelService.BooleanPanels(false);
        _extrusionService.CutExtrusions(_editView);

        if (_executeMirrorViewBooleanOperation)
        {
            _extrusionService.CutExtrusions(_editView.OppositeView());
        }
        
        _paddingService.RecalculatePaddings().SafeFireAndForget();
        
        _editView = CaseView.Front;
        _executeMirrorViewBooleanOperation = false;
        _extrusionService.SetExtrusionFastenersVisibility();
        return await Task.FromResult(true);
    }

    /// <summary>
    /// Enters 2D editing for one view: the tracked set is cleared, and every movable Wheels entity
    /// related to the view is raised by its depth. The view's original panels and extrusions are
    /// then made visible.
    /// </summary>
    public void ApplyCastorDepthOffsets(CaseView viewOrientation)
    {
        _editView = viewOrientation;
        _raisedEntitiesFor2D.Clear();

        List<Entity> entities = [];
        entities.AddRange(ModelerEntities.ByCategory(ComponentCategory.Wheels, true).ByRelatedView(viewOrientation).ByMovable());
        foreach (var entity in entities)
        {
            RaiseEntityFor2D(entity);
        }
        _panelService.SetOriginalPanelsVisibility(viewOrientation,true);
        _extrusionService.SetOriginalExtrusionVisibility(viewOrientation, true);
    }

    /// <summary>
    /// Adds the new component at the old castor's stored position, rotation and tag, and only then
    /// removes the old one. If the add fails, null is returned and the old castor stays. Replacing
    /// a placeholder yields a non-selectable castor, because the selectable flag is false whenever
    /// the old entity was a placeholder.
    /// </summary>
    private async Task<Entity> ExchangeSurfaceCastor(Entity selectedCastor, string newComponentId)
    {
        var insertionPoint = selectedCastor.CaseComponent().Position;
        
        var e = new AddEntityArgs
        {
            ComponentId = newComponentId,
            ParentReference = selectedCastor.ParentReference(),
            Selectable = !selectedCastor.ComponentId().Equals(CastorPlaceHolderComponentId) && selectedCastor.Selectable,
            InsertionPointOnParent = new Point3D(insertionPoint.X, insertionPoint.Y),
            RotationInZ = selectedCastor.RotationAngle(),
            Tag = selectedCastor.Tag()
        };

        var newSurfaceCastor = await _eyeshotModelerService.AddEntityAsync(e);
        if (newSurfaceCastor == null)
        {
            return null;
        }

        // Tag and rotation are written to the new case component again so it carries the old
        // castor's values.
        newSurfaceCastor.CaseComponent().Tag = selectedCastor.Tag();
        newSurfaceCastor.CaseComponent().Rotation = selectedCastor.RotationAngle();

        _eyeshotModelerService.RemoveEntity(selectedCastor.Id());

        return newSurfaceCastor;
    }

    /// <summary>
    /// The panels and extrusions that overlap the old entity are collected before it is replaced,
    /// so they are still re-cut once its shape is gone. The new entity reuses the old id, parent
    /// and transformation and is marked as a template component.
    /// </summary>
    private async Task<Entity> ExchangeCornerCastor(BlockReference selectedCornerOrCastor, string newComponentId)
    {
        var overlappingPanelIds = new HashSet<string>(_panelService.GetIntersectingPanelIds(selectedCornerOrCastor));
        var overlappingExtrusionIds = new HashSet<string>(_extrusionService.GetOverlappingExtrusionIds(selectedCornerOrCastor));
        
        var e = new AddEntityArgs
        {
            Id = selectedCornerOrCastor.Id(),
            ComponentId = newComponentId,
            ParentReference = selectedCornerOrCastor.ParentReference(),
            Transformation = selectedCornerOrCastor.Transformation,
            Selectable = selectedCornerOrCastor.Selectable
        };

        if (await _eyeshotModelerService.AddEntityAsync(e) is not BlockReference binding)
        {
            return null;
        }

        binding.CaseComponent().IsTemplateComponent = true;
        _eyeshotModelerService.SetAnchors(binding.Id());

        var castors = new HashSet<BlockReference>();

        // A Corner result means a castor was swapped back to a plain corner: it becomes
        // unselectable and leaves the altered-template list. Any other result is recorded as
        // altered under the wheels navigation.
        if (binding.SubCategory() == ComponentSubCategory.Corner)
        {
            _eyeshotModelerService.SetSelectability(binding.Id(), false);
            _documentManagerService.RemoveAlteredTemplateComponent(binding.Id());
        }
        else
        {
            _documentManagerService.UpdateAlteredTemplateComponent(
                binding.CaseComponent(),
                NavigationIds.NavWheels);
        }
        
        castors = [..TryEqualizeCornerCastorDirections()];

        // When neither the old nor the new entity has a tool shape, nothing needs cutting.
        // Otherwise the overlaps of the aligned corner pair and of the new entity are added to the
        // ids collected before the exchange.
        if (!selectedCornerOrCastor.HasToolshape() && !binding.HasToolshape())
        {
            return binding;
        }

        castors.Add(binding);

        foreach (var castor in castors)
        {
            _panelService.GetIntersectingPanelIds(castor).ForEach(x => overlappingPanelIds.Add(x));
            _panelService.BooleanPanels([.. overlappingPanelIds], false);
            _extrusionService.GetOverlappingExtrusionIds(castor).ForEach(x => overlappingExtrusionIds.Add(x));
            _extrusionService.CutExtrusions([.. overlappingExtrusionIds]);
        }

        return binding;
    }
    
    /// <summary>
    /// Applies the castor's default vector rotation once, as an incremental rotation, and records
    /// the castor as an altered template component.
    /// </summary>
    private void RotateCornerOrEdgeCastor(BlockReference castor)
    {
        var vectorRotation = castor.DefaultVectorRotation();
        _eyeshotModelerService.RotateEntityIncremental(castor, vectorRotation.Angle, vectorRotation.Vector3D);
        _documentManagerService.UpdateAlteredTemplateComponent(castor.CaseComponent(),
            NavigationIds.NavMaterials);
    }
    
    private async Task<bool> RemoveCornerCastor(BlockReference cornerCastor)
    {
        // The corner component to restore is read from the document parameter "CornerCode".
        var castorCodeParameterName = _documentManagerService.GetParameterValue<string>("CornerCode");
        await ExchangeCornerCastor(cornerCastor, castorCodeParameterName);
        return true;
    }

    /// <summary>
    /// The edge castor is placed on the extrusion's local axis: if the extrusion is rotated, the
    /// click point is rotated about -Z by that angle and only its X is kept. For example, at 90
    /// degrees a point (0, 100) becomes (100, 0), so the castor goes in at X = 100.
    /// </summary>
    private async Task<Entity> AddEdgeCastor(CaseComponent caseComponent, string extrusionId, Point2D insertionPointOnParent)
    {
        var parentExtrusion = ModelerEntities.GetEntityById(extrusionId.OriginalId());
        if (parentExtrusion == null)
        {
            return null;
        }
        
        if (parentExtrusion.RotationAngle() != 0)
        {
            var trans = Transformation.CreateRotation(Utility.DegToRad(parentExtrusion.RotationAngle()), Vector3D.AxisMinusZ);
            insertionPointOnParent.TransformBy(trans);
        }
        
        var e = new AddEntityArgs
        {
            CaseComponent = caseComponent,
            ParentReference = extrusionId,
            InsertionPointOnParent = new Point3D(insertionPointOnParent.X, 0, 0),
            VectorRotation = caseComponent.VectorRotation
        };
        
        if (await _eyeshotModelerService.AddEntityAsync(e) is not BlockReference castor)
        {
            return null;
        }
        
        // After placement, sibling castors may be respaced, and the new castor is turned once to
        // match a sibling if their rotations differ.
        if (_castorSettings.AutoPositionEdgeCastors)
        {
            RepositionEdgeCastors(extrusionId);
        }

        TryEqualizeEdgeCastorDirections(castor);
        
        if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
        {
            RaiseEntityFor2D(castor);
        }
        else
        {
            HashSet<string> overLappingExtrusionIds = [];
        
            foreach (var extrusion in _panelService.GetIntersectingPanelIds(castor))
            {
                overLappingExtrusionIds.Add(extrusion);
            }
        
            _panelService.BooleanPanels([.. overLappingExtrusionIds], false);
            _extrusionService.CutExtrusion(extrusionId);
        }
        
        // Runs after the castor is added so that the third castor on an extrusion turns it
        // unselectable.
        SetParentSelectability(extrusionId);

        return castor;
    }
    
    /// <summary>
    /// Collects the overlapping panels before deleting the castor, because afterwards it can no
    /// longer be intersected. It returns false when the modeler removed nothing; otherwise the
    /// remaining siblings may be respaced and the panels and parent extrusion are cut again.
    /// </summary>
    private bool RemoveEdgeCastor(BlockReference recessedCastor)
    {
        var overlappingPanelIds = _panelService.GetIntersectingPanelIds(recessedCastor);

        if (_eyeshotModelerService.RemoveEntity(recessedCastor.Id()) == 0)
        {
            return false;
        }
        
        _raisedEntitiesFor2D.Remove(recessedCastor.Id());

        if (_castorSettings.AutoPositionEdgeCastors)
        {
            RepositionEdgeCastors(recessedCastor.ParentReference());
        }
        
        _panelService.BooleanPanels(overlappingPanelIds, false);
        _extrusionService.CutExtrusion(recessedCastor.ParentReference());

        return true;
    }

    /// <summary>
    /// Positions are compared along the extrusion only. One castor goes to the middle, two go to
    /// both ends, and three go to the middle and both ends. Each end is inset by the side offset
    /// and half a castor width from the extrusion edge.
    /// </summary>
    private void RepositionEdgeCastors(string angleExtrusionId)
    {
        var parentExtrusion = ModelerEntities.GetEntityById(angleExtrusionId);
        if (parentExtrusion == null)
        {
            return;
        }

        List<Point2D> requiredCastorPointsAt = [Point2D.Origin]; //always an initial castor on middle of extrusion
        
        var placedCastors = ModelerEntities.BySubCategory(ComponentSubCategory.EdgeCastor)
            .ByParent(angleExtrusionId).ToList();

        if (placedCastors.Count > 1 && placedCastors.Count < 4)
        {
            var firstPlacedCastor = (BlockReference)placedCastors.First();

            var castorHalfWidth = 0.0;
            
            // Half the castor width comes from the component's nominal size, or from its tool
            // shape measured in the castor's own frame. It stays 0 for any other dimensioning
            // strategy.
            if (_generalSettings.ComponentDimensioningStrategy == ComponentDimensioningStrategy.Nominal)
            {
                castorHalfWidth = firstPlacedCastor.CaseComponent().Size.X / 2.0;
            }
            else if (_generalSettings.ComponentDimensioningStrategy == ComponentDimensioningStrategy.Actual)
            {
                var toolShape = _eyeshotModelerService.GetToolshapeAsSolid(firstPlacedCastor);
                toolShape.TransformBy(firstPlacedCastor.Transformation.InvertedTransformation());
                castorHalfWidth = toolShape.BoxSize.X / 2.0;
            }
            
            if(placedCastors.Count == 2)
            {
                requiredCastorPointsAt.Clear();
            }
            
            // For example, an extrusion 600 wide, a side offset of 20 and a castor 80 wide give
            // end points at plus and minus 240 (300 - 20 - 40).
            var extrusionHalfWidth = parentExtrusion.CaseComponent().Size.X / 2;

            extrusionHalfWidth -= _castorSettings.EdgeCastorSideOffset;
            extrusionHalfWidth -= castorHalfWidth;

            if (parentExtrusion.GetOrientation() == Orientation.Vertical)
            {
                requiredCastorPointsAt.Add(new Point2D(0, extrusionHalfWidth));
                requiredCastorPointsAt.Add(new Point2D(0, -extrusionHalfWidth));
            }
            else
            {
                requiredCastorPointsAt.Add(new Point2D(extrusionHalfWidth, 0));
                requiredCastorPointsAt.Add(new Point2D(-extrusionHalfWidth, 0));
            }
        }
        
        // Each castor's position is reduced to its coordinate along the extrusion. A castor that
        // already sits exactly on a required point claims that point. Any other castor is moved to
        // the first point still free, so a later castor standing on that point will be moved too.
        foreach (var placedCastor in placedCastors)
        {
            var currentInsertionPoint = placedCastor.InsertionPoint2D();

            if (parentExtrusion.GetOrientation() == Orientation.Vertical)
            {
                currentInsertionPoint.X = 0;
            }
            else
            {
                currentInsertionPoint.Y = 0;
            }

            if (!requiredCastorPointsAt.Remove(currentInsertionPoint))
            {
                var vectorToShiftInExtrusionDirection =
                    new Vector2D(currentInsertionPoint, requiredCastorPointsAt[0]);
                
                _eyeshotModelerService.MoveEntity(placedCastor.Id(),
                    vectorToShiftInExtrusionDirection.ToVector3D(parentExtrusion.ViewOrientation()));
                _eyeshotModelerService.SetAnchors(placedCastor.Id(), ComponentCategory.Nature);
                requiredCastorPointsAt.RemoveAt(0);
            }
        }
    }
    
    /// <summary>
    /// The parent and every entity whose id contains the parent id are set unselectable once the
    /// maximum number of edge castors is reached, and selectable otherwise.
    /// </summary>
    private void SetParentSelectability(string parentId)
    {
        var setSelectable = !MaxAmountRecessedCastorsPlaced(parentId);

        var ids = ModelerEntities.Where(x => x.Id().Contains(parentId)).Ids();
       

        foreach (var id in ids)
        {
            _eyeshotModelerService.SetSelectability(id, setSelectable);
        }
    }

    /// <summary>
    /// Acts only when exactly two corner castors exist, and tries to turn them until their
    /// reference planes are parallel but not coplanar (within 0.1). Each trial step rotates a
    /// reference plane 120 degrees about the castor's (1, 1, -1) axis together with one real castor
    /// rotation. It returns both castors on success, otherwise an empty list.
    /// </summary>
    private List<BlockReference> TryEqualizeCornerCastorDirections()
    {
        var relatedCastors = ModelerEntities.BySubCategory(ComponentSubCategory.CornerCastor).Cast<BlockReference>().ToList();
        if (relatedCastors.Count != 2)
        {
            return [];
        }
        
        const double angleBetweenConnectedCastorsInDegrees = 120.0;

        var firstCastor = relatedCastors.First();

        var rotationAxisFirstCastor = new Vector3D(1, 1, -1);
        rotationAxisFirstCastor.TransformBy(firstCastor.Transformation);
        var rotationFirstCastor = Transformation.CreateRotation(
            Utility.DegToRad(angleBetweenConnectedCastorsInDegrees),
            rotationAxisFirstCastor,
            firstCastor.InsertionPoint
        );
        
        var referenceToPointToFirstCastor = Plane.YZ;
        referenceToPointToFirstCastor.TransformBy(firstCastor.Transformation);

        var lastCastor = relatedCastors.Last();
        
        var rotationAxisLastCastor = new Vector3D(1, 1, -1);
        rotationAxisLastCastor.TransformBy(lastCastor.Transformation);
        var rotationLastCastor = Transformation.CreateRotation(
            Utility.DegToRad(angleBetweenConnectedCastorsInDegrees),
            rotationAxisLastCastor,
            lastCastor.InsertionPoint
        );
        
        var referenceToPointToLastCastor = Plane.YZ;
        referenceToPointToLastCastor.TransformBy(lastCastor.Transformation);

        List<BlockReference> directionsFound = [firstCastor, lastCastor];

        var leftRightConnection =
           Plane.Intersection(referenceToPointToFirstCastor, referenceToPointToLastCastor, 0.1,
                out _) == planeIntersectionType.ParallelNotCoplanar;
        
        // If the castors already face each other, nothing is rotated and an empty list is
        // returned, so the caller does not re-cut for them.
        if (leftRightConnection)
        {
            return [];
        }

        // The inner loop tries three turns of the last castor for each turn of the first. Without
        // a match, the last castor is rotated nine times and the first three times.
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (Plane.Intersection(referenceToPointToFirstCastor, referenceToPointToLastCastor, 0.1,
                        out _) == planeIntersectionType.ParallelNotCoplanar)
                {
                    leftRightConnection = true;
                    break;
                }

                referenceToPointToLastCastor.TransformBy(rotationLastCastor);
                RotateCornerOrEdgeCastor(lastCastor);
            }

            if (leftRightConnection)
            {
                break;
            }

            referenceToPointToFirstCastor.TransformBy(rotationFirstCastor);
            RotateCornerOrEdgeCastor(firstCastor);
        }

        return leftRightConnection ? directionsFound : [];
    }
    
    /// <summary>
    /// Compares the new edge castor with one other castor on the same extrusion and, if their
    /// vector rotations differ, turns the new one by a single default step.
    /// </summary>
    private void TryEqualizeEdgeCastorDirections(BlockReference edgeCastor)
    {
        var relatedCastor = ModelerEntities.BySubCategory(ComponentSubCategory.EdgeCastor).ByParent(edgeCastor.ParentReference())
            .Where(x => x.Id() != edgeCastor.Id()).Cast<BlockReference>().FirstOrDefault();

        if (relatedCastor is not null)
        {
            var relatedVectorRotation = relatedCastor.CaseComponent().VectorRotation;
            var newVectorRotation = edgeCastor.CaseComponent().VectorRotation;
       
            if (relatedVectorRotation != newVectorRotation)
            {
                RotateCornerOrEdgeCastor(edgeCastor);
            }
        }
    }
    
    /// <summary>
    /// Only in 2D mode, and only once per entity: the entity is moved along the edit view direction
    /// by its depth rounded to whole units. For example, a depth of 42.6 moves it 43.
    /// </summary>
    private void RaiseEntityFor2D(Entity entity)
    {
        if (_eyeShotRendererService.ScreenMode != ScreenMode.ScreenMode2D ||
            _raisedEntitiesFor2D.Contains(entity.Id())) return;
        
        var editDirection = _editView.ToVector3D();

        var moveVector = Math.Round(entity.CaseComponent().Size.Z) * editDirection;
        
        _eyeshotModelerService.MoveEntity(entity.Id(), moveVector, false);
        
        _raisedEntitiesFor2D.Add(entity.Id());
    }

    /// <summary>
    /// The id stays tracked if aligning to the closest parent fails, so a later alignment can try
    /// again.
    /// </summary>
    private void UndoRaisedEntityFor2D(string entityId)
    {
        if (!_raisedEntitiesFor2D.Contains(entityId)) return;
        
        if (_eyeshotModelerService.AlignEntityToClosestParent(entityId))
        {
            _eyeshotModelerService.SetAnchors(entityId);
            _raisedEntitiesFor2D.Remove(entityId);
        }
    }

    /// <summary>
    /// Tries offsets 0, 3, 6 and so on until no other entity with the same component in the same
    /// view has its center within 1 unit of this entity's center shifted by the offset in X and Y.
    /// The entity is then moved by that offset along X only. For example, with one exact duplicate
    /// it moves 3.
    /// </summary>
    private void AddAllreadyAddedOffset(Entity entity)
    {
        var offset = 0;
        var offSetFound = true;

        while (offSetFound)
        {
            var newCenter = new Point2D(
                entity.Center2D().X + offset,
                entity.Center2D().Y + offset
            );

            offSetFound = ModelerEntities.ByView(entity.ViewOrientation()).Any(x =>
                !x.Id().Equals(entity.Id()) &&
                x.ComponentId().Equals(entity.ComponentId()) &&
                Math.Abs(x.Center2D().X - newCenter.X) < 1 && Math.Abs(x.Center2D().Y - newCenter.Y) < 1);

            if (offSetFound)
            {
                offset += 3;
            }
        }

        if (offset == 0)
        {
            return;
        }

        var vector = new Vector2D(offset, 0);
        var vectorToShiftInViewOrientation = vector.ToVector3D(entity.ViewOrientation());

        _eyeshotModelerService.MoveEntity(entity.Id(), vectorToShiftInViewOrientation, false);
        _eyeshotModelerService.SetAnchors(entity.Id());
    }
}
