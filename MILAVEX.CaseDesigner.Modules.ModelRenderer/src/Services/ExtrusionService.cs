using AsyncAwaitBestPractices;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using Prism.Logging;
using System.Collections;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;
/// <summary>
/// Provides services for manipulating and querying extrusion entities within a 3D model, including cutting, drilling,
/// and visibility management.
/// </summary>
/// <remarks>The ExtrusionService integrates with the EyeShot 3D modeling environment to support operations
/// related to extrusion entities, which are commonly used in template end pieces and structural components. It exposes
/// methods for cutting extrusions at specified locations or along entire profiles, managing visibility and material
/// state of extrusions, and querying drilling and fastener data. These operations are essential for designing and
/// visualizing assemblies where extrusions are a core component. The service is event-driven, responding to changes in
/// document parameters and materials to keep extrusion entities synchronized with the overall design. All methods are
/// intended for use within a 3D modeling context and require integration with the appropriate EyeShot services and
/// document management.</remarks>
public partial class ExtrusionService : EntityInteractableBase, IExtrusionService
{
    #region Private Members
    private readonly IEyeShotModelerService _eyeshotModelerService;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly INavigationService _navigationService;
    private readonly ILogger _logger;
    #endregion

    /// <summary>
    /// Initializes a new instance of the ExtrusionService class with the specified entity interaction and document
    /// management services.
    /// </summary>
    /// <param name="caseComponentService">The service used to access the case components. Cannot be null.</param>
    /// <param name="entityInteractionService">The service used to interact with entities within the 3D modeling environment. Cannot be null.</param>
    /// <param name="documentManagerService">The service responsible for managing model documents and their resources. Cannot be null.</param>
    public ExtrusionService(ICaseComponentService caseComponentService, IEyeShotModelerService entityInteractionService, IDocumentManagerService documentManagerService,
                                        INavigationService navigationService, ILogger logger) : base(caseComponentService)
    {
        _eyeshotModelerService = entityInteractionService;
        _logger = logger;
        _documentManagerService = documentManagerService;
        _navigationService = navigationService;
        _documentManagerService.ActiveDocumentParametersChanged += ActiveDocumentParametersChanged;
        _documentManagerService.ActiveDocumentMaterialChanged += ActiveDocumentMaterialChangedHandler;
    }
    private void ActiveDocumentMaterialChangedHandler(object? sender, DocumentMaterialChangedEventArgs e)
    {
        // Material changes only rebuild rack extrusions while the materials page is open.
        if (_navigationService.CurrentNavigationItemId != NavigationIds.NavMaterials) return;
        if (IsAnyEntityIdRackExtrusion(e.ComponentUniqueReferences))
        {
            ReFreshRackExtrusion();
        }
    }

    private bool IsAnyEntityIdRackExtrusion(IEnumerable<string> entityIds)
    {
        var rackExtrusions = ModelerEntities.BySubCategory(ComponentSubCategory.RackExtrusion);

        if (rackExtrusions.Any(x => entityIds.Contains(x.Id())))
            return true;

        return _documentManagerService.ActiveDocument.CaseComponents.Any(x => entityIds.Contains(x.UniqueReference));
    }

    private void ActiveDocumentParametersChanged(object? sender, ITemplateParameters e)
    {
        // Any parameter whose name contains RACKEXTRUSION, ignoring case, triggers the offset to
        // be applied again.
        if (e.Where(x => x.Name.Contains("RACKEXTRUSION", StringComparison.CurrentCultureIgnoreCase)).Any())
        {
            ApplyRackExtrusionPanelOffset();
            _eyeshotModelerService.RefreshRenderer();
        }
    }

    /// <summary>
    /// Adds the <see cref="ComponentCategory.Extrusion"/> category to the list of categories affected by the current operation.
    /// </summary>
    /// <param name="affectedCategories">The list of <see cref="ComponentCategory"/> values to which <see cref="ComponentCategory.Extrusion"/> is added.
    /// Must not be <c>null</c>.</param>
    protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
    {
        affectedCategories.Add(ComponentCategory.Extrusion);
    }

    #region IExtrusionCutterService Implementation

    /// <inheritdoc />
    public void CutExtrusion(string extrusionId)
    {
        CutExtrusionInternal(extrusionId);
    }

    public void CutExtrusion(string extrusionId, List<string> entityIds)
    {
        CutExtrusionInternal(extrusionId, entityIds);
    }

    /// <summary>
    /// Cuts all extrus(s) that are underneath the supplied entity.
    /// </summary>
    /// <param name="entityId">The identifier of the entity.</param>
	public void CutExtrusionsForEntity(string entityId)
    {
        if (ModelerEntities.ById(entityId) is not BlockReference blockReference) return;
        List<string> extrusionIds = GetOverlappingExtrusionIds(blockReference);
        CutExtrusions(extrusionIds);
    }

    /// <inheritdoc />
    public void CutExtrusions()
    {
        //We need to just get the original entities, not any BOOLEAN_RESULT or CUTTED_RESULT
        var visibleExtrusionIds = ModelerEntities.ByCategory(ComponentCategory.Extrusion).OriginalEntities().Ids();
        CutExtrusions(visibleExtrusionIds);
    }

    public void CutExtrusions(CaseView viewOrientation)
    {
        var extrusions = GetViewRelevantExtrusions(viewOrientation);
        var extrusionIds = extrusions.OriginalEntities().Ids();
        CutExtrusions(extrusionIds);
    }

    /// <inheritdoc/>
    public void CutExtrusions(List<string> extrusionIds)
    {
        extrusionIds.ForEach(CutExtrusion);
    }
    #endregion

    #region IExtrusionService Implementation

    public void ChamferRackExtrusions(List<BlockReference>? rackExtrusions = null, CancellationToken cancellationToken = default)
    {
        // The chamfering runs on a worker thread. The renderer refresh continues on the captured
        // UI context, which needs this method to be called from the UI thread. Faults are handed
        // to SafeFireAndForget rather than thrown here.
        Task.Run(() =>
        {
            // With no list given, all rack extrusions are read on the worker thread when it runs,
            // not when this method is called.
            rackExtrusions ??= [.. ModelerEntities.BySubCategories(ComponentSubCategory.RackExtrusion).Cast<BlockReference>()];
            return ChamferExtrusions(rackExtrusions, cancellationToken: cancellationToken);
        }, cancellationToken)
        .ContinueWith(_ => _eyeshotModelerService.RefreshRenderer(), TaskScheduler.FromCurrentSynchronizationContext())
        .SafeFireAndForget();
    }


    /// <inheritdoc />
    public void SetOriginalExtrusionVisibility(string extrusionId, bool visible)
    {
        // Matching by Contains includes the original extrusion and all of its pieces, so
        // visibility is switched between them as a set.
        List<Entity> entities = [.. ModelerEntities.Where(x => x.Id().Contains(extrusionId))];
        var extrusions = entities.Ids();

        foreach (var tempExtrusion in extrusions)
        {
            // BOOLEAN_RESULT entities get the opposite visibility, so the boolean result and its
            // original never show together.
            var originalExtrusionVisibility = tempExtrusion.Contains("BOOLEAN_RESULT") ? !visible : visible;
            _eyeshotModelerService.SetVisibility(tempExtrusion, originalExtrusionVisibility);
        }
    }

    /// <inheritdoc/>
    public void SetOriginalExtrusionVisibility(CaseView viewOrientation, bool visible)
    {
        var extrusions = GetViewRelevantExtrusions(viewOrientation);

        foreach (var extrusion in extrusions)
        {
            // Both CUTTED_RESULT and BOOLEAN_RESULT pieces get the opposite of the original's
            // visibility.
            var originalExtrusionVisibility = extrusion.Id().Contains("CUTTED_RESULT") || extrusion.Id().Contains("BOOLEAN_RESULT") ? !visible : visible;
            _eyeshotModelerService.SetVisibility([extrusion], originalExtrusionVisibility);
        }
    }

    public void SetExtrusionFastenersVisibility()
    {
        SetExtrusionFastenerVisibilityInternal();
    }

    public void ShowAllExtrusionFasteners()
    {
        EnableAllExtrusionDrillings();
        UpdateExtrusionFastenersVisibility();
    }

    public List<string> GetOverlappingExtrusionIds(BlockReference entity)
    {
        var intersectingEntities = _eyeshotModelerService.GetIntersectingEntities(entity);
        // Rack extrusions are left out, and piece ids are reduced to their original id and
        // de-duplicated, so each extrusion is cut once.
        var overlappingExtrusions = intersectingEntities.ByCategory(ComponentCategory.Extrusion)
                                                        .Where(x => x.SubCategory() != ComponentSubCategory.RackExtrusion)
                                                        .Select(x => x.Id().OriginalId())
                                                        .Distinct()
                                                        .ToList();
        return [.. overlappingExtrusions];
    }

    public void ApplyRackExtrusionPanelOffset()
    {
        var rackExtrusionPanelOffset = _documentManagerService.GetParameterValue<double>("RackExtrusionPanelOffset");
        List<string> modelBackOrFrontExtrusionIds = [.. ModelerEntities.BySubCategory(ComponentSubCategory.RackExtrusion)
                                                                        .Select(x => x.ParentReference())
                                                                        .Distinct()];
        foreach (var modelBackOrFrontExtrusionId in modelBackOrFrontExtrusionIds)
        {
            if (ModelerEntities.ById(modelBackOrFrontExtrusionId) is BlockReference front)
            {
                var faceVector = front.Direction(Vector3D.AxisZ);
                double sign = faceVector.X + faceVector.Y + faceVector.Z;
                // The sign is the sum of the face direction's components and is used as the facing
                // sense of an axis-aligned face. The front face's projection is taken from BoxMax
                // when the face points negative and from BoxMin when it points positive, then
                // multiplied by the sign so the value grows toward the panel.
                double frontProjOnNormal = Vector3D.Dot(faceVector, sign < 0 ? front.BoxMax : front.BoxMin) * sign;
                // The panel offset is subtracted along the face normal so rack extrusions stop
                // that distance short of the face.
                frontProjOnNormal -= rackExtrusionPanelOffset * sign;

                var rackExtrusions = ModelerEntities.BySubCategory(ComponentSubCategory.RackExtrusion)
                                                    .ByParent(modelBackOrFrontExtrusionId)
                                                    .Cast<BlockReference>()
                                                    .ToList();

                foreach (var rackExtrusion in rackExtrusions)
                {
                    // Rack extrusions are measured along the opposite normal, so their near corner
                    // is chosen with the reversed sign.
                    var vector = faceVector * -1;
                    double sign2 = -sign;

                    Point3D corner = sign2 < 0 ? rackExtrusion.BoxMax : rackExtrusion.BoxMin;
                    double ptProjOnNormal = Vector3D.Dot(vector, corner) * sign2;
                    // The delta is rounded to three decimals, so gaps below half a thousandth of a
                    // unit give no move. With a front at 500, an offset of 10 and a rack corner at
                    // 480, the move is 10 along the normal.
                    double deltaVal = (frontProjOnNormal - ptProjOnNormal).Round(3);
                    // Multiplying by -1 when sign2 is negative makes the move go from the rack
                    // extrusion toward the offset target. Running this twice gives a delta of 0
                    // the second time.
                    Vector3D distance = vector * deltaVal * (sign2 < 0 ? -1 : 1);
                    _eyeshotModelerService.MoveEntity(rackExtrusion.Id(), distance);
                }
            }
        }
    }
    #endregion

    #region Cutting Methods

    /// <summary>
    /// Cuts the extrusion into parts.
    /// </summary>
    /// <param name="extrusionId">The extrusion identifier.</param>
    private void CutExtrusionInternal(string extrusionId, List<string>? entityIds = null)
    {
        BlockReference? originalExtrusion = RestoreOriginalExtrusion(extrusionId);
        if (originalExtrusion == null) return;
        // Entities that themselves have tool shapes intersecting them are excluded. When entityIds
        // is given, only those entities can cut.
        List<BlockReference> entities = [.. _eyeshotModelerService.GetIntersectingEntitiesWithToolshape(originalExtrusion)
                                                                  .Where(x => !_eyeshotModelerService.HasIntersectingEntitiesWithToolshape(x))
                                                                  .Where(x => CutAllowed(originalExtrusion, x))
                                                                  .WhereIf(entityIds.IsUsable(), x => entityIds!.Contains(x.Id())).Cast<BlockReference>()];
        if (entities.Count == 0) return;

        //Is Boolean Lid/ Base Template
        if (originalExtrusion.SubCategory() == ComponentSubCategory.ExtrusionBooleanLidBase)
        {
            BooleanLidBaseExtrusionInternal(originalExtrusion, entities);
            return;
        }

        // The block is looked up by BlockName here, while GetExtrusionCutPoints looks it up by Id,
        // so both need to resolve to the same block.
        var tempEntity = (Solid) ModelerBlocks[originalExtrusion.BlockName].Entities.FirstOrDefault(x => x is Solid)!;
        if (tempEntity == null) return;

        //Determine where the Extrusion Should Cut
        List<ExtrusionCut> extrusionCutResult = GetExtrusionCutPoints(originalExtrusion, entities);
        if (extrusionCutResult == null || extrusionCutResult.Count == 0) return;

        //Apply the Cuts
        List<ExtrusionResultAfterCut> cutResults = [];
        // The block's solid is cloned, so splitting never changes the shared block geometry.
        Solid currentSolidToSplit = (Solid) tempEntity.Clone();
        var plane = Plane.YZ;
        foreach (var extrusionCut in extrusionCutResult)
        {
            // The YZ plane is moved along local X to each cut position, and the same plane
            // instance is reused for every cut.
            plane.Origin = new Point3D(extrusionCut.Position, 0, 0);
            // The solid is split at each cut position in ascending order on the extrusion's local
            // X; secCut is the piece before the plane and firstCut the remainder that the next cut
            // continues on. A Left cut keeps the piece before it, which ends at that position, so
            // the kept piece is tagged as cut on its Right.
            if (currentSolidToSplit.SplitBy(plane, out var secCut, out var firstCut))
            {
                if (extrusionCut.Side == HorizontalOrientation.Left && secCut.Length > 0) cutResults.Add(new ExtrusionResultAfterCut(secCut.First(), HorizontalOrientation.Right));
                // Nothing left past the plane means later cut positions have no solid to split, so
                // the loop stops here.
                if (firstCut.Length == 0) break;
                currentSolidToSplit = firstCut.First();
            }
        }

        // A trailing Right cut keeps the final remainder, which starts at that position and is
        // therefore tagged as cut on its Left. Cuts sorted as Left at 100 and Right at 300 keep
        // the piece before 100 and the piece after 300, and drop the part in between.
        if (extrusionCutResult.Last().Side == HorizontalOrientation.Right) cutResults.Add(new ExtrusionResultAfterCut(currentSolidToSplit, HorizontalOrientation.Left));
        if (cutResults.Count == 0) return;

        // The new pieces are added first, and the original is hidden only once all of them exist.
        async Task AddPiecesThenHideOriginal()
        {
            foreach (var result in cutResults) await AddNewExtrusion(originalExtrusion, result);
            _eyeshotModelerService.SetVisibility(originalExtrusion.Id(), false);
            // The original stays in the model on this layer rather than being removed, so
            // RestoreOriginalExtrusion can bring it back with its id unchanged.
            _eyeshotModelerService.SetLayerName(originalExtrusion.Id(), "TEMP_ENTITY_FOR_RENDERING");
        }
        AddPiecesThenHideOriginal().SafeFireAndForget(ex => _logger.Log(ex));
    }

    private BlockReference? RestoreOriginalExtrusion(string extrusionId, bool? visible = null)
    {
        // Ids of cut pieces start with the original id, so matching by Contains on the original id
        // finds the original and all of its CUTTED_RESULT and BOOLEAN_RESULT pieces.
        extrusionId = extrusionId.OriginalId();
        var extrusionEntities = ModelerEntities.Where(x => x.Id().Contains(extrusionId)).ToList();
        // A single match means there are no pieces to remove and the extrusion is returned as it
        // is.
        if (extrusionEntities.Count == 1) return extrusionEntities.First() as BlockReference;

        List<string> cuttedExtrusions = [.. extrusionEntities.Ids().Where(x => x.Contains("CUTTED_RESULT") || x.Contains("BOOLEAN_RESULT"))];
        _eyeshotModelerService.RemoveBlocks(cuttedExtrusions);
        _eyeshotModelerService.SetLayerName(extrusionId, "Default");
        // When no visibility is given, the restored original is visible if the original or any of
        // its pieces was visible.
        visible ??= extrusionEntities.Any(x => x.Visible);
        _eyeshotModelerService.SetVisibility(extrusionId, visible.Value);
        return extrusionEntities.OriginalEntities().FirstOrDefault() as BlockReference;
    }

    /// <summary>
    /// Determines the points where an extrusion should be cut based on the specified entities and the geometry of the given
    /// extrusion.
    /// </summary>
    /// <remarks>The method examines each entity to identify intersection points with the extrusion's
    /// geometry. The returned cut points are sorted in ascending order by their position. Extrusions that cannot be cut
    /// are excluded from the result, and two decimal place rounding is applied to cut positions for consistency.</remarks>
    /// <param name="extrusion">The block reference representing the extrusion to be analyzed for cut points.</param>
    /// <param name="entities">A list of block references, each representing an entity that may intersect the extrusion and define potential cut
    /// points.</param>
    /// <returns>A list of <see cref="ExtrusionCut"/> objects indicating the positions and sides where the extrusion should be cut,
    /// ordered by position from lowest to highest. The list is empty if no valid cut points are found or the extrusion
    /// cannot be cut.</returns>
    private List<ExtrusionCut> GetExtrusionCutPoints(BlockReference extrusion, List<BlockReference> entities)
    {
        //It should always contain at least one entity, otherwise the user should no have reached this point. But just in case.
        if (entities.Count == 0) return [];
        var tempEntity = ModelerBlocks[extrusion.Id()].Entities.FirstOrDefault(x => x is Solid) as Solid;
        if (tempEntity == null) return [];

        var xDirection = extrusion.Direction(Vector3D.AxisX);
        var extrusionCenterXPosition = xDirection * extrusion.InsertionPoint.AsVector;

        List<ExtrusionCut> cutPoints = [];
        foreach (var entity in entities)
        {
            //Extrusion will only cut if there is a tool shape.
            var toolShapeInsideEntity = entity.ExplodeDeep(ModelerBlocks).FirstOrDefault(x => x is Solid && x.LayerName == "TOOLSHAPE");
            if (toolShapeInsideEntity != null) //Safe
            {
                // The tool shape's box is projected on the extrusion's X direction and made
                // relative to the insertion point, which gives positions in the block's local X
                // that can be compared with the solid's BoxMin.X and BoxMax.X.
                var minCutPoint = toolShapeInsideEntity.BoxMin.AsVector * xDirection - extrusionCenterXPosition;
                var maxCutPoint = toolShapeInsideEntity.BoxMax.AsVector * xDirection - extrusionCenterXPosition;
                var lowerValue = Math.Round(Math.Min(minCutPoint, maxCutPoint), 2);
                // Only positions strictly inside the solid's X range give a cut. A tool shape
                // reaching past an end adds only its inner edge, and one covering the whole length
                // adds none.
                if (lowerValue > Math.Round(tempEntity.BoxMin.X, 3) && lowerValue < Math.Round(tempEntity.BoxMax.X, 3))
                    cutPoints.Add(new(lowerValue, HorizontalOrientation.Left));
                var higherValue = Math.Round(Math.Max(minCutPoint, maxCutPoint), 2);
                if (higherValue > Math.Round(tempEntity.BoxMin.X, 3) && higherValue < Math.Round(tempEntity.BoxMax.X, 3))
                    cutPoints.Add(new(higherValue, HorizontalOrientation.Right));
            }
        }
        List<ExtrusionCut> cutResults = [];
        // The splitting loop in CutExtrusionInternal needs ascending positions, because it always
        // keeps splitting the remainder.
        cutResults.AddRange(cutPoints.OrderBy(x => x.Position));
        return cutResults;
    }

    private bool CutAllowed(Entity extrusion, Entity entity)
    {
        // Angle extrusions are cut only by construction blocks, magnetic ones, gaskets and
        // accessories.
        if (extrusion.SubCategory().IsAngleExtrusion())
        {
            return entity.SubCategory() == ComponentSubCategory.ConstructionBlock           //Construction Blocks 
                || entity.SubCategory() == ComponentSubCategory.ConstructionBlockMagnetic   //Construction Blocks Magnetic
                || entity.SubCategory() == ComponentSubCategory.Gasket                      //Gasket
                || entity.Category() == ComponentCategory.Accessory;                        //Accessories
        };
        if (extrusion.SubCategory() == ComponentSubCategory.ExtrusionBooleanLidBase)
        {
            //Boolean Base Case
            if (entity.SubCategory() == ComponentSubCategory.ConstructionBlock ||           //Construction Blocks 
                entity.SubCategory() == ComponentSubCategory.ConstructionBlockMagnetic ||   //Construction Blocks Magnetic
                entity.SubCategory() == ComponentSubCategory.Gasket ||                      //Gasket
                entity.Category() == ComponentCategory.Accessory ||                         //Accessories
                entity.Category() == ComponentCategory.Panel ||                             // Case Features
                entity.Category() == ComponentCategory.PanelFeature)
                return true;
            // any entity that has a tool shape attached
            var toolShape = entity.GetToolShape();
            if (toolShape is { CutEdgeExtrusions: true })
            {
                // Entities with a tool shape cut only if the tool shape lies inside their box, or
                // if the entity's parent is this extrusion.
                return !_eyeshotModelerService.IsToolshapeOutsideEntityBounding(entity as BlockReference) || entity.ParentReference() == extrusion.Id();
            }
            return false;
        }
        if (extrusion.SubCategory() == ComponentSubCategory.TemplateEndPiece || extrusion.SubCategory() == ComponentSubCategory.UniPro)
        {
            // covered by the boolean case
            if (entity.Category() == ComponentCategory.Panel || entity.Category() == ComponentCategory.PanelFeature) return true;
            // look for tool shapes
            var toolShape = entity.GetToolShape();
            return toolShape is { CutEdgeExtrusions: true }
                           && (!_eyeshotModelerService.IsToolshapeOutsideEntityBounding(entity as BlockReference) || entity.ParentReference() == extrusion.Id());
        }
        return false;
    }

    /// <summary>
    /// Adds a new extrusion entity to the model based on the specified original extrusion and cut extrusion
    /// result.
    /// </summary>
    /// <remarks>This method creates a new extrusion entity from the geometry of the provided cut
    /// result and updates the associated metadata and tags to reflect the cut operation. The new extrusion preserves
    /// the transformation, selectability, and visibility of the original extrusion. Fasteners are added to the new
    /// extrusion before it is placed in the model.</remarks>
    /// <param name="originalExtrusion">The original extrusion used as the basis for the new extrusion. This parameter defines the transformation,
    /// selectability, and other properties to be inherited by the new extrusion.</param>
    /// <param name="cuttedResult">The extrusion result after a cut operation, containing the geometry and cut side information required to
    /// construct the new extrusion.</param>
    /// <returns>A task that represents the asynchronous operation of adding the new extrusion to the model.</returns>
    private async Task AddNewExtrusion(BlockReference originalExtrusion, ExtrusionResultAfterCut cuttedResult)
    {
        // The piece id keeps the first segment of the original id, so RestoreOriginalExtrusion can
        // find the piece by Contains. The GUID keeps several pieces of one extrusion from
        // colliding.
        var newExtrusionBlockId = $"{originalExtrusion.Id().Split("|").First()}|{"CUTTED_RESULT"}|{Guid.NewGuid().ToString().ToUpperInvariant()}";
        Block newExtrusionBlock = new(newExtrusionBlockId, linearUnitsType.Millimeters);
        newExtrusionBlock.Entities.Add(cuttedResult.SolidResult);

        //Flag the block to go through normal scaling, if original is a Template Extrusion
        if (originalExtrusion.IsTemplateComponent()) newExtrusionBlock.Description = "SCALED_BLOCK";
        _eyeshotModelerService.UpdateBlock(newExtrusionBlock);

        //Instantiate the new Block Reference     
        CaseComponent templateEndPiece = originalExtrusion.CaseComponent().CloneWithReference(newExtrusionBlockId);
        // Size X and the tag length are taken from the piece's real geometry, rounded to 0.1.
        templateEndPiece.Size = templateEndPiece.Size with { X = cuttedResult.SolidResult.BoxSize.X.Round(1) };
        templateEndPiece.Tag = (string) ExtrusionCuttingInfo.Create(templateEndPiece.Tag).WithCut(cuttedResult.CutSide, ChamferType.Flat);
        templateEndPiece.Tag = (string) ExtrusionCuttingInfo.Create(templateEndPiece.Tag).WithLength(cuttedResult.SolidResult.BoxSize.X.Round(1));

        var newExtrusionInstance = new BlockReference(newExtrusionBlockId)
        {
            Transformation = originalExtrusion.Transformation,
            EntityData = templateEndPiece,
            Selectable = originalExtrusion.Selectable,
            Visible = originalExtrusion.Visible
        };

        // Fasteners are added before UpdateEntity so the entity enters the model with them.
        await _eyeshotModelerService.AddExtrusionFasteners(newExtrusionInstance);

        _eyeshotModelerService.UpdateEntity(newExtrusionInstance);
    }

    /// <summary>
    /// Represents the results of performing a cut operation on an entity, including the resulting geometry and the side
    /// where the cut was applied.
    /// </summary>
    /// <remarks>Use this record to retrieve the outcome of a cut operation on an entity, such as when
    /// processing or splitting geometry. The SolidResult contains the geometry produced by the cut, while CutSide
    /// indicates which portion of the entity was affected.</remarks>
    /// <param name="SolidResult">The solid produced as a result of the cut operation.</param>
    /// <param name="CutSide">The side of the entity on which the cut was performed.</param>
    private record ExtrusionResultAfterCut(Solid SolidResult, HorizontalOrientation CutSide);

    /// <summary>
    /// Represents a cut operation on an extrusion, specifying the position and which side of the extrusion is affected.
    /// </summary>
    /// <param name="Position">The position along the extrusion where the cut is made, typically in linear units.</param>
    /// <param name="Side">Indicates which side of the extrusion is removed by the cut.</param>
    private record ExtrusionCut(double Position, HorizontalOrientation Side);
    #endregion

    #region Chamfering
    /// <inheritdoc />
    public Task ChamferFlatExtrusions(CancellationToken cancellationToken = default) => ChamferExtrusions(GetChamferableExtrusions(), ChamferType.Flat, cancellationToken);

    /// <inheritdoc />
    public Task ChamferStandingExtrusions(CancellationToken cancellationToken = default) => ChamferExtrusions(GetChamferableExtrusions(), ChamferType.Standing, cancellationToken);

    /// <summary>
    /// Every extrusion but the rack extrusions, which ChamferRackExtrusions handles.
    /// </summary>
    private List<BlockReference> GetChamferableExtrusions() =>
        [.. ModelerEntities.ByCategory(ComponentCategory.Extrusion).OriginalEntities().Where(x => x.SubCategory() != ComponentSubCategory.RackExtrusion).Cast<BlockReference>()];

    /// <summary>
    /// Extrusions of the same sub-category that overlap the given one: for a flat chamfer those under the same parent, for a
    /// standing chamfer those under another parent.
    /// </summary>
    private IEnumerable<Entity> FindOverlappingExtrusionsForChamfering(BlockReference extrusion, ChamferType chamferingFilter) =>
        _eyeshotModelerService.GetIntersectingEntities(extrusion).ByCategory(ComponentCategory.Extrusion).OriginalEntities()
            .Where(x => x.SubCategory() == extrusion.SubCategory())
            .Where(x => (x.ParentReference() == extrusion.ParentReference()) == (chamferingFilter == ChamferType.Flat));

    /// <summary>
    /// Extrusions, shown or hidden and with their cut pieces, that belong to the view.
    /// </summary>
    private IEnumerable<Entity> GetViewRelevantExtrusions(CaseView viewOrientation) =>
        ModelerEntities.ByCategory(ComponentCategory.Extrusion, false).ByRelatedView(viewOrientation);

    /// <summary>
    /// Chamfers the extrusions of the given rack extrusions.
    /// </summary>
    /// <param name="edgeExtrusions">The rack extrusions.</param>
    /// <param name="chamferingFilter">The chamfering filter to apply.</param>
    /// <param name="cancellationToken">Cancellation Token to cancel the event to start another Async Chamfer Extrusion Request</param>
    private Task ChamferExtrusions(List<BlockReference> edgeExtrusions, ChamferType chamferingFilter = ChamferType.Flat, CancellationToken cancellationToken = default)
    {
        if (edgeExtrusions.Count == 0) return Task.CompletedTask;

        // Blocks are deep-copied so all chamfers are worked on copies. The model only changes in
        // the single UpdateBlocks call, and nothing changes if the operation is cancelled.
        var blocks = Utility.DeepCopy(ModelerBlocks.Where(x => edgeExtrusions.Ids().Contains(x.Name)).ToList());
        Dictionary<string, Block> blocksToUpdate = [];
        foreach (var extrusion in edgeExtrusions)
        {
            if (cancellationToken.IsCancellationRequested) break;

            var overlappingExtrusions = FindOverlappingExtrusionsForChamfering(extrusion, chamferingFilter);
            foreach (var overlappingExtrusion in overlappingExtrusions.Cast<BlockReference>())
            {
                if (cancellationToken.IsCancellationRequested) break;

                // An earlier chamfer result for the same block is reused, so several overlaps add
                // up their cuts on one solid.
                if (!blocksToUpdate.TryGetValue(extrusion.BlockName, out var extrusionBlock)) extrusionBlock = blocks.SingleOrDefault(x => extrusion.Name() == x.Name);
                if (extrusionBlock == null) break;



                // Overlapping rack extrusions under the same parent get a flat chamfer, and those
                // under different parents get a standing one.
                var chamferingAction = extrusion.ParentReference() == overlappingExtrusion.ParentReference() ? ChamferType.Flat : ChamferType.Standing;

                switch (chamferingAction)
                {
                    case ChamferType.Flat:
                        var flatResult = ChamferFlat(extrusion, extrusionBlock, overlappingExtrusion, cancellationToken);
                        if (flatResult != null) blocksToUpdate[extrusion.BlockName] = flatResult;
                        break;
                    default:
                        var standingResult = ChamferStand(extrusion, extrusionBlock, overlappingExtrusion, cancellationToken);
                        if (standingResult != null) blocksToUpdate[extrusion.BlockName] = standingResult;
                        break;
                }
            }
        }

        // On cancellation the copied blocks are dropped and the model keeps its previous geometry.
        if (cancellationToken.IsCancellationRequested) return Task.FromCanceled(cancellationToken);

        _eyeshotModelerService.UpdateBlocks([.. blocksToUpdate.Values]);

        //The Scaling block doesn't change the CaseComponent in EntityData, we need to manually do it here.
        foreach (var changedBlock in blocksToUpdate)
        {
            // Block scaling does not update the CaseComponent, so its size and length tag are set
            // again from the new solid.
            if (changedBlock.Value.Entities.FirstOrDefault(x => x is Solid) is not Solid solid) continue;
            Size newSize = new(solid.BoxSize.X.Round(1), solid.BoxSize.Y.Round(1), solid.BoxSize.Z.Round(1));
            var modelEntity = ModelerEntities.ById(changedBlock.Key);
            if (modelEntity?.CaseComponent() is { } caseComp)
            {
                caseComp.Size = newSize;
                caseComp.Tag = (string) ExtrusionCuttingInfo.Create(caseComp.Tag).WithLength(newSize.X);
            }
        }

        return Task.CompletedTask;
    }

    private async void ReFreshRackExtrusion()
    {
        List<CaseComponent> rackExtrusions = [.. _documentManagerService.ActiveDocument.CaseComponents.Where(x => x.SubCategoryType == ComponentSubCategory.RackExtrusion)];
        var existingRackExtrusions = ModelerEntities.BySubCategory(ComponentSubCategory.RackExtrusion);
        // When there are no rack extrusions yet, the rebuilt ones are shown. Otherwise they stay
        // visible if any existing one was visible.
        var currentRackExtrusionVisibility = existingRackExtrusions.Any() ? existingRackExtrusions.Any(x => x.Visible) : true;
        // All rack extrusions are removed and added again from the document's case components, so
        // any material change shows.
        _eyeshotModelerService.RemoveAll(ComponentSubCategory.RackExtrusion);
        foreach (var rackExtrusion in rackExtrusions)
        {
            await AddRackExtrusion(rackExtrusion);
            if (!currentRackExtrusionVisibility) _eyeshotModelerService.SetVisibility(rackExtrusion.UniqueReference, false);
        }

        // The offset is applied first, so the chamfering in the background reads the final
        // positions.
        ApplyRackExtrusionPanelOffset();
        ChamferRackExtrusions(); //Chamfering the extrusions to get proper gookster. No CancellationToken passed.
    }

    private async Task AddRackExtrusion(CaseComponent caseComponent)
    {
        var modelEntity = new AddEntityArgs
        {
            ParentReference = caseComponent.ParentReference.ToUpperInvariant(),
            InsertionPointOnParent = new Point3D(caseComponent.Position.X, caseComponent.Position.Y, caseComponent.Position.Z),
            RotationInZ = caseComponent.Rotation,
            Size = caseComponent.Size,
            CaseComponent = caseComponent
        };

        await _eyeshotModelerService.AddEntityAsync(modelEntity);
    }

    private void SetExtrusionFastenerVisibilityInternal()
    {
        EnableAllExtrusionDrillings();
        DetermineDrillingVisibility();
        UpdateExtrusionFastenersVisibility();
    }

    private void EnableAllExtrusionDrillings()
    {
        // Every drilling is turned on first, so a drilling covered before but not now shows again.
        foreach (var x in ModelerEntities.ByCategory(ComponentCategory.Extrusion, true)
                                         .Where(x => x.CaseComponent().Drillings is not null)
                                         .SelectMany(x => x.CaseComponent().Drillings!)
                                         .Where(x => !x.Enabled)
                                         .ToList())
        {
            x.Enabled = true;
        }
    }

    private void DetermineDrillingVisibility()
    {
        var userAddedEntities = ModelerEntities.UserAddedEntities();
        if (!userAddedEntities.Any())
            return;

        foreach (BlockReference entity in userAddedEntities)
        {
            var intersectingExtrusionEntities = _eyeshotModelerService.GetIntersectingEntities(entity)
                                                                         .BySubCategories(ComponentSubCategory.ExtrusionLengthwise, ComponentSubCategory.ExtrusionVertical)
                                                                         .Where(x => x.CaseComponent().Drillings?.IsUsable() == true);
            foreach (BlockReference extrusion in intersectingExtrusionEntities.ToList())
            {
                var fasteners = extrusion.GetEntities(ModelerBlocks).ByLayerName("FASTENER").ToList();
                // Fasteners without a bounding box get one first, because the overlap test below
                // needs BoxMin and BoxMax.
                fasteners.Where(x => x.BoxMin is null || x.BoxMax is null).ToList().ForEach(x => x.UpdateBoundingBox(new(ModelerBlocks)));

                // Each fastener box is moved into model space with the extrusion's transformation
                // before it is checked against the entity's box.
                IEnumerable<string> intersectingFastenerIds = fasteners
                                                                  .Where(x => Utility.DoOverlap(EyeShotComponentExtensions.TransformedBoundingBox(x, extrusion.Transformation).BoxMin, EyeShotComponentExtensions.TransformedBoundingBox(x, extrusion.Transformation).BoxMax, entity.BoxMin, entity!.BoxMax))
                                                                  .Select(x => x.EntityData.ToString()!);
                if (intersectingFastenerIds.Any())
                {
                    // Drillings are matched to fasteners by the drilling Tag equal to the
                    // fastener's EntityData text.
                    extrusion.CaseComponent().Drillings!.Where(x => intersectingFastenerIds.Contains(x.Tag)).ToList().ForEach(x => x.Enabled = false);
                }
            }
        }
    }

    private void UpdateExtrusionFastenersVisibility()
    {
        foreach (var extrusion in ModelerEntities.ByCategory(ComponentCategory.Extrusion, true)
                                                    .Cast<BlockReference>()
                                                    .Where(x => x.CaseComponent().Drillings is not null)
                                                    .Where(x => x.CaseComponent().Drillings!.Any(y => !y.Enabled) || x.GetEntities(ModelerBlocks!).Any(y => !y.Visible))
                                                    .ToList())
        {
            var blockReference = ModelerBlocks[extrusion.BlockName];
            var drillings = extrusion.CaseComponent().Drillings;
            if (drillings.IsNotUsable()) continue;

            foreach (var fastener in blockReference.Entities.ByLayerName("FASTENER"))
            {
                Drilling? drilling = drillings!.FirstOrDefault(x => x.Tag == fastener.EntityData.ToString());
                if (drilling is not null)
                {
                    fastener.Visible = drilling.Enabled;
                }
            }

            _eyeshotModelerService.UpdateBlock(blockReference);
        }
    }

    private Block? ChamferStand(BlockReference extrusion, Block extrusionBlock, BlockReference overlappingExtrusion, CancellationToken cancellationToken = default)
    {
        try
        {
            if (cancellationToken.IsCancellationRequested) return extrusionBlock;
            // A standing chamfer needs the same direction, different parents and different view
            // orientations. Otherwise nothing is done and null leaves the block unchanged.
            if (extrusion.Direction() != overlappingExtrusion.Direction() || extrusion.ParentReference() == overlappingExtrusion.ParentReference()
                || extrusion.ViewOrientation() == overlappingExtrusion.ViewOrientation())
            {
                return null;
            }

            Utility.IntersectionBox(extrusion.BoxMin, extrusion.BoxMax, overlappingExtrusion.BoxMin, overlappingExtrusion.BoxMax, out Point3D min, out Point3D max);
            Transformation invertedTransform = extrusion.Transformation.InvertedTransformation();
            min.TransformBy(invertedTransform);
            max.TransformBy(invertedTransform);
            Point2D intersectMiddle = Point2D.MidPoint(min, max);

            //find the external middle point of the gookster
            Point3D middle = extrusion.Center();
            middle.TransformBy(invertedTransform);

            // The chamfer side is where the overlap lies compared with the extrusion's own center
            // in local coordinates.
            HorizontalOrientation planeOrientation = intersectMiddle.X < middle.X ? HorizontalOrientation.Left : HorizontalOrientation.Right;

            // The plane is moved 0.02 past the overlap edge. The angle of 315 or 225 degrees about
            // Y tilts the cut toward the matching end.
            double intersectMaxX = Math.Max(min.X, max.X) + 0.02; //adding an overlap to make sure that there are no defects when cutting
            double angle = 315.0;
            if (planeOrientation == HorizontalOrientation.Right)
            {
                intersectMaxX = Math.Min(min.X, max.X) - 0.02; //adding an overlap to make sure that there are no defects when cutting
                angle = 225.0;
            }

            if (extrusionBlock.Entities.FirstOrDefault(x => x is Solid)?.Clone() is not Solid solid) return null;
            Plane plane = Plane.ZY;
            plane.Rotate(Utility.DegToRad(angle), Vector3D.AxisY, Point3D.Origin);
            plane.Origin = new Point3D(intersectMaxX, 0, solid.BoxMin.Z);

            try
            {
                if (cancellationToken.IsCancellationRequested) return null;
                // The solid is replaced only when the cut succeeds. On failure or an exception the
                // block keeps its earlier solid.
                if (solid.CutBy(plane, true) == devDept.Geometry.booleanFailureType.Boolean_Ok)
                {
                    extrusionBlock.Entities.RemoveAll(x => x is Solid);
                    extrusionBlock.Entities.Add(solid);
                }
            }
            catch (Exception)
            {
                //ignored, no changes to the extrusion are done
            }

            //Save the Chamfering Cut in the CaseComponent.Tag Information
            var templateEndPiece = ModelerEntities.ById(extrusion.Id())?.CaseComponent();
            if (templateEndPiece != null)
                templateEndPiece.Tag = (string) ExtrusionCuttingInfo.Create(templateEndPiece.Tag).WithCut(planeOrientation, ChamferType.Standing);
        }
        catch (Exception ex)
        {
            _logger.Log(ex);
            //ignored
            return extrusionBlock;
        }

        return extrusionBlock;
    }

    private Block? ChamferFlat(BlockReference extrusion, Block extrusionBlock, BlockReference overlappingExtrusion, CancellationToken cancellationToken = default)
    {
        try
        {
            if (cancellationToken.IsCancellationRequested) return null;
            // Extrusions lying along the same X direction are not flat-chamfered.
            if (extrusion.Direction(Vector3D.AxisX) == overlappingExtrusion.Direction(Vector3D.AxisX)) return null;
            Utility.IntersectionBox(extrusion.BoxMin, extrusion.BoxMax, overlappingExtrusion.BoxMin, overlappingExtrusion.BoxMax, out Point3D min, out Point3D max);
            Transformation invertedTransform = (Transformation) extrusion.Transformation.Clone();
            invertedTransform.Invert();
            min.TransformBy(invertedTransform);
            max.TransformBy(invertedTransform);
            double intersectMaxX = Math.Max(min.X, max.X);
            double angle = 45.0;
            // The flat side comes from the overlap midpoint compared with the local origin, not
            // the extrusion's center as in ChamferStand.
            var calculatedPlaneOrientation = CalculateChamferSide(extrusion, overlappingExtrusion);
            if (calculatedPlaneOrientation == HorizontalOrientation.Right)
            {
                intersectMaxX = Math.Min(min.X, max.X);
                angle = 135.0;
            }

            if (extrusionBlock.Entities.FirstOrDefault(x => x is Solid)?.Clone() is not Solid solid) return extrusionBlock;
            if (calculatedPlaneOrientation == HorizontalOrientation.Left)
            {
                //This is to avoid falling into a singularity case on netgen
                if (intersectMaxX > solid.BoxMax.X || Math.Abs(intersectMaxX - solid.BoxMax.X) < 0.1)
                    return extrusionBlock;
            }
            else
            {
                //Right
                if (intersectMaxX < solid.BoxMin.X || Math.Abs(intersectMaxX - solid.BoxMin.X) < 0.1)
                    return extrusionBlock;
            }

            // Boolean lid/base extrusions turn the plane about -Y, and other extrusions about Z.
            Vector3D plateRotationAround = extrusion.SubCategory() == ComponentSubCategory.ExtrusionBooleanLidBase ? Vector3D.AxisMinusY : Vector3D.AxisZ;
            Plane plane = Plane.ZY;
            plane.Rotate(Utility.DegToRad(angle), plateRotationAround, Point3D.Origin);
            plane.Origin = new Point3D(intersectMaxX, solid.BoxMin.Y, solid.BoxMin.Z);

            try
            {
                if (cancellationToken.IsCancellationRequested) return null;
                if (solid.CutBy(plane, true) == devDept.Geometry.booleanFailureType.Boolean_Ok)
                {
                    extrusionBlock.Entities.RemoveAll(x => x is Solid);
                    extrusionBlock.Entities.Add(solid);
                }
            }
            catch (Exception)
            {
                //ignored, no changes to the extrusion are done
            }
        }
        catch (Exception ex)
        {
            _logger.Log(ex);
            //ignored
            return extrusionBlock;
        }

        return extrusionBlock;
    }

    /// <summary>
    /// Calculates the side on which the flat chamfer should be calculated
    /// </summary>
    /// <param name="extrusion">The extrusion.</param>
    /// <param name="overlappingExtrusion">The overlapping extrusion.</param>
    /// <returns>The side on which the flat chamfer should be calculated</returns>
    private static HorizontalOrientation CalculateChamferSide(BlockReference extrusion, BlockReference overlappingExtrusion)
    {
        Utility.IntersectionBox(extrusion.BoxMin, extrusion.BoxMax, overlappingExtrusion.BoxMin, overlappingExtrusion.BoxMax, out Point3D min, out Point3D max);

        //Transform the intersection to extrusion's coordinate system.
        Transformation invertedTransform = extrusion.Transformation.InvertedTransformation();
        min.TransformBy(invertedTransform);
        max.TransformBy(invertedTransform);

        Point2D intersectMiddle = Point2D.MidPoint(min, max);

        // A midpoint at local X below 0 is Left, and at 0 or above it is Right.
        return intersectMiddle.X < 0 ? HorizontalOrientation.Left : HorizontalOrientation.Right;
    }
    #endregion


    /// <summary>
    /// Boolean extrusion has a different behavior
    /// </summary>
    /// <param name="extrusion">The boolean lid/base extrusion to cut.</param>
    /// <param name="entities">The entities whose tool shapes are subtracted from the extrusion.</param>
    private void BooleanLidBaseExtrusionInternal(BlockReference extrusion, List<BlockReference> entities)
    {
        Solid? cutSolid = null;
        foreach (var entity in entities)
        {

            List<Solid> resultSolids = [];
            //Extrusion will only cut if there is a tool shape.
            Solid? toolShapeSolid = _eyeshotModelerService.GetToolshapeAsSolid(entity);
            if (toolShapeSolid != null)
            {
                resultSolids.Add(toolShapeSolid);
            }

            foreach (var resultSolid in resultSolids)
            {
                // The first tool shape starts from a copy of the extrusion's solid, and each later
                // tool shape is subtracted from the result so far.
                cutSolid ??= ((Solid) extrusion.ExplodeDeep(ModelerBlocks).First(x => x is Solid)).CloneWithEntityData();
                var result = Solid.Difference(cutSolid, resultSolid);
                // The result is kept only if the difference gives exactly one solid. Empty
                // results and results in several pieces are skipped.
                if (result is { Length: 1 })
                {
                    cutSolid = result[0];
                    //Hide the original extrusion...
                    _eyeshotModelerService.SetLayerName(extrusion.Id(), "TEMP_ENTITY_FOR_RENDERING");
                }
            }
        }

        if (cutSolid is null) return;

        //Create new extrusion and add it to the model
        string newExtrusionBlockId = extrusion.Id().DoesNotContain("BOOLEAN_RESULT") ? $"{extrusion.Id()}|{"BOOLEAN_RESULT"}" : extrusion.Id();
        Block newExtrusionBlock = new(newExtrusionBlockId, linearUnitsType.Millimeters) { Description = "SCALED_BLOCK" };
        // The difference was taken in model space, so the inverse transformation puts the solid
        // back in block space before the original transformation is applied again.
        cutSolid.TransformBy(extrusion.Transformation.InvertedTransformation());
        newExtrusionBlock.Entities.Add(cutSolid);
        _eyeshotModelerService.UpdateBlock(newExtrusionBlock);

        // The instance is added hidden. SetOriginalExtrusionVisibility below then shows it and
        // hides the original, because BOOLEAN_RESULT ids get the opposite visibility.
        BlockReference newExtrusionInstance = new(newExtrusionBlockId) { Transformation = extrusion.Transformation, EntityData = extrusion.CaseComponent().CloneWithReference(newExtrusionBlockId), Visible = false, Selectable = false };
        _eyeshotModelerService.UpdateEntity(newExtrusionInstance);

        SetOriginalExtrusionVisibility(extrusion.Id(), false);
    }
}
