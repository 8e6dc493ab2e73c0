/*
 * Manages panel solids in the Eyeshot model: swapping a panel for another component, cutting tool
 * shapes (and optionally drillings) out of panels, and switching between original panels and their
 * cut copies. A cut copy is stored as its own block and block reference, with the original id plus
 * "|BOOLEAN_RESULT" as its id, so most methods tell the two apart by that substring. The public
 * Boolean* methods choose the panels and cutting entities. Most paths first clear earlier results
 * through RemoveBooleanResult, then hand off to ExecuteBooleanOperation. That method builds the
 * cut solids and then hides the originals through SetOriginalPanelsVisibility.
 */
using System.Drawing;
using DynamicExpresso;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Prism.Logging;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Core.EyeShot;
using Block = devDept.Eyeshot.Block;
using Environment = System.Environment;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

public class PanelService(
  IEyeShotModelerService entityInteractionService,
  ICaseComponentService caseComponentService,
  IPaddingService paddingService,
  ILogger logger,
  IDocumentManagerService documentManagerService)
  : EntityInteractableBase(caseComponentService), IPanelService
{
  private readonly IEyeShotModelerService _eyeshotModelerService = entityInteractionService;
  private readonly IPaddingService _paddingService = paddingService;
  private readonly ILogger _logger = logger;
  private readonly IDocumentManagerService _documentManagerService = documentManagerService;

  protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
  {
    affectedCategories.Add(ComponentCategory.PanelOrLayer);
  }

  protected override async Task<Entity> ExchangeInternalAsync(Entity entity, string newComponentId)
  {
    var appentity = await CaseComponentService.GetAsync(newComponentId);
    // A padding component is not a panel, so it is added to the panel by the padding service
    // instead of replacing it.
    if (appentity != null && appentity.CategoryType == ComponentCategory.Padding)
    {
      return await _paddingService.AddPaddingForPanelAsync(entity.Id(), newComponentId);
    }

    var panel = await ExchangePanel(entity as BlockReference, newComponentId);
    if (panel != null)
    {
      // Only a successful exchange is recorded as an altered template component under the
      // materials navigation entry.
      _documentManagerService.UpdateAlteredTemplateComponent(panel.CaseComponent(), NavigationIds.NavMaterials);
      return panel;
    }

    return null;
  }

  public void BooleanPanelsForEntity(string entityId, bool withDrillings = false)
  {
    var entity = ModelerEntities.ById(entityId) as BlockReference;
    if (entity == null)
    {
      return;
    }
    // If the entity's tool shape meets other entities, every panel near those entities is rebuilt
    // from scratch. Otherwise all original panels are cut by this entity alone. In that case
    // earlier results are not removed, so they are the starting solids and the new cut adds to
    // them.
    var intersectWithToolshape = _eyeshotModelerService.GetIntersectingEntitiesWithToolshape(entity);
    if (intersectWithToolshape.IsUsable())
    {
        var panelIds = GetIntersectingPanelIds(intersectWithToolshape);
        BooleanPanels(panelIds);
    }
    else
    {
        List<BlockReference> panels = [.. ModelerEntities.ByCategory(ComponentCategory.PanelOrLayer, false).OriginalEntities().Cast<BlockReference>()];
        ExecuteBooleanOperation(panels, [entity], withDrillings);
    }
  }
  public void BooleanPanelsForEntities(List<string> panelIds, List<string> entityIds, bool withDrillings = false)
  {
    var entities = ModelerEntities.ByIds(entityIds).Cast<BlockReference>().ToList();
    List<BlockReference> panels = [.. ModelerEntities.ByIds(panelIds).OriginalEntities().Cast<BlockReference>()];
    // Old results are removed first so the cut starts from the untouched panel solid rather than
    // accumulating onto a previous cut.
    panels.ForEach(x => RemoveBooleanResult(x.Id()));
    ExecuteBooleanOperation(panels, entities, withDrillings);
  }

  public void BooleanPanel(string panelId, bool withDrillings = false)
  {
    BooleanPanels([panelId], withDrillings);
  }

  public void BooleanPanels(bool withDrillings = false)
  {
    BooleanPanelsInternal([], withDrillings);
  }

  public void BooleanPanels(List<string> panelIds, bool withDrillings = false)
  {
    BooleanPanelsInternal(panelIds, withDrillings);
  }

  public void SetOriginalPanelsVisibility(CaseView viewOrientation, bool visible)
  {
    var panels = ModelerEntities.ByCategory(ComponentCategory.PanelOrLayer, false).ByView(viewOrientation).ToArray();
    foreach (var panel in panels)
    {
      // A cut copy gets the opposite of visible. An original shows when visible is true, or when
      // no other id contains its id, meaning it has no cut copy. Example: visible=false, with "P1"
      // and "P1|BOOLEAN_RESULT" present, leaves "P1" hidden and the copy shown, while a lone "P2"
      // stays visible.
      var panelVisibility = panel.Id().Contains("BOOLEAN_RESULT") ? !visible : visible || panels.Count(x => x.Id().Contains(panel.Id())) == 1;
      if (panel.Visible != panelVisibility)
      {
        SetPanelVisibility([panel.Id()], panelVisibility, false);
      }
    }
  }

  public void SetBooleanPanelVisibility(bool visibility)
  {
    IEnumerable<Entity> panels = [.. ModelerEntities.ByCategory(ComponentCategory.PanelOrLayer, false)];
    if (panels.IsNotUsable()) { return; }
    // Changes are collected first and applied afterwards, so the count checks above see the
    // original state of all panels. TryAdd keeps the first value if an id repeats.
    Dictionary<string, bool> panelPairs = [];
    foreach (var panel in panels)
    {
      // The same rule as SetOriginalPanelsVisibility, with the flag now meaning "show cut copies":
      // originals without a copy always stay visible.
      var panelVisibility = panel.Id().Contains("BOOLEAN_RESULT") ?
        visibility : panels.Count(x => x.Id().Contains(panel.Id())) == 1 || !visibility;
      
      if (panel.Visible != panelVisibility)
      {
        panelPairs.TryAdd(panel.Id(), panelVisibility);
      }
    }

    foreach(var pair in panelPairs)
    {
      SetPanelVisibility([pair.Key], pair.Value);
    }
  }

  public List<string> GetIntersectingPanelIds(BlockReference entity)
  {
    var toolshape = _eyeshotModelerService.GetToolshapeAsSolid(entity);
    if (toolshape == null)
    {
      return [];
    }

    // The test compares bounding boxes only, so a panel can be reported even when the actual
    // solids do not touch.
    return ModelerEntities.ByCategory(ComponentCategory.PanelOrLayer, false).Where(x =>  
                Utility.DoOverlap(toolshape.BoxMin, toolshape.BoxMax, 
                  ((BlockReference)x).BoxMin, ((BlockReference)x).BoxMax)).Ids();
  }

  public List<string> GetIntersectingPanelIds(List<BlockReference> entities)
  {
    List<string> panelIds = [];
    foreach (var entity in entities)
    {
        panelIds.AddRange(GetIntersectingPanelIds(entity));
    }
    List<string> retVal = [];
    // Distinct drops panels found through several entities and keeps the order in which they were
    // first found.
    retVal.AddRange(panelIds.Distinct().ToList());
    return retVal;
  }

  private void BooleanPanelsInternal(List<string> panelIds, bool withDrillings = false)
  {
    // An empty id list means every original panel.
    List<BlockReference> panels = [.. ModelerEntities.ByCategory(ComponentCategory.PanelOrLayer, false).OriginalEntities()
      .WhereIf(panelIds.Count != 0, x => panelIds.Contains(x.Id())).Cast<BlockReference>()];
    
    panels.ForEach(x => RemoveBooleanResult(x.Id()));
    ExecuteBooleanOperation(panels, withDrillings: withDrillings);
  }

  private void ExecuteBooleanOperation(List<BlockReference> panels, List<BlockReference> entities = null, bool withDrillings = false)
  {
    try
    {
      Dictionary<string, Brep> booleanPanelConnector = [];
      // Existing cut solids for the requested panels are cloned into world space and used as the
      // starting point. Further cuts then build on earlier ones instead of overwriting them.
      foreach(var panel in ModelerEntities.Where(x => x.Id().Contains("BOOLEAN_RESULT"))
                 .Where(x => panels.Ids().Contains(x.Id().OriginalId())).Cast<BlockReference>())
      {
        var brep = panel.GetEntities(ModelerBlocks).First()?.CloneWithEntityData() as Brep;
        if (brep != null)
        {
          brep.TransformBy(panel.Transformation);
          booleanPanelConnector[panel.Id()] = brep;
        }
      }

      if (entities == null)
      {
        // With no entities given, every entity with a tool shape is used, plus those with
        // drillings when withDrillings is set.
        entities = [.. ModelerEntities.Where(x => x.CaseComponent().HasToolShape || withDrillings && x.CaseComponent().HasDrillings).Cast<BlockReference>()];
      }
      foreach (var entity in entities)
      {
        // Entities whose tool shape meets other entities are skipped here.
        if (!_eyeshotModelerService.HasIntersectingEntitiesWithToolshape(entity))
        {
          List<Brep> toolsheapBreps = [];
          var entityToolshapeBrep = _eyeshotModelerService.GetToolshapeAsBrep(entity);
          if (entityToolshapeBrep != null)
          {
            toolsheapBreps.Add(entityToolshapeBrep);
          }

          if (withDrillings)
          {
            toolsheapBreps.AddRange(_eyeshotModelerService.GetDrillingsAsBrep(entity));
          }

          foreach (var toolshape in toolsheapBreps)
          {
            var toolshapeBrep = toolshape;

            // Only panels whose bounding box overlaps the cutting solid are tried.
            foreach (var panel in panels.Where(x =>
                     {
                       var toolshapeVector = toolshapeBrep.BoxMin;
                       var toolshapeVector2 = toolshapeBrep.BoxMax;

                       var vector = ((Entity)x).BoxMin;
                       var vector2 = ((Entity)x).BoxMax;
                       return Utility.DoOverlap(toolshapeVector, toolshapeVector2, vector, vector2);
                     }))
            {
              // Results are keyed by the cut-copy id, so several tool shapes cutting the same
              // panel build on one accumulating solid.
              var panelId = panel.Id().DoesNotContain("BOOLEAN_RESULT") ? panel.Id() + "|BOOLEAN_RESULT" : panel.Id();
              if (!booleanPanelConnector.TryGetValue(panelId, out var brepA))
              {
                // On the first cut of a panel, the panel's own solid is cloned and moved into
                // world space with the panel transformation, matching the tool shape's
                // coordinates.
                brepA = panel.GetEntities(ModelerBlocks).OfType<Brep>().First()?.CloneWithEntityData();
                if (brepA != null)
                {
                  brepA.TransformBy(panel.Transformation);
                }
              }

              if (brepA != null)
              {
                var result = Brep.Difference(brepA, toolshapeBrep);
                // A difference that splits the panel into several solids or leaves none is dropped,
                // keeping the previous solid for that key; only a single result is accepted.
                if (result is { Length: 1 })
                {
                  booleanPanelConnector[panelId] = result[0];
                  // The original panel is moved to a separate layer once it has at least one
                  // accepted cut.
                  _eyeshotModelerService.SetLayerName(panel.Id(), "TEMP_ENTITY_FOR_RENDERING");
                }
              }
            }
          }
        }
      }

      HashSet<CaseView> allViews = [];
      foreach (var pair in booleanPanelConnector)
      {
        ApplyInsideMaterialColorOnAllFaces(pair.Value);

        /// 1. Update the case component of boolean panel based on original panel.
        var originalPanel = ModelerEntities.BlockReference(pair.Key.OriginalId());
        // The result solid is moved back into the panel's local space with the inverse
        // transformation. The new reference then reuses the original transformation, so the copy
        // sits exactly where the original does.
        Block newPanelBlock = new(pair.Key, linearUnitsType.Millimeters) { Description = "SCALED_BLOCK" };
        var originalPanelTransformation = originalPanel.Transformation;
        pair.Value.TransformBy(originalPanelTransformation.InvertedTransformation());
        newPanelBlock.Entities.Add(pair.Value);
        _eyeshotModelerService.UpdateBlock(newPanelBlock);
        // The copy starts hidden, with a clone of the original's case component. The visibility
        // pass below then shows it.
        BlockReference newPanel = new (pair.Key) { Transformation = originalPanelTransformation, EntityData = originalPanel.CaseComponent().CloneWithReference(pair.Key), Visible = false, Selectable = originalPanel.Selectable };
        _eyeshotModelerService.UpdateEntity(newPanel);
        allViews.Add(originalPanel.ViewOrientation());
      }

      // Each view containing a changed panel is switched so cut copies are visible and their
      // originals hidden.
      foreach (var view in allViews)
      {
        SetOriginalPanelsVisibility(view, false);
      }
    }
    catch (Exception exception)
    {
      // Any exception ends the whole run after logging. Blocks and entities already updated before
      // the failure stay in place.
      this._logger.Log(exception);
    }
  }

  private void RemoveBooleanResult(string originalPanelId)
  {
    originalPanelId = originalPanelId.OriginalId();
    // Only the first block whose name contains both the original id and the suffix is removed.
    var blockName = ModelerBlocks.Where(x => x.Name.Contains(originalPanelId))
        .Where(x => x.Name.Contains("BOOLEAN_RESULT"))
        .FirstOrDefault()?.Name;
    if (blockName == null)
    {
        return;
    }
    _eyeshotModelerService.RemoveBlock(blockName!);
    // Reverses what the boolean step did: the original panel returns to the "Default" layer and
    // becomes visible again.
    _eyeshotModelerService.SetLayerName(originalPanelId, "Default");
    SetPanelVisibility([originalPanelId], true, false);
  }

  /// <summary>
  ///   Exchanges the specified panel.
  /// </summary>
  /// <param name="currentPanel">The current panel.</param>
  /// <param name="newPanelComponentId">The id of the new entity's CaseComponent.</param>
  /// <returns>The new entity</returns>
  private async Task<Entity> ExchangePanel(BlockReference currentPanel, string newPanelComponentId)
  {
    if (currentPanel == null)
    {
      return null;
    }

    var currentPanelIsBooleanResult = currentPanel.Id().Contains("BOOLEAN_RESULT");
    // The exchanged panel's block is removed first. For a cut copy, its original's block is
    // removed as well, and the original then supplies the placement of the new panel.
    _eyeshotModelerService.RemoveBlock(currentPanel.BlockName);
    if (currentPanelIsBooleanResult)
    {
      // The original id is the block name with the suffix stripped. A cut copy without its
      // original is an error.
      var currentPanelId = currentPanel.BlockName.Replace("|BOOLEAN_RESULT", "");
      currentPanel = ModelerEntities.ById(currentPanelId) as BlockReference ??
                     throw new Exception("There is no original panel for the boolean result.");
      _eyeshotModelerService.RemoveBlock(currentPanelId);
    }
    var isTemplateComponent = currentPanel.CaseComponent().IsTemplateComponent;

    // The id is kept only for template components, so a template slot keeps its identity across
    // exchanges. Position, selectability, size and view come from the replaced panel.
    AddEntityArgs args = new ()
    {
      ComponentId = newPanelComponentId,
      Id = isTemplateComponent ? currentPanel.Id() : null,
      Transformation = currentPanel.Transformation,
      Selectable = currentPanel.Selectable,
      Size = currentPanel.CaseComponent().Size,
      ViewOrientation = currentPanel.ViewOrientation()
    };
    var newEntity = await _eyeshotModelerService.AddEntityAsync(args);
    if (newEntity == null)
    {
      return null;
    }

    newEntity.CaseComponent().IsTemplateComponent = isTemplateComponent;
    newEntity.CaseComponent().DisplayGroup = currentPanel.DisplayGroup();
    
    // A replaced cut panel is cut again, using all tool-shape entities and no drillings.
    if (currentPanelIsBooleanResult)
    {
      ExecuteBooleanOperation([newEntity as BlockReference]);
    }

    return newEntity;
  }

  private void SetPanelVisibility(List<string> panelIds, bool visible, bool alsoUpdateChildren = true)
  {
    foreach (var panelId in panelIds)
    {
      var panel = ModelerEntities.ById(panelId);
      if (panel != null)
      {
        _eyeshotModelerService.SetVisibility([panel], visible, alsoUpdateChildren);
      }
    }
  }

  private static void ApplyInsideMaterialColorOnAllFaces(Brep panel)
  {
    if (panel == null)
    {
      return;
    }

    // The most frequent face color is found and then given to every face that has no color.
    // Example: 4 red faces, 2 blue and 2 uncolored leave all 6 colored faces unchanged and turn
    // the 2 uncolored faces red. On a tie, the color seen first wins, because the sort keeps the
    // original order of equal groups.
    Color? insideMaterialColor = panel.Faces.Where(x => x.Color != null)
        .GroupBy(x => x.Color)
        .OrderByDescending(group => group.Count())
        .FirstOrDefault()?.Key;

    if (insideMaterialColor == null)
    {
      return;
    }

    foreach (var face in panel.Faces.Where(x => x.Color == null))
    {
      face.Color = insideMaterialColor;
    }
  }
}
