/*
 * Snaps a component being dragged in the case designer to planes of nearby components and of the
 * parent it sits on, and draws dashed snap lines for each match. StartSnappingForEntity must run
 * first: it gathers planes for the movable entities in the dragged entity's view, and planes plus
 * 2D boxes for the parents that entity is allowed on. FindAndShowSnaplines is then called with
 * each manipulator transformation. It moves the dragged entity's planes, finds the top parent
 * under it, pairs planes within the snap margin and redraws the lines. GetSnappingOptionsDelta
 * sums the drawn options into one translation and clears every snap line. The plane lists and the
 * current option list carry state between these calls.
 */
using System.Drawing;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using eyeShot = devDept.Eyeshot.Entities;
using geo = devDept.Geometry;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Implementation of <see cref="ISnappingService"/> interface.
/// </summary>
public partial class SnappingService : ISnappingService
{
    // Line length for snap visualization - the further from the edge/center of reference component the longer line (vertically) in scene will start/end.
    private const double SnapLineVisualOffset = 100d;
    // Margin which control snapping tolerance.
    private const double SnapMargin = 10d;
    // Line should start/end on the edge plus a little (SnapLineAdditionOnSmallerParent/2) if component is thinner (smaller width,height) than reference component.
    private const double SnapLineAdditionOnSmallerParent = 30d;
    /// <summary>
    /// Planes of the movable entities in the current view, the dragged entity's included; a plane's
    /// EntityId tells its owner.
    /// </summary>
    private readonly List<SnappingPlane> _entitySnappingPlanes = [];
    /// <summary>
    /// Two Parent planes per allowed parent, through its local center on local X and Y, plus any
    /// plane the parent hosts.
    /// </summary>
    private readonly List<SnappingPlane> _parentSnappingPlanes = [];
    /// <summary>
    /// Options whose snap lines are on screen now; ShowSnappingOptions keeps this list and the
    /// SNAPLINE entities in step.
    /// </summary>
    private readonly List<SnappingOption> _currentSnapOptions = [];
    /// <summary>
    /// 2D boxes of the allowed parents, projected for the view at drag start; used to find the
    /// parent under the dragged entity.
    /// </summary>
    private readonly Dictionary<eyeShot.BlockReference, BoundingBox2D> _parentBoundingBoxes = [];
    private readonly EyeShotRendererService _eyeShotRendererService;
    private readonly IEyeShotModelerService _eyeShotModelerService;
    /// <summary>
    /// Gates the debug plane lines; StartSnappingForEntity sets it to false.
    /// </summary>
    private bool _showEntitySnappingPlanes;
    /// <summary>
    /// The BlockReference being dragged; null when the id is not found, which leaves snapping off
    /// for that drag.
    /// </summary>
    private eyeShot.BlockReference? _entityForSnapping;

    /// <summary>
    /// Initializes a new instance of the <see cref="SnappingService"/> class.
    /// </summary>
    /// <param name="eyeShotRendererService"></param>
    /// <param name="eyeShotModelerService"></param>
    public SnappingService(
        EyeShotRendererService eyeShotRendererService,
        IEyeShotModelerService eyeShotModelerService)
    {
        _eyeShotRendererService = eyeShotRendererService;
        _eyeShotModelerService = eyeShotModelerService;
    }

    /// <summary>
    /// Current renderer view orientation.
    /// </summary>
    private CaseView CurrentViewOrientation => _entityForSnapping?.ViewOrientation() ?? CaseView.Unknown;

    /// <summary>
    /// Start snapping machinery.
    /// </summary>
    /// <param name="entityId">Unique identifier of entity which will be moved.</param>
    public void StartSnappingForEntity(string entityId)
    {
        // Options and entity planes from an earlier drag are dropped before the new entity is
        // looked up.
        _showEntitySnappingPlanes = false;
        _currentSnapOptions.Clear();
        _entitySnappingPlanes.Clear();
        _entityForSnapping = (eyeShot.BlockReference?)_eyeShotModelerService.ModelerEntities.ById(entityId);
        if (_entityForSnapping == null)
        {
            // Parent selected - disable snapping.
            return;
        }
        // Parent collections depend on _entityForSnapping and its view, so they are built only
        // after the lookup succeeds.
        InitializeParentSnappingCollections();
        // When the dragged entity is movable in this view, its own planes come from this loop too;
        // later calls pick them out by its id.
        foreach (var id in _eyeShotModelerService.ModelerEntities.ByMovable().ByRelatedView(CurrentViewOrientation).Ids())
        {
            AddSnappingPlanesForEntity(id);
        }
    }

    public void FindAndShowSnaplines(geo.Transformation manipulatorTransformation)
    {
        // The dragged entity's planes are moved to the pose given by the manipulator before any
        // matching is done.
        if (!UpdateSelectedEntitySnappingPlanes(manipulatorTransformation))
        {
            return;
        }
        // Parent planes of any other parent are dropped below, so only the parent under the
        // entity's new position can be snapped to.
        var currentParentId = GetParentIdForSelectedEntityAndTransformation(manipulatorTransformation);
        var currentEntitySnappingPlanes = _entitySnappingPlanes.Where(x => x.EntityId == _entityForSnapping!.Id()).ToList();
        // Reference candidates are planes of other entities and parents; the dragged entity's own
        // planes are removed with Except.
        var currentParentSnappingPlanes = _entitySnappingPlanes.Concat(_parentSnappingPlanes).Except(currentEntitySnappingPlanes)
            .Where(x => 
                x.SnapType is not SnapType.Parent and not SnapType.Side || // Allow all planes except parent or side. Side parent plane is only for initial entity parent reference - we need it too to check if entity is allowed there.
                x.EntityId.Equals(currentParentId)) // Allow only plane of parent where our selected entity is currently located.
            .ToList();
        var newSnappingOptions = new List<SnappingOption>();
        // A Side plane on the dragged entity means it must rest on a parent's side plane, and that
        // pairing is handled before the margin search.
        var selectedSupportSnappingPlane = currentEntitySnappingPlanes.FirstOrDefault(x => x.SnapType == SnapType.Side);
        if (selectedSupportSnappingPlane != null)
        {
            // Process only entities with support plane - pilot entities and parts of participating in boolean operation.
            var supportPlaneParentSnapPlane = currentParentSnappingPlanes.FirstOrDefault(x => x.SnapType == SnapType.Side);
            if (supportPlaneParentSnapPlane != null)
            {
                var componentCategory = _eyeShotModelerService.ModelerEntities.ById(supportPlaneParentSnapPlane.EntityId).SubCategory();
                var supportPlaneEntityAllowedParents = _eyeShotModelerService.ModelerEntities.ById(selectedSupportSnappingPlane.EntityId).AllowedParents();
                // The side snap counts only if the dragged entity's allowed parents accept the
                // subcategory of the entity owning the matched side plane.
                if (supportPlaneEntityAllowedParents.IsAllowedFor(componentCategory))
                {
                    // The side option is added without a margin check, so it is present on every
                    // call while both side planes exist.
                    newSnappingOptions.Add(new SnappingOption(selectedSupportSnappingPlane, supportPlaneParentSnapPlane));
                    var newFilteredPlane = new List<SnappingPlane>();
                    // Parent planes parallel to the matched side plane are dropped, so the side
                    // snap is not also offered along the same direction as a center snap.
                    newFilteredPlane.AddRange(currentParentSnappingPlanes.Where(x => x.SnapType != SnapType.Parent || !x.IsParallelTo(supportPlaneParentSnapPlane)));
                    currentParentSnappingPlanes = newFilteredPlane;
                }
                // Do not allow using parent reference plane for next snapping checks.
                currentParentSnappingPlanes.Remove(supportPlaneParentSnapPlane);
            }
        }
        // Every reference plane is tried against every plane of the dragged entity, so a reference
        // plane can yield several options.
        foreach (var refPlane in currentParentSnappingPlanes)
        {
            foreach (var componentPlane in currentEntitySnappingPlanes)
            {
                if (componentPlane.IsValidSnappingOption(refPlane, SnapMargin))
                {
                    // Parent-type planes also need the modeler to allow this entity on that
                    // parent; other plane types only need the margin test.
                    if (refPlane.SnapType != SnapType.Parent ||
                        _eyeShotModelerService.IsEntityAllowedOnParent(componentPlane.EntityId, refPlane.EntityId))
                    {
                        newSnappingOptions.Add(new SnappingOption(componentPlane, refPlane));
                    }
                }
            }
        }

        // Per direction, only the nearest options survive; ShowSnappingOptions then swaps the
        // drawn lines to match.
        newSnappingOptions = FilterParallelSnappingOptions(newSnappingOptions);
        // Show new snap lines and remove old if needed.
        ShowSnappingOptions(newSnappingOptions);
    }

    public geo.Vector3D GetSnappingOptionsDelta(geo.Transformation manipulatorTransformation)
    {
        var snappingOptionsToUse = new List<SnappingOption>();
        // Options are grouped by exact normal, and each group keeps its smallest Distance. Zero
        // distances are skipped because they need no move. For example, X options at 3 and 5 plus
        // a Y option at 0 leave only the X option at 3.
        snappingOptionsToUse.AddRange(_currentSnapOptions.GroupBy(x => x.Normal.AsPoint).Select(group => group.MinBy(x => x.Distance)).Where(x => x.Distance != 0d));
        geo.Vector3D delta = new();
        foreach (var option in snappingOptionsToUse)
        {
            // Deltas from different normals add up, so an entity can be pulled along X and Y in
            // one step.
            delta += option.SnappingDelta();
        }
        // Snapping ends here: snap lines, current options and debug planes are all cleared, so the
        // next drag must start again.
        RemoveAllSnapLines();
        return delta;
    }

    /// <summary>
    /// Collects the planes and 2D boxes of the parents the dragged entity is allowed on in its view, lowest first, so the
    /// top one is last.
    /// </summary>
    private void InitializeParentSnappingCollections()
    {
        _parentSnappingPlanes.Clear();
        _parentBoundingBoxes.Clear();
        foreach (var parent in _eyeShotModelerService.ModelerEntities.ByAllowedParents(_entityForSnapping!.AllowedParents()).ByRelatedView(CurrentViewOrientation)
                     .OriginalEntities().OfType<eyeShot.BlockReference>().Where(x => x.Id() != _entityForSnapping.Id()).OrderBy(x => x.BoxMax.Z))
        {
            AddSnappingPlanesForParent(parent);
            // The box is computed once per drag, for the view orientation at that moment.
            _parentBoundingBoxes[parent] = new BoundingBox2D(parent.BoxMin, parent.BoxMax, CurrentViewOrientation);
        }
    }

    private void AddSnappingPlanesForParent(eyeShot.BlockReference parent)
    {
        var parentId = parent.Id();
        // A plane the parent hosts is added unchanged; for a Side plane, this is what
        // FindAndShowSnaplines matches the dragged entity's Side plane against.
        var hostedParentSnappingPlane = parent.ParentSnappingPlane();
        if(hostedParentSnappingPlane != null)
        {
            _parentSnappingPlanes.Add(hostedParentSnappingPlane);
        }
        // The world center is made relative to the insertion point and moved back through the
        // inverse transformation, giving the center in the parent's own frame.
        var localParentCenter = (parent.Center() - parent.InsertionPoint).AsVector;
        localParentCenter.TransformBy(parent.Transformation.InvertedTransformation());
        // Create local planes that we can mirror perfectly for symmetrical behaviors.
        var parentNormal = localParentCenter.ToNormalBasedVector(geo.Vector3D.AxisX);
        // GetPlane builds the plane on the local axis, shifts it toward the center and applies the
        // parent transformation, so the plane follows the parent's rotation.
        geo.Plane parentPlaneX = GetPlane(geo.Vector3D.AxisX, parent.Transformation, parentNormal);
        _parentSnappingPlanes.Add(new SnappingPlane(parentPlaneX, parentId, SnapType.Parent));
       
        // Create local planes that we can mirror perfectly for symmetrical behaviors.
        var parentNormalY = localParentCenter.ToNormalBasedVector(geo.Vector3D.AxisY);
        geo.Plane parentPlaneY = GetPlane(geo.Vector3D.AxisY, parent.Transformation, parentNormalY);
        _parentSnappingPlanes.Add(new SnappingPlane(parentPlaneY, parentId, SnapType.Parent));
    }

    private void AddSnappingPlanesForEntity(string entityId)
    {
        // Entities that are not block references, or that have no block-reference parent, get no
        // planes.
        if (_eyeShotModelerService.ModelerEntities.ById(entityId) is not eyeShot.BlockReference entity)
        {
            return;
        }
        // The parent is needed for its insertion point, which the two Center planes carry.
        var parent = _eyeShotModelerService.ModelerEntities.ById(entity.ParentReference()) as eyeShot.BlockReference;
        if (parent == null) 
        { 
            return; 
        }
        _entitySnappingPlanes.Reduce(x => x.EntityId.Equals(entityId));
        // Box corners go back into the entity's local frame, so each plane can be built on a local
        // axis and then placed in world space by the entity transformation.
        var inverted = entity.Transformation.InvertedTransformation();
        var localEntityBoxMin = entity.BoxMin.Clone(inverted).AsVector;
        var localEntityBoxMax = entity.BoxMax.Clone(inverted).AsVector;
        // Add own planes for entity.
        // One Axis X considered planes
        // One Zero point sided
        var one1X = geo.Vector3D.AxisX;
        // Each axis gets Edge planes at the local box minimum, the local origin and the local box
        // maximum, so an entity adds eight planes, or nine with a hosted plane.
        geo.Plane planeX1Min = GetPlane(one1X, entity.Transformation, localEntityBoxMin);
        _entitySnappingPlanes.Add(new SnappingPlane(planeX1Min, entityId, SnapType.Edge));
        // One deeper into positive, for precaution of negative planes (local,global)
        geo.Plane planeX1Zero = GetPlane(one1X, entity.Transformation);
        _entitySnappingPlanes.Add(new SnappingPlane(planeX1Zero, entityId, SnapType.Edge));
        // The Center plane shares the zero-offset plane but also carries the parent's insertion
        // point as its extra value.
        _entitySnappingPlanes.Add(new SnappingPlane(planeX1Zero, entityId, SnapType.Center, parent.InsertionPoint.AsVector));

        // Two Axis X considered planes
        geo.Plane planeX2Max = GetPlane(one1X, entity.Transformation, localEntityBoxMax);
        _entitySnappingPlanes.Add(new SnappingPlane(planeX2Max, entityId, SnapType.Edge));

        // Two Axis Y considered planes
        var one2Y = geo.Vector3D.AxisY;
        geo.Plane planeY2Max = GetPlane(one2Y, entity.Transformation, localEntityBoxMax);
        _entitySnappingPlanes.Add(new SnappingPlane(planeY2Max, entityId, SnapType.Edge));

        // One Axis Y considered planes
        // One Zero point sided
        geo.Plane planeY1Zero = GetPlane(one2Y, entity.Transformation);
        _entitySnappingPlanes.Add(new SnappingPlane(planeY1Zero, entityId, SnapType.Edge));
        _entitySnappingPlanes.Add(new SnappingPlane(planeY1Zero, entityId, SnapType.Center, parent.InsertionPoint.AsVector));
        // One in usual positive space
        geo.Plane planeY1Min = GetPlane(one2Y, entity.Transformation, localEntityBoxMin);
        _entitySnappingPlanes.Add(new SnappingPlane(planeY1Min, entityId, SnapType.Edge));

        // A hosted plane, such as the Side plane used for support snapping, joins the entity's
        // list unchanged.
        var hostedParentSnappingPlane = entity.ParentSnappingPlane();
        if (hostedParentSnappingPlane != null)
        {
            _entitySnappingPlanes.Add(hostedParentSnappingPlane);
        }
    }

    /// <summary>
    /// With no offset, the plane passes through the local origin, which after the transformation is
    /// the insertion point. An offset is first reduced against the normal, so only its shift along
    /// that normal moves the plane.
    /// </summary>
    private static geo.Plane GetPlane(geo.Vector3D normal, geo.Transformation t, geo.Vector3D? offset = null)
    {
        var plane = new geo.Plane(normal);
        if (offset != null)
        {
            plane.Translate(offset.ToNormalBasedVector(normal));
        }
        plane.TransformBy(t);
        return plane;
    }

    private string GetParentIdForSelectedEntityAndTransformation(geo.Transformation manipulatorTransformation)
    {
        if (_entityForSnapping == null)
        {
            return string.Empty;
        }
        // The insertion point is cloned before the manipulator transformation is applied, so the
        // entity itself is not moved.
        var newEntityInsertionPoint = (geo.Point3D)((eyeShot.Entity)_entityForSnapping).InsertionPoint().Clone();
        newEntityInsertionPoint.TransformBy(manipulatorTransformation);
        var newEntityBounding = new BoundingBox2D(_entityForSnapping.BoxMin, _entityForSnapping.BoxMax,
            CurrentViewOrientation);
        // It requires new entity bounding box but its insertion point works for checking.
        newEntityBounding.TransformBy(manipulatorTransformation);
        var entityInsertionPoint = newEntityInsertionPoint.ToPoint2D(CurrentViewOrientation);
        // A parent qualifies if the moved insertion point lies inside its box. A metal cabinet
        // also qualifies when its box merely overlaps or touches the moved entity box.
        var suitableParents = _parentBoundingBoxes.Where(x => (x.Key.SubCategory() == ComponentSubCategory.MetalCabinet && 
                                                              // Two parents adjacent by edges in XY plane.
                                                              x.Value.DoOverlapOrTouch(newEntityBounding)) |
                                                              // Insertion point is located in the volume.
                                                              geo.Utility.IsPointInsideOrOntoBBox2D(entityInsertionPoint, x.Value.BoxMin, x.Value.BoxMax));
        // An empty string is returned when no parent qualifies.
        if (!suitableParents.IsUsable())
        {
            return string.Empty;
        }
        // Take last because machines can support cabinets and Z is important for support parent comparison (last in the list is top).
        var topSuitableParentBoundingBox = suitableParents.Last();
        return topSuitableParentBoundingBox.Key.Id();
    }

    private bool UpdateSelectedEntitySnappingPlanes(geo.Transformation manipulatorTransformation)
    {
        // Only planes owned by the dragged entity are moved; planes of other entities stay where
        // StartSnappingForEntity built them.
        foreach (var entityPlane in _entitySnappingPlanes.Where(x => x.EntityId == _entityForSnapping!.Id()))
        {
            entityPlane.Transform(manipulatorTransformation);
        }
        ShowSnappingPlanesForDebug();
        return true;
    }

    private void ShowSnappingOptions(List<SnappingOption> options)
    {
        var removedOptions = false;
        // Non-parent options are removed on every call and drawn again below; parent options stay
        // only if the new list still has their Id, which avoids redrawing lines that have not
        // changed.
        var optionsToRemove = _currentSnapOptions.Where(x => !x.IsParentSnappingOption ||
                                                                 // Remove options (lines) which are not in new snap options - new entity position
                                                                 !options.Any(y => y.Id == x.Id))
            .Select(x => x.Id).ToList();
        foreach (var removedId in optionsToRemove)
        {
            removedOptions |= RemoveSnapOption(removedId);
        }
        // Show new snap lines
        foreach (var option in options.Except(_currentSnapOptions).ToList())
        {
            // An option is added to the current list only when its lines were created; the flag
            // then also marks that something changed.
            if (!_currentSnapOptions.Any(x => x.Id == option.Id) && CreateSnapLineEntitiesForSnappingOption(option))
            {
                _currentSnapOptions.Add(option);
                removedOptions = true;
            }
        }
        // With no removals and no additions, the scene is left as it is and no redraw is
        // requested.
        if (!removedOptions)
        {
            return;
        }
        // Rotation runs over the whole current list, so a side option kept from an earlier call
        // can still turn the manipulator.
        ApplyManipulatorRotation(_currentSnapOptions);
        _eyeShotRendererService.Invalidate(true);
    }

    private bool RemoveSnapOption(string optionId)
    {
        _currentSnapOptions.RemoveAll(x => x.Id.Equals(optionId));
        // Lines are found by their SNAPLINE layer and the option Id stored in EntityData; true is
        // returned only if a scene entity was removed.
        return _eyeShotRendererService.Entities.RemoveAll(x => x.LayerName == "SNAPLINE" && ((string)x.EntityData).Equals(optionId)) > 0;
    }

    private bool CreateSnapLineEntitiesForSnappingOption(SnappingOption option)
    {
        var lines = new List<eyeShot.Line>();
        // Edge options get a line between the two planes; Parent and Side options get a line on
        // the parent; Center options get two lines.
        switch (option.SnapType)
        {
            case SnapType.Edge:
                eyeShot.Line? edgeLine = CreateSnapLineEntityForEntity(option);
                if (edgeLine != null)
                {
                    lines.Add(edgeLine);
                }
                break;
            case SnapType.Parent:
                eyeShot.Line? parentLine = CreateSnaplineEntityOnParent(option.RefPlane, option.Id);
                if (parentLine != null)
                {
                    lines.Add(parentLine);
                }
                break;
            case SnapType.Center:
                eyeShot.Line? parentPlaneCenterLine = CreateSnaplineEntityOnParent(option.RefPlane, option.Id);
                // The second line starts at the component plane's initial origin, moved along the
                // normal to the reference plane's mirror value.
                geo.Point3D? secondPoint = option.ComponentPlane.InitialOrigin.SetPoint3DComponentValue(option.Normal,
                    option.RefPlane.MirrorValue);
                eyeShot.Line? parentCenterLine = CreateSnaplineEntityOnParent(option.ComponentPlane, option.Id, secondPoint);
                // Both Center lines are added, or neither.
                if (parentPlaneCenterLine != null && parentCenterLine != null)
                {
                    lines.Add(parentPlaneCenterLine);
                    lines.Add(parentCenterLine);
                }
                break;
            case SnapType.Side:
                // Create snap line on parent side plane located in parent.
                eyeShot.Line? parentSupportLine = CreateSnaplineEntityOnParent(option.RefPlane, option.Id);
                if (parentSupportLine != null)
                {
                    lines.Add(parentSupportLine);
                }
                break;
        }
        foreach (var line in lines)
        {
            _eyeShotRendererService.Entities.Add(line);
        }
        // True is returned for every type, including when no line was made.
        return true;
    }

    private eyeShot.Line? CreateSnaplineEntityOnParent(SnappingPlane snappingPlane, string id, geo.Point3D? origin = null)
    {
        // For snap lines online to real top and bottom edge (real BoundingBox) and not ones which are virtualy created to provide
        // correct distance measuremets we need next searching-feature because planes creates new BoundingBox<2D> on every manipulation.
        // If planes would be Z sized (from BoundingBoxM ax z to Min z) we can skip that additional logic, but our design doesn't (yet).
        var containerEntityId = !_parentBoundingBoxes.Keys.Where(x => x.Id() == snappingPlane.EntityId).Any()
                ? _eyeShotModelerService.ModelerEntities.ById(snappingPlane.EntityId)?.ParentReference()
                : snappingPlane.EntityId;
        if (containerEntityId == null)
        {
            return null;
        }
        if (_eyeShotModelerService.ModelerEntities.ById(containerEntityId) is not eyeShot.BlockReference parent)
        {
            return null;
        }
        var viewDirection = CurrentViewOrientation.ToVector3D();
        // The line is lifted to the parent center along the view direction and pushed 100 further
        // that way, so it is drawn in front of the parts.
        var parentSideOffset = parent.Center().AsVector.ToNormalBasedVector(viewDirection) + viewDirection * SnapLineVisualOffset;
        // This is the plane's position along its own normal, taken from its origin at creation,
        // unless a different origin is passed in.
        var direction = (origin ?? snappingPlane.InitialOrigin).AsVector.ToNormalBasedVector(snappingPlane.Plane.Equation).PositiveZero();
        // Find direction
        var directions = new List<geo.Vector3D> { geo.Vector3D.AxisX, geo.Vector3D.AxisY };
        // The parent's local X and Y axes are turned into world directions, so the line follows a
        // rotated parent.
        geo.Utility.TransformNormals(parent.Transformation, directions.ToArray());
        directions.ForEach(x => x.NormalizePositive());
        var searchingDirection = (geo.Vector3D)snappingPlane.Plane.Equation.Clone();
        searchingDirection.NormalizePositive();
        // The axis matching the plane normal is dropped, so the line runs along the other axis,
        // across the plane.
        directions.Reduce(x => x == searchingDirection);
        var flatLineDirection = directions.First().PositiveZero();
        // The line ends are the parent box minimum and maximum along that axis, plus the plane
        // position and the view offset.
        var startPoint = (parent.BoxMin.AsVector.ToNormalBasedVector(flatLineDirection).PositiveZero() +
                                direction + parentSideOffset).AsPoint;
        var endPoint = (parent.BoxMax.AsVector.ToNormalBasedVector(flatLineDirection).PositiveZero() +
                              direction + parentSideOffset).AsPoint;
        return CreateSnapLineEntity(startPoint, endPoint, snappingPlane.SnapType, id);
    }

    private static eyeShot.Line? CreateSnapLineEntityForEntity(SnappingOption option)
    {
        var startPoint = option.RefPlane.Plane.Origin;
        var endPoint = option.ComponentPlane.Plane.Origin;
        // The end point takes the start point's coordinate along the normal, so the line stays
        // within the reference plane. For example, with normal X, start (50,0,0) and end
        // (52,30,0), the end becomes (50,30,0).
        var distanceAlongNormal = startPoint.AsVector * option.Normal;
        endPoint = endPoint.SetPoint3DComponentValue(option.Normal, distanceAlongNormal);
        return CreateSnapLineEntity(startPoint, endPoint, option.SnapType, option.Id);
    }

    private static eyeShot.Line CreateSnapLineEntity(geo.Point3D startPoint, geo.Point3D endPoint,
        SnapType snapType,
        string id)
    {
        // The SNAPLINE layer and the Id in EntityData are what RemoveSnapOption and
        // RemoveAllSnapLines match on. Parent lines fall to the yellow default, and Side lines are
        // drawn heavier.
        var line = new eyeShot.Line(startPoint, endPoint)
        {
            Color = snapType switch
            {
                SnapType.Edge => ColorTranslator.FromHtml("#84dfe0"),
                SnapType.Center => ColorTranslator.FromHtml("#b9ff66"),
                SnapType.Side => Color.Magenta,
                _ => Color.Yellow
            },
            ColorMethod = eyeShot.colorMethodType.byEntity,
            LineWeight = snapType == SnapType.Side ? 2 : 1,
            LineWeightMethod = eyeShot.colorMethodType.byEntity,
            LineTypeName = "Dash",
            LineTypeMethod = eyeShot.colorMethodType.byEntity,
            EntityData = id,
            Selectable = false,
            LayerName = "SNAPLINE",
            LineTypeScale = 5
        };
        return line;
    }

    private void RemoveAllSnapLines()
    {
        // A redraw is requested only if lines were removed, but the option list and debug planes
        // are cleared either way.
        if (_eyeShotRendererService.Entities.RemoveAll(x => x.LayerName == "SNAPLINE") > 0)
        {
            _eyeShotRendererService.Invalidate(false);
        }
        _currentSnapOptions.Clear();
        HideSnappingPlanesForDebug();
    }

    private static List<SnappingOption> FilterParallelSnappingOptions(List<SnappingOption> input)
    {
        // Empty and one-item lists are returned as they are.
        if (input.Count < 2)
        {
            return input;
        }

        var filtered = new List<SnappingOption>();
        // Values in one group are aligned - Z or X normal
        filtered.AddRange(input.GroupBy(x =>
        {
            // A negative normal is normalized and negated for the key, so opposite directions
            // share a group. For example, (-1,0,0) and (1,0,0) both group under (1,0,0).
            if (x.Normal.IsNegative())
            {
                var clonedNormal = (geo.Vector3D)x.Normal.Clone();
                clonedNormal.Normalize();
                clonedNormal.Negate();
                return clonedNormal.AsPoint;
            }
            return x.Normal.AsPoint;
        }).SelectMany(group =>
        {
            // Every option tied at the smallest distance is kept, so a group can give more than
            // one option.
            var minDistance = group.Min(x => x.Distance);
            return group.Where(x => x.Distance == minDistance);
        }));

        return filtered;
    }

    private void ApplyManipulatorRotation(List<SnappingOption> newSnappingOptions)
    {
        // Only the first Side option turns the manipulator, and only when the entity owning its
        // reference plane is a metal cabinet.
        var optionForRotation = newSnappingOptions.FirstOrDefault(x => x.SnapType == SnapType.Side);
        if (optionForRotation == null)
        {
            return;
        }
        if (_eyeShotModelerService.ModelerEntities.ById(optionForRotation.RefPlane.EntityId).SubCategory() !=
            ComponentSubCategory.MetalCabinet)
        {
            return;
        }

        var sourceVector = optionForRotation.ComponentPlane.Normal;
        var targetVector = optionForRotation.RefPlane.Normal;

        // The manipulator position is cloned, so it is the rotation center and is not itself
        // changed.
        var startPoint = (geo.Point3D)_eyeShotRendererService.Manipulator.Position.Clone();
        geo.Transformation rotation = GetVectorRotationBetweenVectors(sourceVector, targetVector, startPoint);
        if (rotation.HasRotation)
        {
            // The rotation is multiplied onto the existing manipulator transformation, turning the
            // component's side normal onto the reference side normal.
            _eyeShotRendererService.Manipulator.Transformation *= rotation;
        }
    }

    private static geo.Transformation GetVectorRotationBetweenVectors(geo.Vector3D vectorA, geo.Vector3D vectorB,
        geo.Point3D centerPoint)
    {
        // Both inputs are cloned before normalizing, so the callers' plane normals are not
        // changed.
        vectorA = (geo.Vector3D)vectorA.Clone();
        vectorA.Normalize();
        vectorB = (geo.Vector3D)vectorB.Clone();
        vectorB.Normalize();

        var crossProduct = geo.Vector3D.Cross(vectorA, vectorB);
        var dotProduct = vectorA * vectorB;
        // The dot product is clamped to [-1, 1], so rounding cannot push Acos outside its domain
        // and give NaN. For example, A=(1,0,0) and B=(0,1,0) give a dot of 0, an angle of 90 and
        // an axis of (0,0,1).
        var angle = geo.Utility.RadToDeg(Math.Acos(double.Clamp(dotProduct, -1.0, 1.0)));

        // A near-zero cross product means the vectors are parallel or opposite, so it gives no
        // usable rotation axis.
        if (crossProduct.Length < 1e-10)
        {
            // Same direction gives the identity transformation.
            if (dotProduct > 0)
            {
                // Vectors are parallel
                return new geo.Transformation();
            }

            // Vectors are anti-parallel - need 180 degree rotation
            angle = 180;

            // We need to find an arbitrary perpendicular axis for 180 rotation
            crossProduct = Math.Abs(vectorA.X) < 0.9
                ? geo.Vector3D.Cross(vectorA, geo.Vector3D.AxisX)
                : geo.Vector3D.Cross(vectorA, geo.Vector3D.AxisY);
        }

        // Any perpendicular axis works for 180 degrees. The X axis is used unless A is almost
        // along X, where the cross product would be tiny; for A=(1,0,0), crossing with Y gives
        // (0,0,1).
        crossProduct.Normalize();
        return geo.Transformation.CreateRotation(geo.Utility.DegToRad(angle), crossProduct, centerPoint);
    }

    private void ShowSnappingPlanesForDebug()
    {
        // Debug lines are drawn only while the flag is on.
        if (!_showEntitySnappingPlanes)
        {
            return;
        }
        // Old debug lines are cleared before the dragged entity's current planes are drawn again.
        HideSnappingPlanesForDebug();
        foreach (var entityPlane in _entitySnappingPlanes.Where(x => x.EntityId == _entityForSnapping!.Id()))
        {
            var line = CreateSnappingPlaneEntityOnParent(entityPlane);
            if (line != null)
            {
                _eyeShotRendererService.Entities.Add(line);
            }
        }
        _eyeShotRendererService.Invalidate(false);
    }

    private eyeShot.Line? CreateSnappingPlaneEntityOnParent(SnappingPlane snappingPlane, geo.Point3D? origin = null)
    {
        var viewDirection = CurrentViewOrientation.ToVector3D();
        // The whole scene box is used here instead of a parent box; the minimum or maximum is
        // taken by the sign of the view direction, then pushed 100 further along it.
        var parentSideOffset = (viewDirection.IsNegative()
            ? _eyeShotRendererService.Entities.BoxMin
            : _eyeShotRendererService.Entities.BoxMax).AsVector.ToNormalBasedVector(viewDirection) + viewDirection * SnapLineVisualOffset;
        // The plane's current origin is used, so the debug line follows the moved plane.
        var direction = (origin ?? snappingPlane.Origin).AsVector.ToNormalBasedVector(snappingPlane.Plane.Equation).PositiveZero();
        // Find direction
        var directions = new List<geo.Vector3D> { geo.Vector3D.AxisX, geo.Vector3D.AxisY };
        // The axes are not transformed here, so the debug line runs along world X or Y.
        directions.ForEach(x => x.NormalizePositive());
        var searchingDirection = (geo.Vector3D)snappingPlane.Plane.Equation.Clone();
        searchingDirection.NormalizePositive();
        directions.Reduce(x => x == searchingDirection);
        var flatLineDirection = directions.First().PositiveZero();
        var startPoint = (_eyeShotRendererService.Entities.BoxMin.AsVector.ToNormalBasedVector(flatLineDirection).PositiveZero() + 
                               direction + parentSideOffset).AsPoint;
        var endPoint = (_eyeShotRendererService.Entities.BoxMax.AsVector.ToNormalBasedVector(flatLineDirection).PositiveZero() +
                             direction + parentSideOffset).AsPoint;
        return CreateSnappingPlaneLineEntity(startPoint, endPoint, snappingPlane.Id);
    }

    private static eyeShot.Line CreateSnappingPlaneLineEntity(geo.Point3D startPoint, geo.Point3D endPoint,
        string id)
    {
        // Debug lines go on the GHOST_ENTITIES layer, so they are kept apart from SNAPLINE lines.
        var line = new eyeShot.Line(startPoint, endPoint)
        {
            Color = Color.LightGreen,
            ColorMethod = eyeShot.colorMethodType.byEntity,
            LineWeight = 2,
            LineWeightMethod = eyeShot.colorMethodType.byEntity,
            LineTypeName = "Dash",
            LineTypeMethod = eyeShot.colorMethodType.byEntity,
            EntityData = id,
            Selectable = false,
            LayerName = "GHOST_ENTITIES",
            LineTypeScale = 5
        };
        return line;
    }

    private void HideSnappingPlanesForDebug()
    {
        // Every entity on the GHOST_ENTITIES layer is removed, whatever added it; a redraw is
        // requested only if any was removed.
        if (_eyeShotRendererService.Entities.RemoveAll(x => x.LayerName == "GHOST_ENTITIES") > 0)
        {
            _eyeShotRendererService.Invalidate(false);
        }
    }
}
