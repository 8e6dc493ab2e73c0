/*
 * Manages padding components on case panels in an Eyeshot model. Each padding is added as a block
 * sized to its parent panel's 2D bounds. Its shape is then cut by boolean differences against
 * overlapping panels, earlier paddings, edge extrusions (unless a document parameter allows
 * overlap) and tool shapes. The ordered _paddings id list decides which paddings cut which, so any
 * change removes every padding and re-adds them in numeric tag order. The service also hides
 * panels and paddings for a chosen view and, while padding navigation is current, switches
 * selectability between bare panels (pick state active) and paddings.
 */
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Point2D = devDept.Geometry.Point2D;
using Point3D = devDept.Geometry.Point3D;
using Transformation = devDept.Geometry.Transformation;
using Utility = devDept.Geometry.Utility;
using Vector3D = devDept.Geometry.Vector3D;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Service for padding operations
/// </summary>
public class PaddingService : EntityInteractableBase, IPaddingService
{
    readonly IDocumentManagerService _documentManagerService;
    readonly IPickStateService _pickStateService;
    readonly INavigationService _navigationService;
    readonly IEyeShotModelerService _eyeshotModelerService;

    /// <summary>
    /// Cut order of paddings. A padding is only cut by paddings that come before it here, and
    /// InitializePaddingCollection rebuilds the list from numeric tags in ascending order.
    /// </summary>
    readonly List<string> _paddings = [];
    /// <summary>
    /// Ids hidden by the last SetVisibilityForViewOrientation call. They are shown again at the
    /// start of the next call, which is why the list is reassigned rather than readonly.
    /// </summary>
    List<string> _hiddenEntities = [];
    /// <summary>
    /// Ids hidden by HidePanelsForView. ShowPanelsForView makes them visible again and empties the
    /// list.
    /// </summary>
    readonly List<string> _hiddenPanels = [];

    public PaddingService(IEyeShotModelerService eyeshotModelerService
                        , ICaseComponentService caseComponentService
                        , IDocumentManagerService documentManagerService
                        , IPickStateService pickStateService
                        , INavigationService navigationService
                        , EyeShotRendererService eyeShotRendererService)
        : base(caseComponentService)
    {
        _eyeshotModelerService = eyeshotModelerService;
        _documentManagerService = documentManagerService;
        _pickStateService = pickStateService;
        _navigationService = navigationService;

        // Parameter changes can change how paddings are cut. View orientation changes can change
        // which entities may be selected.
        _documentManagerService.ActiveDocumentParametersChanged += ActiveDocumentParametersChanged;
        eyeShotRendererService.VisibleViewOrientationsChanged += EyeShotRendererService_VisibleViewOrientationsChanged;
        ConfigurePickstate();
    }

    void EyeShotRendererService_VisibleViewOrientationsChanged(object sender, VisibleViewOrientationsChangedEventArgs e)
    {
        // Selectability is only adjusted while the padding navigation item is current, so other
        // screens keep their own selection rules.
        if (_navigationService.CurrentNavigationItemId == NavigationIds.NavPadding)
        {
            SetSelectables();
        }
    }

    protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
    {
        affectedCategories.Add(ComponentCategory.Padding);
    }

    async void ActiveDocumentParametersChanged(object sender, ITemplateParameters e)
    {
        // Only a parameter set containing this flag triggers a rebuild, because the flag decides
        // whether edge extrusions cut paddings.
        if (e.Find("PaddingOverlapLidExtrusion") != null)
        {
            await RecalculatePaddings();
            _eyeshotModelerService.RefreshRenderer();
        }
    }

    protected override async Task<Entity> AddInternalAsync(CaseComponent caseComponent, string parentId, Point2D insertionPointOnParent)
    {
        // The insertion point is ignored: a padding always covers its whole parent panel from the
        // origin of the front face.
        var newEntity = await AddPaddingForPanelAsync(parentId, caseComponent.ComponentId);
        return newEntity != null ? newEntity : null;
    }

    protected override async Task<bool> RemoveInternalAsync(Entity entity)
    {
        _eyeshotModelerService.RemoveBlock(entity.Id());
        // The id is dropped before recalculating so that the removed padding no longer cuts the
        // paddings that followed it.
        _paddings.Remove(entity.Id());
        await RecalculatePaddings();
        return true;
    }

    protected override Task<bool> RemoveAllInternalAsync(ComponentCategory category)
    {
        // The flag argument is not used; padding entities are always what gets removed. Clearing
        // _paddings makes the next tag start again at "0".
        var guids = ModelerEntities.ByCategory(ComponentCategory.Padding, false).Ids();
        _eyeshotModelerService.RemoveBlocks(guids);
        _paddings.Clear();
        return Task.FromResult(true);
    }

    protected override async Task<Entity> ExchangeInternalAsync(Entity entity, string newComponentId)
    {
        // Swapping the component can change thickness and size, so all paddings are rebuilt. No
        // entity is returned.
        await CaseComponentService.UpdateComponentByComponentId(entity.CaseComponent(), newComponentId);
        await RecalculatePaddings();
        return null;
    }

    public async Task<Entity> AddPaddingForPanelAsync(string panelId, string componentId)
    {
        // Only the part before "|" names the panel, e.g. "P1|x" becomes "P1".
        panelId = panelId.Split("|")[0];

        var entity = ModelerEntities.ById(panelId);
        if (entity == null || componentId.IsNullOrEmpty())
        {
            return null;
        }
        // The size is rounded to one decimal, e.g. a width of 299.96 becomes 300.0.
        var bounding2d = entity.Bounding2D();
        // The new padding copies the panel's view and selectability. Its tag is the next free
        // index, which places it last in the cut order.
        var addEntityArgs = new AddEntityArgs
        {
            ComponentId = componentId,
            Size = new Size(Math.Round(bounding2d.Width, 1), Math.Round(bounding2d.Height, 1), 0),
            AllowedParentCategories = [ComponentCategory.Panel],
            ParentReference = entity.Id(),
            InsertionPointOnParent = Point3D.Origin,
            ParentFace = ParentFace.Front,
            ViewOrientation = entity.ViewOrientation(),
            Selectable = entity.Selectable,
            Tag = GetNewPaddingIdxForAsTag()
        };

        return await AddPaddingAsync(addEntityArgs);
    }

    public async Task RecalculatePaddings()
    {
        // The parent, component and visibility of each padding are captured before everything is
        // deleted, since the entities themselves are lost.
        var paddingsToRedraw = new List<(string parentReference, string componentId, bool visible)>();
        InitializePaddingCollection();

        foreach (var p in _paddings)
        {
            var padding = ModelerEntities.ById(p);
            if (padding != null)
            {
                paddingsToRedraw.Add(new(padding.ParentReference(), padding.ComponentId(), padding.Visible));
            }
        }
        // RemoveAllAsync clears _paddings, so the re-added paddings get tags 0, 1, 2… in their old
        // order. For example, tags 3 and 7 become 0 and 1, and earlier paddings still win
        // overlaps.
        await RemoveAllAsync(ComponentCategory.Padding);
        for (var i = 0; i < paddingsToRedraw.Count; i++)
        {
            var padding = await AddPaddingForPanelAsync(paddingsToRedraw[i].parentReference, paddingsToRedraw[i].componentId);
            if (padding != null)
            {
                padding.Visible = paddingsToRedraw[i].visible;
            }
        }
    }

    public void SetVisibilityForViewOrientation(CaseView viewOrientation)
    {
        // The previous view's hidden entities are restored first, so hiding does not pile up
        // across views.
        _eyeshotModelerService.SetVisibility(_hiddenEntities, true);
        _hiddenEntities.Clear();

        // The isometric view shows everything.
        if (viewOrientation == CaseView.Isometric)
        {
            return;
        }

        var panelsForView = ModelerEntities.ByCategory(ComponentCategory.Panel, true).ByView(viewOrientation).ToList();
        if (panelsForView.Count == 0)
        {
            return;
        }

        // The first panel's insertion point is the reference. Every entity on one side of it along
        // the view axis is hidden, for example those with a smaller Y for Front.
        var existingCenter = panelsForView.First().InsertionPoint();
        switch (viewOrientation)
        {
            case CaseView.Front:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().Y < existingCenter.Y));
                break;
            case CaseView.Back:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().Y > existingCenter.Y));
                break;
            case CaseView.Left:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().X < existingCenter.X));
                break;
            case CaseView.Right:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().X > existingCenter.X));
                break;
            case CaseView.Top:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().Z > existingCenter.Z));
                break;
            case CaseView.Bottom:
                panelsForView.AddRange(ModelerEntities.Where(x => x.InsertionPoint().Z < existingCenter.Z));
                break;
        }

        // Paddings belonging to the view are hidden together with its panels.
        panelsForView.AddRange(ModelerEntities.ByCategory(ComponentCategory.Padding, true).ByView(viewOrientation));
        _hiddenEntities = panelsForView.Select(x => x.Id()).ToList();
        _eyeshotModelerService.SetVisibility(_hiddenEntities, false);
    }

    public IEnumerable<PresetComponent> GetPresetComponentsForCurrentConfiguration()
    {
        return ModelerEntities.ByCategories(ComponentCategory.Padding).Select(x => x.ToPresetComponent());
    }

    public async Task<bool> ApplyPresetAsync(Preset preset)
    {
        // Existing paddings are cleared first, so tags restart at "0" and follow the order of the
        // preset's components.
        await RemoveAllAsync(ComponentCategory.Padding);
        if (preset.PresetComponents.IsUsable())
        {
            foreach (var presetComponent in preset.PresetComponents)
            {
                await AddPaddingForPanelAsync(presetComponent.ParentReference, presetComponent.ComponentId);
            }
        }
        SetSelectables();
        _eyeshotModelerService.RefreshRenderer();

        return true;
    }

    public void SetSelectables()
    {
        List<string> selectables;
        // In pick state only panels without a padding can be chosen. The panel's id is reduced
        // with OriginalId because ParentReference holds the id without any suffix.
        if (_pickStateService.IsActive)
        {
            IEnumerable<string> panelIdsWithPadding = ModelerEntities.ByCategory(ComponentCategory.Padding, true).Select(x => x.ParentReference()).ToList();
            selectables = ModelerEntities.ByCategory(ComponentCategory.Panel, true).Where(x => !panelIdsWithPadding.Contains(x.Id().OriginalId())).Select(x => x.Id()).ToList();
        }
        else
        {
            selectables = ModelerEntities.ByCategories(ComponentCategory.Padding).Select(x => x.Id()).ToList();
        }
        _eyeshotModelerService.SetSelectable(selectables);
        _eyeshotModelerService.RefreshRenderer();
    }

    async Task<Entity> AddPaddingAsync(AddEntityArgs e)
    {
        // Any result that is not a block reference is discarded and never tracked.
        if (await _eyeshotModelerService.AddEntityAsync(e) is not BlockReference padding)
        {
            return null;
        }
        // The id must be in _paddings before the cuts. ExecuteBooleanOnOtherPaddings looks up its
        // index, and an index of -1 would make no earlier padding match.
        _paddings.Add(padding.Id());
        ExecutePaddingBooleanOperations(padding);
        return padding;
    }

    void ExecutePaddingBooleanOperations(BlockReference padding)
    {
        // The cuts run in a fixed order: panels, earlier paddings, edge extrusions, then tool
        // shapes. Each step works on the previous result.
        var paddingSolid = ExecuteBooleanOnPanels(padding);
        paddingSolid = ExecuteBooleanOnOtherPaddings(paddingSolid, padding.Id());
        paddingSolid = ExecuteBooleanOnEdgeExtrusions(paddingSolid, padding.ViewOrientation(), padding.CaseComponent().Size.Z);
        paddingSolid = ExecuteBooleanOnHardware(paddingSolid, padding.ViewOrientation());

        // The cut solid is in world coordinates because GetEntityAsSolid applied the
        // transformation. The inverse brings it back into block space, so the reference does not
        // transform it twice.
        var newTransformation = (Transformation)padding.Transformation.Clone();
        newTransformation.Invert();
        paddingSolid.TransformBy(newTransformation);

        // The component size is set to the cut solid's bounding box, rounded to one decimal.
        padding.CaseComponent().Size =
            new Size(paddingSolid.BoxSize.Round(1).X, paddingSolid.BoxSize.Round(1).Y, paddingSolid.BoxSize.Round(1).Z);
        padding.Id();

        // The block's geometry is replaced by the single cut solid, so every reference to this
        // block shows the new shape.
        ModelerBlocks.TryGetValue(padding.BlockName, out var block);

        block.Entities.Clear();
        block.Entities.Add(paddingSolid);
    }

    Solid ExecuteBooleanOnPanels(BlockReference padding)
    {
        //panels for view
        var panels = ModelerEntities.ByCategory(ComponentCategory.Panel, false).Where(x =>
        {
            var p = (BlockReference)x;
            return Utility.DoOverlap(padding.BoxMin, padding.BoxMax, p.BoxMin, p.BoxMax);
        }).ToList().Cast<BlockReference>();

        var paddingSolid = GetEntityAsSolid(padding);
        foreach (var p in panels)
        {
            var newSolid = BooleanEntities(paddingSolid, p);
            // A failed or degenerate difference leaves the solid from the previous step unchanged.
            if (newSolid != null)
            {
                paddingSolid = newSolid;
            }
        }
        return paddingSolid;
    }

    Solid BooleanEntities(Solid baseSolid, BlockReference secondEntity, double thickness = 0d)
    {
        var secondSolid = GetEntityAsSolid(secondEntity, true, thickness);
        // The difference uses a tolerance of 0.00001.
        var result = Solid.Difference(baseSolid, secondSolid, 0.00001);
        if (!result.IsUsable())
        {
            return null;
        }

        // The first piece larger than 1 in all three dimensions is kept and thinner slivers are
        // dropped. Null means no usable piece remained.
        return result.FirstOrDefault(x => x.BoxSize.X > 1 && x.BoxSize.Y > 1 && x.BoxSize.Z > 1);
    }

    Solid ExecuteBooleanOnOtherPaddings(Solid paddingSolid, string paddingId)
    {
        // Only overlapping paddings earlier in _paddings cut this one. For example, the padding at
        // index 0 keeps its full shape, while index 1 loses the part it shares with index 0.
        var paddingsBefore = ModelerEntities.ByCategory(ComponentCategory.Padding, false).Where(x => _paddings.IndexOf(x.Id()) < _paddings.IndexOf(paddingId)).Where(x => Utility.DoOverlap(paddingSolid.BoxMin, paddingSolid.BoxMax, x.BoxMin, x.BoxMax)).ToList().Cast<BlockReference>();
        foreach (var p in paddingsBefore)
        {
            var newL = BooleanEntities(paddingSolid, p);
            if (newL != null)
            {
                paddingSolid = newL;
            }
        }
        return paddingSolid;
    }

    Solid ExecuteBooleanOnEdgeExtrusions(Solid paddingSolid, CaseView viewOrientation, double paddingThickness)
    {
        var result = _documentManagerService.GetParameterValue<bool>("PaddingOverlapLidExtrusion");
        // When the parameter is true, paddings may overlap the extrusions and no cut is made.
        if (result)
        {
            return paddingSolid;
        }

        // Only extrusions whose ids have no "|" and that face the same view are used as cutters.
        var edgeExtrusions = ModelerEntities.BySubCategories(ComponentSubCategory.LSlideExtrusion, ComponentSubCategory.TSlideExtrusion)
                                       .Where(x => Utility.DoOverlap(paddingSolid.BoxMin, paddingSolid.BoxMax, x.BoxMin, x.BoxMax) &&
                                                   !x.Id().Contains("|") && x.ViewOrientation() == viewOrientation).ToList().Cast<BlockReference>();

        foreach (var l in edgeExtrusions)
        {
            // Passing the padding thickness makes the cutter taller in Z by twice that amount,
            // e.g. 10 for a thickness of 5. The cut then reaches through the whole padding depth.
            var newSolid = BooleanEntities(paddingSolid, l, paddingThickness);
            if (newSolid != null)
            {
                paddingSolid = newSolid;
            }
        }

        return paddingSolid;
    }

    Solid ExecuteBooleanOnHardware(Solid paddingSolid, CaseView viewOrientation)
    {
        ArgumentException.ThrowIfNullOrEmpty(nameof(paddingSolid));

        // A solid is built for every entity with a tool shape, whether or not it overlaps the
        // padding.
        var toolShapes = ModelerEntities.WithToolShape().Select(k => _eyeshotModelerService.GetToolshapeAsSolid(k as BlockReference, 0)).ToList();

        if (!toolShapes.Any())
        {
            return paddingSolid;
        }

        var solid = paddingSolid;
        // The overlap test uses the padding's box from before this loop, not the box after each
        // cut.
        foreach (var toolShape in toolShapes.Where(x => Utility.DoOverlap(solid.BoxMin, solid.BoxMax, x.BoxMin, x.BoxMax)))
        {
            var result = Solid.Difference(paddingSolid, toolShape, 0.0000001);
            // A failed difference, or one that splits the padding into several pieces, stops the
            // loop and keeps the last single-piece result.
            if (result.IsNotUsable())
            {
                break;
            }

            if (result.Length > 1)
            {
                break;
            }

            paddingSolid = result[0];
        }

        return paddingSolid;
    }

    /// <summary>
    /// The entity's real geometry is replaced by an axis-aligned box with its bounding size rounded
    /// to 0.01. Thickness is added twice to Z. Null is returned for a null entity or a block with
    /// no mesh, solid or brep.
    /// </summary>
    Solid GetEntityAsSolid(BlockReference entity, bool applyEntityTransformation = true, double thickness = 0)
    {
        if (entity == null)
        {
            return null;
        }

        var editingEntity = entity.GetEntities(ModelerBlocks).FirstOrDefault(q => q is Mesh || q is Solid || q is Brep);
        if (editingEntity == null)
        {
            return null;
        }

        if (editingEntity.BoxMax == null)
        {
            editingEntity.Regen(1);
        }
        var pSolid = Solid.CreateBox(Math.Round(editingEntity.BoxSize.X, 2), Math.Round(editingEntity.BoxSize.Y, 2), Math.Round(editingEntity.BoxSize.Z, 2) + (thickness * 2));
        pSolid.Color = editingEntity.Color;
        pSolid.ColorMethod = colorMethodType.byLayer;
        // The box is moved from its own center to the geometry's center, then the reference's
        // transformation places it in the world.
        pSolid.Translate(new Vector3D(pSolid.Center(false), editingEntity.Center(false)));
        if (applyEntityTransformation)
        {
            pSolid.TransformBy(entity.Transformation);
        }
        return pSolid;
    }

    /// <summary>
    /// Returns one more than the highest numeric tag among tracked paddings and ignores non-numeric
    /// tags. For example, tags "0" and "4" give "5", and an empty list gives "0".
    /// </summary>
    string GetNewPaddingIdxForAsTag()
    {
        var nextNumber = 0;
        if (_paddings.Count == 0)
        {
            return nextNumber.ToString();
        }

        //Query the padding entities in the modeler element collection to check tags for existing numbers
        var paddings = ModelerEntities.ByIds(_paddings);
        foreach (var p in paddings)
        {
            if (int.TryParse(p.Tag(), out var result))
            {
                if (result >= nextNumber)
                {
                    nextNumber = result + 1;
                }
            }
        }

        return nextNumber.ToString();
    }

    /// <summary>
    /// Paddings without a numeric tag are left out of the list. RecalculatePaddings therefore
    /// removes them without redrawing them.
    /// </summary>
    void InitializePaddingCollection()
    {
        _paddings.Clear();
        var paddingsWithTags = ModelerEntities.ByCategory(ComponentCategory.Padding, false).Where(x =>
        {
            var result = int.TryParse(x.Tag(), out _);
            return result;
        }
            ).Select(x => new Tuple<int, string>(int.Parse(x.Tag()), x.Id()));
        foreach (var p in paddingsWithTags.OrderBy(x => x.Item1))
        {
            _paddings.Add(p.Item2);
        }
    }

    void ConfigurePickstate()
    {
        _pickStateService.SubscribeEnterPickState(OnEnterPickState);
        _pickStateService.SubscribeExitPickState(OnExitPickState);
    }

    void OnEnterPickState(PickStateContext context)
    {
        if (_navigationService.CurrentNavigationItemId.Equals(NavigationIds.NavPadding))
        {
            SetSelectables();
        }
    }

    void OnExitPickState()
    {
        if (_navigationService.CurrentNavigationItemId.Equals(NavigationIds.NavPadding))
        {
            SetSelectables();
        }
    }

    /// <summary>
    /// Previously hidden panels are shown first. Only Top, Bottom, Front and Back map to an id
    /// filter, and any other view hides nothing.
    /// </summary>
    public void HidePanelsForView(CaseView viewOrientation, int templateId)
    {
        ShowPanelsForView();
        var filterString = "";
        switch (viewOrientation)
        {
            case CaseView.Top:
                filterString = "PANEL_TOP";
                break;
            case CaseView.Bottom:
                filterString = "PANEL_BOTTOM";
                break;
            case CaseView.Front:
                filterString = "PANEL_FRONT";
                break;
            case CaseView.Back:
                filterString = "PANEL_BACK";
                break;
        }
        _hiddenPanels.Clear();
        if (filterString.Length == 0)
        {
            return;
        }

        // The first visible entity whose id contains the filter is taken as the root. It is hidden
        // together with all of its descendants.
        var parent = ModelerEntities.FirstOrDefault(x => x.Id().Contains(filterString) && x.Visible)?.Id();
        if (parent == null)
        {
            return;
        }
        _hiddenPanels.AddRange(GetChildIds(parent));
        _eyeshotModelerService.SetVisibility(_hiddenPanels, false);
        _eyeshotModelerService.RefreshRenderer();
    }

    /// <summary>
    /// Collects the parent id and, recursively, every entity whose ParentReference matches the
    /// parent id before any "|".
    /// </summary>
    List<string> GetChildIds(string parent)
    {
        var ids = new List<string> { parent };
        var parentId = parent.Split("|")[0];
        foreach (var c in ModelerEntities.Where(x => x.ParentReference() == parentId).Ids())
        {
            ids.AddRange(GetChildIds(c));
        }
        return ids;
    }

    public void ShowPanelsForView()
    {
        // Returns early when nothing is hidden, which also avoids an unneeded renderer refresh.
        if (_hiddenPanels.Count == 0)
        {
            return;
        }
        _eyeshotModelerService.SetVisibility(_hiddenPanels, true);
        _hiddenPanels.Clear();
        _eyeshotModelerService.RefreshRenderer();
    }
}
