/*
 * Adds, removes, rotates, mirrors, exchanges and re-centres hardware parts on a case model held by
 * the modeler service, and keeps the surrounding geometry consistent after each change. In 3D mode
 * every edit is followed at once by panel booleans, extrusion cuts, a fire-and-forget padding
 * recalculation and alignment to the closest parent. In 2D mode edited parts are instead lifted
 * along the edit view and their ids kept in _raisedEntitiesFor2D, and the booleans are deferred.
 * ApplyEntityDepthOffsets starts such a session by storing the edit view, and
 * AlignRaisedEntitiesOnClosestParent ends it by dropping the parts back and cutting. Piano hinges
 * are resized to the free span between neighbouring parts, and braces hidden under hinged braces
 * or braced corners are kept as clones so later exchanges can restore them.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using AsyncAwaitBestPractices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services
{
    public partial class HardwareService : EntityInteractableBase, IHardwareService, IPickStateAware
    {
        #region Constructor And Fields
        private readonly IEyeShotModelerService _eyeshotModelerService;
        private readonly IPanelService _panelService;
        private readonly IPaddingService _paddingService;
        private readonly IExtrusionService _extrusionService;
        private readonly IPickStateService _pickStateService;
        private readonly IDocumentManagerService _documentManagerService;
        private readonly INavigationService _navigationService;
        private readonly IMirrorService _mirrorService;
        private readonly EyeShotRendererService _eyeShotRendererService;
        /// <summary>
        /// View being edited in 2D; set by ApplyEntityDepthOffsets, used as the lift direction in
        /// RaiseEntityFor2D and for the extrusion cut in AlignRaisedEntitiesOnClosestParent, which
        /// resets it to CaseView.None.
        /// </summary>
        private CaseView _editView;
        /// <summary>
        /// Set by MirrorAsyncInternal when a mirror plane equals the edit view's plane; because it
        /// is OR-assigned it stays true across several mirrors until
        /// AlignRaisedEntitiesOnClosestParent also cuts the opposite view and clears it.
        /// </summary>
        private bool _executeMirrorViewBooleanOperation;
        private readonly ConstructionSettings _constructionSettings;
        /// <summary>
        /// Ids of entities already lifted for 2D editing; RaiseEntityFor2D skips ids in here so a
        /// part is never lifted twice, and UndoRaisedEntityFor2D removes an id only when
        /// realignment succeeds.
        /// </summary>
        private readonly HashSet<string> _raisedEntitiesFor2D = [];
        /// <summary>
        /// Pairs a hinged brace id with a clone of the brace it hid, so ExchangeBrace can re-add
        /// that brace when the hinged brace is swapped for an ordinary one.
        /// </summary>
        private readonly List<HingedBrace> _placedHingedBraces = [];
        /// <summary>
        /// Pairs a braced corner id with a clone of the brace it hid; ExchangeInternalAsync
        /// restores that brace when the corner is exchanged, and
        /// HideOverlappingBraceForBracedCorners prunes records whose corner is gone.
        /// </summary>
        private readonly List<RemovedBrace> _removedBracesByBracedCorners = [];

        /// <summary>
        /// Subscribes to pick-state, view-visibility and settings-saved events; these handlers are
        /// registered for the lifetime of the service and are never unsubscribed here.
        /// </summary>
        public HardwareService(
            IEyeShotModelerService eyeshotModelerService,
            ICaseComponentService caseComponentService,
            IPanelService panelService,
            IPaddingService paddingService,
            IExtrusionService extrusionService,
            IPickStateService pickStateService,
            IDocumentManagerService documentManagerService,
            INavigationService navigationService,
            IMirrorService mirrorService,
            EyeShotRendererService eyeShotRendererService,
            IEnumerable<ISettings> settings,
            ISettingsManager settingsManager) : base(caseComponentService)
        {
            _eyeshotModelerService = eyeshotModelerService;
            _panelService = panelService;
            _paddingService = paddingService;
            _extrusionService = extrusionService;
            _pickStateService = pickStateService;
            _mirrorService = mirrorService;
            _documentManagerService = documentManagerService;
            _navigationService = navigationService;
            ConfigurePickstate();
            _eyeShotRendererService = eyeShotRendererService;
            _eyeShotRendererService.VisibleViewOrientationsChanged += EyeShotRendererService_VisibleViewOrientationsChanged;
            // Construction settings supply the piano hinge end spacing and the auto-hide flag for
            // braces under braced corners.
            _constructionSettings = settings.GetByTypeOrDefault<ConstructionSettings>();
            settingsManager.SettingsSaved += SettingsSavedHandler;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Selectability depends on which views are visible, so it is recomputed on a visibility
        /// change, but only while the materials or hardware page is open.
        /// </summary>
        private void EyeShotRendererService_VisibleViewOrientationsChanged(object sender, VisibleViewOrientationsChangedEventArgs e)
        {
            var navigationItemId = _navigationService.CurrentNavigationItemId;

            if (navigationItemId == NavigationIds.NavMaterials || navigationItemId == NavigationIds.NavHardware)
                SetSelectables();
        }

        /// <summary>
        /// Nothing is resized without an open document, and only a change to the piano hinge end
        /// spacing matters; calling ResizePianoHingesByEntity with no id lets both of its filters
        /// fall away, so every auto-sized piano hinge is refitted.
        /// </summary>
        private void SettingsSavedHandler(object sender, SettingsSavedEventArgs e)
        {
            if (_documentManagerService.ActiveDocument is null)
                return;

            if (e.ChangedSettings.ContainsKey(nameof(ConstructionSettings.PianoHingeLeftRightSpacing)))
                ResizePianoHingesByEntity();
        }

        /// <summary>
        /// Parentless add: panels are the only allowed parent category, and afterwards the part is
        /// lifted (only in 2D mode) and shifted off any identical part at the same spot.
        /// </summary>
        protected override async Task<Entity> AddInternalAsync(CaseComponent caseComponent)
        {
            var addEntityArgs = new AddEntityArgs 
            { 
                CaseComponent = caseComponent, 
                AllowedParentCategories = [ComponentCategory.Panel] 
            };

            var newEntity = await _eyeshotModelerService.AddEntityAsync(addEntityArgs);
            RaiseEntityFor2D(newEntity);
            AddAllreadyAddedOffset(newEntity);
            return newEntity;
        }

        /// <summary>
        /// Places a component on a given parent at a 2D point, then snaps, resizes affected piano
        /// hinges, keeps it inside the model bounds and either lifts it (2D) or runs the booleans
        /// and cuts (3D) before anchors, fasteners and selectability are refreshed.
        /// </summary>
        protected override async Task<Entity> AddInternalAsync(CaseComponent caseComponent, string parentId, Point2D insertionPointOnParent)
        {
            if (caseComponent is null)
                return null;

            // The normalised parent id is used both for the lookup and as the ParentReference of
            // the new part.
            parentId = parentId.OriginalId();

            var parentEntity = ModelerEntities.GetEntityById(parentId);

            if (parentEntity is null)
                return null;

            // The new part joins the parent's display group.
            caseComponent.DisplayGroup = parentEntity.DisplayGroup();

            // For a rotated parent the point is turned by the parent's angle about -Z; for 90
            // degrees, (10, 0) becomes (0, -10).
            if (parentEntity.RotationAngle() != 0)
            {
                var rotation = Transformation.CreateRotation(Utility.DegToRad(parentEntity.RotationAngle()), Vector3D.AxisMinusZ);
                insertionPointOnParent.TransformBy(rotation);
            }

            var addEntityArgs = new AddEntityArgs
            {
                CaseComponent = caseComponent,
                ParentReference = parentId,
                InsertionPointOnParent = new Point3D(insertionPointOnParent.X, insertionPointOnParent.Y, 0)
            };

            // On an extrusion parent only the X of the insertion point is kept; Y is forced to 0.
            if (parentEntity.Category() == ComponentCategory.Extrusion)
                addEntityArgs.InsertionPointOnParent.Y = 0;

            var entity = await _eyeshotModelerService.AddEntityAsync(addEntityArgs);
            var newEntityId = entity.Id();
            // Snapping can remove the part and add it again under the same id (slam latch case),
            // so the entity is looked up again by id instead of reusing the old reference.
            bool parentHasSnapping = await SnapEntityByParentSnapping(newEntityId);

            if (parentHasSnapping)
                entity = ModelerEntities.ById(newEntityId);

            // The new id is passed so only hinges relevant to the new part are refitted: the part
            // itself if it is a piano hinge, otherwise hinges in its related views.
            ResizePianoHingesByEntity(newEntityId);

            // Parts restricted to angle extrusions are not pushed back inside the panel and
            // extrusion bounds.
            if (!entity.AllowedParents().OnlyAngleExtrusions)
                CorrectHardwarePositionAfterAddingOutsideModelBounding(entity);

            // Any piano hinge that now intersects the new part is refitted around it.
            ResizeOverlappingPianoHinges(entity);

            // In 2D the part is only lifted; booleans, cuts and paddings wait until
            // AlignRaisedEntitiesOnClosestParent.
            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
            {
                RaiseEntityFor2D(entity);
            }
            else
            {
                _panelService.BooleanPanelsForEntity(newEntityId, false);
                _extrusionService.CutExtrusionsForEntity(newEntityId);
                _paddingService.RecalculatePaddings().SafeFireAndForget();
                _eyeshotModelerService.AlignEntityToClosestParent(newEntityId);
            }

            // Anchors, fastener visibility and model fasteners are updated in both modes, and
            // selectables last so the new part is included.
            _eyeshotModelerService.SetAnchors(newEntityId);
            _extrusionService.SetExtrusionFastenersVisibility();
            await _eyeshotModelerService.UpdateModelFasteners();
            SetSelectables();
            return entity;
        }

        /// <summary>
        /// Removes a part and then re-runs booleans and cuts for whatever it had affected; returns
        /// false without any cleanup when the modeler removed nothing.
        /// </summary>
        protected override Task<bool> RemoveInternalAsync(Entity entity)
        {
            // All intersection queries run before removal, while the part's geometry is still in
            // the model.
            var intersectingBracesWithToolshape = _eyeshotModelerService.GetIntersectingEntitiesWithToolshape(entity as BlockReference);
            // When the part touches entities that carry a toolshape, the panels to re-boolean are
            // taken from those entities; otherwise from the part itself.
            var intersectingPanelIds = intersectingBracesWithToolshape.Count != 0
                ? _panelService.GetIntersectingPanelIds(intersectingBracesWithToolshape)
                : _panelService.GetIntersectingPanelIds(entity as BlockReference);

            var overlappingExtrusionIds = new List<string>();

            // Extrusions are re-cut only if the part has a toolshape itself or touches one;
            // otherwise the list stays empty.
            if (entity.HasToolshape() || intersectingBracesWithToolshape.Any())
                overlappingExtrusionIds = _extrusionService.GetOverlappingExtrusionIds(entity as BlockReference);

            if (_eyeshotModelerService.RemoveEntity(entity.Id()) == 0)
                return Task.FromResult(false);

            // The id is forgotten as lifted, and piano hinges sharing the part's views are
            // refitted into the freed space.
            _raisedEntitiesFor2D.Remove(entity.Id());
            ResizePianoHingesByEntity(entity.Id());

            // In 2D only a lid base triggers an immediate re-boolean and a cut of its parent
            // extrusion; other removals are left to the later 2D realignment.
            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
            {
                if (entity.SubCategory() == ComponentSubCategory.LidBase)
                {
                    _panelService.BooleanPanels(intersectingPanelIds, false);
                    _extrusionService.CutExtrusion(entity.ParentReference());
                }

                return Task.FromResult(true);
            }

            _panelService.BooleanPanels(intersectingPanelIds, false);
            _extrusionService.CutExtrusions(overlappingExtrusionIds);
            _extrusionService.SetExtrusionFastenersVisibility();
            _paddingService.RecalculatePaddings().SafeFireAndForget();
            // A removal in 3D is recorded against the template as a removed component on the
            // materials page.
            _documentManagerService.UpdateAlteredTemplateComponent(entity.CaseComponent(), NavigationIds.NavMaterials, AlteredTemplateComponentAction.Remove);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Turns a part one step, doubled when both it and its parent snap to a parent and reversed
        /// on a back face: for 90 requested under both conditions the turn is -180.
        /// </summary>
        protected override async Task<bool> RotateInternalAsync(Entity entity, double angle)
        {
            if (entity.HasParentSnapping())
            {
                var parent = ModelerEntities.ById(entity.ParentReference());

                if (parent is not null && parent.HasParentSnapping())
                    angle *= 2;
            }

            if (entity.CaseComponent().DefaultParentFace == ParentFace.BackFace)
                angle *= -1;

            // Panels and toolshape entities are gathered before the turn so areas the part leaves
            // are re-booleaned as well as those it enters.
            var intersectingBracesWithToolshape = _eyeshotModelerService.GetIntersectingEntitiesWithToolshape(entity as BlockReference);
            var intersectingPanelIds = _panelService.GetIntersectingPanelIds(intersectingBracesWithToolshape);
            intersectingPanelIds.AddRange(_panelService.GetIntersectingPanelIds(entity as BlockReference));

            var vectorRotation = entity.DefaultVectorRotation(angle);
            _eyeshotModelerService.RotateEntityIncremental(entity as BlockReference, vectorRotation.Angle, vectorRotation.Vector3D);
            ResizePianoHingesByEntity(entity.Id());

            // In 2D only the turn and hinge refit happen; the cuts wait for the 2D realignment.
            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
                return true;

            // Toolshape entities found after the turn are merged with those found before and
            // de-duplicated by id.
            intersectingBracesWithToolshape.AddRange(_eyeshotModelerService.GetIntersectingEntitiesWithToolshape(entity as BlockReference));
            intersectingBracesWithToolshape = [.. intersectingBracesWithToolshape.DistinctBy((x) => x.Id())];

            // A part overlapping an extrusion whose id contains "LIDBASE_EXTRUSION" is cut as
            // well, alongside the toolshape entities.
            if (_extrusionService.GetOverlappingExtrusionIds(entity as BlockReference).Any((x) => x.Contains("LIDBASE_EXTRUSION")))
                intersectingBracesWithToolshape.Add(entity as BlockReference);

            foreach (var brace in intersectingBracesWithToolshape)
                _extrusionService.CutExtrusionsForEntity(brace.Id());

            // Panels touched by any of those entities join the list, which is then de-duplicated
            // before one boolean pass.
            intersectingPanelIds.AddRange(_panelService.GetIntersectingPanelIds(intersectingBracesWithToolshape));
            intersectingPanelIds = [.. intersectingPanelIds.Distinct()];
            _panelService.BooleanPanels(intersectingPanelIds, false);
            _eyeshotModelerService.AlignEntityToClosestParent(entity.Id());
            _extrusionService.SetExtrusionFastenersVisibility();
            _documentManagerService.UpdateAlteredTemplateComponent(entity.CaseComponent(), NavigationIds.NavMaterials, AlteredTemplateComponentAction.Update);
            return true;
        }

        /// <summary>
        /// Applies a mirror option, treats the copy like a new part (offset, snap, anchors, hinge
        /// refit, lift or booleans) and returns the copy's id, or null when the mirror service
        /// produced nothing.
        /// </summary>
        protected override async Task<string> MirrorAsyncInternal(string entityId, MirrorOption mirrorOption)
        {
            var entity = ModelerEntities.ById(entityId);
            var newEntity = await _mirrorService.ApplyMirrorOption(mirrorOption);

            if (newEntity is null)
                return null;

            var newEntityId = newEntity.Id();
            // A mirror across the edit view's own plane means the opposite view must also be cut
            // when the 2D session ends.
            _executeMirrorViewBooleanOperation |= _editView.AsPlane() == mirrorOption.MirrorPlane;
            AddAllreadyAddedOffset(newEntity);
            await SnapEntityByParentSnapping(newEntityId);

            // A mirrored piano hinge whose source was sized by hand gets the source's length on X
            // instead of being fitted automatically.
            if (newEntity.SubCategory() == ComponentSubCategory.PianoHinge && !entity.AutoSizeAndPosition())
            {
                var size = new Size3D(entity.CaseComponent().Size.X, 0, 0);
                ResizeEntity(newEntityId, size);
                _eyeshotModelerService.ResetAutoSizeAndPosition(newEntityId);
            }

            _eyeshotModelerService.SetAnchors(newEntityId);
            ResizePianoHingesByEntity(newEntityId);

            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
            {
                RaiseEntityFor2D(newEntity);
            }
            else
            {
                _panelService.BooleanPanelsForEntity(newEntityId, false);
                _extrusionService.CutExtrusionsForEntity(newEntityId);
                _paddingService.RecalculatePaddings().SafeFireAndForget();
                _eyeshotModelerService.AlignEntityToClosestParent(newEntityId);
            }

            _extrusionService.SetExtrusionFastenersVisibility();
            return newEntityId;
        }

        /// <summary>
        /// Swaps a part for another component; braces are swapped in place, other parts are removed
        /// and re-added or, for template parts, re-added under the same id.
        /// </summary>
        protected override async Task<Entity> ExchangeInternalAsync(Entity entity, string newComponentId)
        {
            if (entity.SubCategory() is ComponentSubCategory.Brace or ComponentSubCategory.HingedBrace)
            {
                var newBrace = await ExchangeBrace(entity as BlockReference, newComponentId);
                // After a brace swap, a pair of hinged braces may be turned until they face
                // opposite ways.
                await TryToAlignMultipleHingedBraces();
                return newBrace;
            }

            if (entity.SubCategory() == ComponentSubCategory.BracedCorner)
            {
                // Exchanging a braced corner first brings back the brace it had hidden and drops
                // that record.
                var bracedCornerRemoved = _removedBracesByBracedCorners.FirstOrDefault(x => x.CornerId == entity.Id());

                if (bracedCornerRemoved is not null)
                {
                    await RestoreBrace(bracedCornerRemoved.Brace);
                    _removedBracesByBracedCorners.Remove(bracedCornerRemoved);
                }
            }

            // Template parts keep their id (passed as Id below) and skip the removal; other parts
            // are removed fully, with booleans and cuts, and the new one gets a fresh id.
            var componentHasParentReference = entity.IsTemplateComponent();

            if (!componentHasParentReference)
            {
                await RemoveInternalAsync(entity);
            }
            else
            {
                // A template part only has its 2D lift undone before being replaced.
                UndoRaisedEntityFor2D(entity.Id());
            }

            var newEntityArgs = new AddEntityArgs
            {
                Id = componentHasParentReference ? entity.Id() : null,
                ComponentId = newComponentId,
                ParentReference = entity.ParentReference(),
                Transformation = (entity as BlockReference).Transformation,
                Selectable = entity.Selectable,
                ParentFace = entity.CaseComponent().DefaultParentFace
            };

            // Returns null when the modeler could not create the new component; the old
            // non-template part has already been removed at this point.
            var newEntity = await _eyeshotModelerService.AddEntityAsync(newEntityArgs);

            if (newEntity is null)
                return null;

            var newEntityId = newEntity.Id();

            if (!componentHasParentReference)
                CorrectHardwarePositionAfterAddingOutsideModelBounding(newEntity);

            _eyeshotModelerService.AlignEntityToClosestParent(newEntityId);
            // Rotation, template flag, deletable, auto-size flag and visibility are carried over
            // from the old part.
            newEntity.CaseComponent().Rotation = entity.CaseComponent().Rotation;
            newEntity.CaseComponent().IsTemplateComponent = componentHasParentReference;
            newEntity.CaseComponent().Deletable = entity.Deletable();
            newEntity.CaseComponent().AutoSizeAndPosition = entity.AutoSizeAndPosition();
            newEntity.Visible = entity.Visible;
            // The old id is used here; for template parts it is also the new part's id.
            ResizePianoHingesByEntity(entity.Id());
            _eyeshotModelerService.SetAnchors(newEntityId);

            // Booleans, cuts and the 2D lift run only for non-template parts.
            if (!componentHasParentReference)
            {
                if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
                {
                    RaiseEntityFor2D(newEntity);
                }
                else
                {
                    _panelService.BooleanPanelsForEntity(newEntityId, false);
                    _extrusionService.CutExtrusionsForEntity(newEntityId);
                    _paddingService.RecalculatePaddings().SafeFireAndForget();
                }
            }

            _documentManagerService.UpdateAlteredTemplateComponent(newEntity.CaseComponent(), NavigationIds.NavMaterials, AlteredTemplateComponentAction.Update);
            // Every exchange ends by re-orienting stackable corners and re-checking braces under
            // braced corners.
            AutoRotateStackableCorners();
            HideOverlappingBraceForBracedCorners();
            return newEntity;
        }

        /// <summary>
        /// Moves a part so its centre lines up with its parent's centre along one axis; returns
        /// false when the part or its parent is missing.
        /// </summary>
        protected override async Task<bool> CenterOnParentAsync(string entityId, Orientation orientation)
        {
            var entity = _eyeshotModelerService.ModelerEntities.ById(entityId);

            if (entity is null)
                return false;

            var parent = _eyeshotModelerService.ModelerEntities.ById(entity.ParentReference());

            if (parent is null)
                return false;

            var entityPosition = entity.InsertionPoint2D();
            var newPosition = entityPosition.Clone() as Point2D;
            var parentOrientation = parent.GetOrientation();
            var parentCenterPosition = parent.Center2D();

            // The axis moved depends on both orientations: a horizontal request on a horizontal
            // parent, or a vertical request on a vertical parent, changes X; the mixed cases
            // change Y. For a part at (40, 15), a horizontal parent centred at (100, 20) and a
            // horizontal request, the target is (100, 15) and the move is (60, 0).
            if (orientation == Orientation.Horizontal)
            {
                if (parentOrientation == Orientation.Horizontal)
                    newPosition.X = parentCenterPosition.X;
                else
                    newPosition.Y = parentCenterPosition.Y;
            }
            else
            {
                if (parentOrientation == Orientation.Horizontal)
                    newPosition.Y = parentCenterPosition.Y;
                else
                    newPosition.X = parentCenterPosition.X;
            }

            var offset2D = new Vector2D(entityPosition, newPosition);
            // The 2D offset is mapped into 3D through the part's view orientation.
            _eyeshotModelerService.MoveEntity(entityId, offset2D.ToVector3D(entity.ViewOrientation()), false);
            _eyeshotModelerService.SetAnchors(entityId);
            // If centring lands on an identical part, the stacking offset pushes this one aside.
            AddAllreadyAddedOffset(entity);

            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
                return true;

            var intersectingPanels = _panelService.GetIntersectingPanelIds(entity as BlockReference);
            _panelService.BooleanPanels(intersectingPanels, false);
            _extrusionService.CutExtrusionsForEntity(entity.Id());
            _extrusionService.SetExtrusionFastenersVisibility();
            _paddingService.RecalculatePaddings().SafeFireAndForget();
            return true;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Looks up the part and calls ExchangeInternalAsync directly; an unknown id does nothing.
        /// </summary>
        public async Task ExchangeHardware(string entityId, string newCode)
        {
            var existingEntity = ModelerEntities.ById(entityId);

            if (existingEntity is not null)
                await ExchangeInternalAsync(existingEntity, newCode);
        }

        /// <summary>
        /// Ends a 2D editing session: drops lifted parts back onto their closest parent, then
        /// booleans all panels and cuts the edit view's extrusions (and the opposite view's after a
        /// mirror across the edit plane).
        /// </summary>
        public async Task<bool> AlignRaisedEntitiesOnClosestParent()
        {
            // With nothing lifted, no booleans or cuts run and the edit view and mirror flag are
            // left as they are.
            if (_raisedEntitiesFor2D.Count == 0)
                return true;

            foreach (var entityId in _raisedEntitiesFor2D)
                UndoRaisedEntityFor2D(entityId);

            _panelService.BooleanPanels(false);
            // The cut must run before _editView is reset below, since it reads the edit view.
            _extrusionService.CutExtrusions(_editView);

            if (_executeMirrorViewBooleanOperation)
                _extrusionService.CutExtrusions(_editView.OppositeView());

            _paddingService.RecalculatePaddings().SafeFireAndForget();
            _editView = CaseView.None;
            _executeMirrorViewBooleanOperation = false;
            _extrusionService.SetExtrusionFastenersVisibility();
            return await Task.FromResult(true);
        }

        /// <summary>
        /// Starts 2D editing of one view: remembers the view, lifts its movable non-handle parts
        /// toward the viewer and shows the original panels and extrusions of that view.
        /// </summary>
        public void ApplyEntityDepthOffsets(CaseView viewOrientation)
        {
            _editView = viewOrientation;
            // Ids from any previous session are forgotten here without moving those parts back.
            _raisedEntitiesFor2D.Clear();

            var entities = new List<Entity>();

            entities.AddRange(ModelerEntities
                .Where(x => x.Category() != ComponentCategory.Handle)
                .ByRelatedView(viewOrientation)
                .ByMovable());

            foreach (var entity in entities)
            {
                // Lid bases are not lifted; their extrusions are cut instead.
                if (entity.SubCategory() == ComponentSubCategory.LidBase)
                    _extrusionService.CutExtrusionsForEntity(entity.Id());
                else
                    RaiseEntityFor2D(entity);
            }

            _panelService.SetOriginalPanelsVisibility(viewOrientation, true);
            _extrusionService.SetOriginalExtrusionVisibility(viewOrientation, true);
        }

        /// <summary>
        /// Moves a part so its snapping plane meets its parent's; returns false when the part is
        /// not a block reference, either snapping plane is missing, the parent is missing or the
        /// plane pair is not a valid snapping option.
        /// </summary>
        public async Task<bool> SnapEntityByParentSnapping(string entityId)
        {
            if (ModelerEntities.ById(entityId) is not BlockReference entity)
                return false;

            var entitySnappingPlane = entity.ParentSnappingPlane();

            if (entitySnappingPlane is null)
                return false;

            if (ModelerEntities.ById(entity.ParentReference()) is not BlockReference parent)
                return false;

            var parentSnappingPlane = parent.ParentSnappingPlane();

            if (parentSnappingPlane is null)
                return false;

            // On a slam latch strike the latch is turned to the strike, re-parented to whatever a
            // ray trace finds, re-added from a clone built with the same id and turned again
            // against the strike; this path always returns true.
            if (parent.SubCategory() == ComponentSubCategory.SlamLatchStrike)
            {
                RotateSlamLatch(entityId);

                if (parent.SubCategory() == ComponentSubCategory.SlamLatchStrike)
                {
                    var newParent = _eyeshotModelerService.FindParentByRayTrace(entity);
                    // The insertion point is expressed relative to the new parent's transformation
                    // and flattened to 2D with CaseView.None.
                    var relativeInsertionPoint = entity.InsertionPoint().ToRelativeInsertionPointOnParent(newParent.Transformation);
                    var point2dInsertion = relativeInsertionPoint.ToPoint2D(CaseView.None);

                    var addEntityArgs = new AddEntityArgs 
                    { 
                        CaseComponent = entity.CaseComponent().CloneWithReference(entityId), 
                        ParentReference = newParent.Id(),
                        InsertionPointOnParent = new Point3D(point2dInsertion.X, point2dInsertion.Y, 0)
                    };

                    _eyeshotModelerService.RemoveEntity(entityId);
                    await _eyeshotModelerService.AddEntityAsync(addEntityArgs);
                    // The strike's id is passed so the second turn aligns to the strike's normal,
                    // not to the new parent's.
                    RotateSlamLatch(entityId, parent.Id());
                }

                return true;
            }

            if (!entitySnappingPlane.IsValidParentSnappingOption(parentSnappingPlane))
                return false;

            // The delta between the two planes is applied as a plain move, and anchors are updated
            // for the new spot.
            var snappingOption = new SnappingOption(entitySnappingPlane, parentSnappingPlane);
            var snappingDelta = snappingOption.SnappingDelta();
            _eyeshotModelerService.MoveEntity(entityId, snappingDelta, false);
            _eyeshotModelerService.SetAnchors(entityId);
            return true;
        }

        /// <summary>
        /// Turns a part about its own centre so its snapping normal matches its parent's (or the
        /// given parent's), then moves it onto the parent plane; when no turn is needed its stored
        /// VectorRotation is cleared.
        /// </summary>
        private void RotateSlamLatch(string entityId, string parentId = null)
        {
            if (ModelerEntities.ById(entityId) is not BlockReference entity)
                return;

            var entitySnappingPlane = entity.ParentSnappingPlane();

            if (entitySnappingPlane is null)
                return;

            if (ModelerEntities.ById(parentId ?? entity.ParentReference()) is not BlockReference parent)
                return;

            var parentSnappingPlane = parent.ParentSnappingPlane();

            if (parentSnappingPlane is null)
                return;

            var vectorRotation = GetVectorRotationBetweenVectors(entitySnappingPlane.Normal, parentSnappingPlane.Normal);

            if (vectorRotation.IsRotation)
            {
                var rotation = Transformation.CreateRotation(Utility.DegToRad(vectorRotation.Angle), 
                                                             vectorRotation.Vector3D, 
                                                             entity.Center());

                _eyeshotModelerService.TransformEntity(entityId, rotation);
                // The snapping plane is turned with the part so the following delta is measured
                // from its new position.
                entitySnappingPlane.Transform(rotation);
                var snappingOption = new SnappingOption(entitySnappingPlane, parentSnappingPlane);
                var snappingDelta = snappingOption.SnappingDelta();
                _eyeshotModelerService.MoveEntity(entityId, snappingDelta, false);
                return;
            }
             
            entity.CaseComponent().VectorRotation = null;
        }

        /// <summary>
        /// Gives the axis and angle in degrees turning A onto B, or an empty VectorRotation when
        /// they already point the same way.
        /// </summary>
        private static VectorRotation GetVectorRotationBetweenVectors(Vector3D vectorA, Vector3D vectorB)
        {
            // Both vectors are cloned before normalising so the callers' vectors keep their
            // length.
            vectorA = vectorA.Clone() as Vector3D;
            vectorA.Normalize();
            vectorB = vectorB.Clone() as Vector3D;
            vectorB.Normalize();
            var cross = Vector3D.Cross(vectorA, vectorB);
            var dot = vectorA * vectorB;
            // The dot product is clamped to [-1, 1] so rounding cannot push Acos outside its
            // domain.
            var angle = Utility.RadToDeg(Math.Acos(Math.Clamp(dot, -1.0, 1.0)));

            // A near-zero cross product means the vectors are parallel: same direction needs no
            // turn; opposite needs 180 degrees about any perpendicular axis, taken from X unless A
            // lies almost along X. For A = (1, 0, 0) and B = (-1, 0, 0) the axis is A x Y = (0, 0,
            // 1). For A = (0, 0, 1) and B = (1, 0, 0) the cross is (0, 1, 0) and the angle 90.
            if (cross.Length < 1e-10)
            {
                if (dot > 0)
                    return new VectorRotation();

                angle = 180;
                cross = Math.Abs(vectorA.X) < 0.9 
                    ? Vector3D.Cross(vectorA, Vector3D.AxisX) 
                    : Vector3D.Cross(vectorA, Vector3D.AxisY);
            }

            cross.Normalize();
            return new VectorRotation(cross, angle);
        }

        /// <summary>
        /// Re-snaps every non-extrusion part that has a parent snapping plane, one at a time.
        /// </summary>
        public async Task AutoAlignAllHardwareOnSplit()
        {
            var entitiesToAlign = ModelerEntities.Where(x => x.HasParentSnapping())
                .Where(x => x.Category() != ComponentCategory.Extrusion)
                .Ids()
                .ToList();

            // The ids are copied before the loop because snapping can remove and re-add parts.
            var entitiesToAlignCopy = new List<string>(entitiesToAlign.Count);
            entitiesToAlignCopy.AddRange(entitiesToAlign);

            foreach (var entityId in entitiesToAlignCopy)
            {
                await SnapEntityByParentSnapping(entityId);
            }
        }

        /// <summary>
        /// Mirrors a whole view: user-added parts on the opposite view are removed first so the
        /// mirror does not stack copies, then each mirrored part gets anchors and hinge refits,
        /// followed by a full panel boolean and a cut of the opposite view.
        /// </summary>
        public async Task<bool> MirrorViewAsync(CaseView viewOrientation)
        {
            // Remove user added entities on the opposite view
            var panelIdsWithFlippedDirection = ModelerEntities
                .UserAddedEntities()
                .Where(x => x.RelatedViewOrientations().Contains(viewOrientation.OppositeView()))
                .Ids()
                .ToList();

            foreach (var panelId in panelIdsWithFlippedDirection)
                await RemoveAsync(panelId);

            // Mirror the view, the result holds the mirrored entities
            var mirroredEntities = await _mirrorService.MirrorView(viewOrientation);

            foreach (var entityId in mirroredEntities.Ids())
            {
                _eyeshotModelerService.SetAnchors(entityId);
                ResizePianoHingesByEntity(entityId);
            }

            // Cut overlapping components
            _panelService.BooleanPanels(false);
            _extrusionService.CutExtrusions(viewOrientation.OppositeView());
            _paddingService.RecalculatePaddings().SafeFireAndForget();
            return true;
        }

        /// <summary>
        /// Turns brace corners and hinged brace corners about their own (1, 1, -1) diagonal in 120
        /// degree steps; a 120 degree turn about that diagonal cycles the three local axes, so
        /// three steps return a corner to where it started.
        /// </summary>
        public void AutoRotateStackableCorners()
        {
            var corners = ModelerEntities.BySubCategories(ComponentSubCategory.BraceCorner, ComponentSubCategory.HingedBraceCorner).Cast<BlockReference>().ToList();
            var rotationAngle = 120.0;

            foreach (var corner in corners)
            {
                // Directions are rounded to one decimal so the equality tests below tolerate small
                // numeric noise.
                var cornerDirection = corner.Direction(Vector3D.AxisZ).Round(1);
                var cornerRotationVector = new Vector3D(1, 1, -1);
                cornerRotationVector.TransformBy(corner.Transformation);

                if (corner.SubCategory() == ComponentSubCategory.HingedBraceCorner)
                {
                    // A hinged corner is turned once, and only while its Z direction lies in the
                    // XY plane (Z is 0); at a current rotation of 90 or 270 the turn goes the
                    // other way.
                    if (cornerDirection.Z == 0)
                    {
                        var currentCornerRotation = corner.RotationAngle();
                        var shouldFlipRotationAngle = currentCornerRotation == 90 || currentCornerRotation == 270;

                        var hingedRotationAngle = rotationAngle;

                        if (shouldFlipRotationAngle)
                            hingedRotationAngle *= -1;

                        var rotation = Transformation.CreateRotation(Utility.DegToRad(hingedRotationAngle), cornerRotationVector, corner.InsertionPoint);
                        corner.TransformBy(rotation);
                    }
                }
                else
                {
                    var parentDirection = (ModelerEntities.ById(corner.ParentReference()) as BlockReference).Direction(Vector3D.AxisZ).Round(1);

                    // A brace corner is turned up to twice, until its Z direction matches its
                    // parent's; after the second turn it is not checked again.
                    if (parentDirection != cornerDirection)
                    {
                        var rotation = Transformation.CreateRotation(Utility.DegToRad(rotationAngle), cornerRotationVector, corner.InsertionPoint);
                        corner.TransformBy(rotation);
                        var checkCornerDirection = corner.Direction(Vector3D.AxisZ).Round(1);

                        if (parentDirection != checkCornerDirection)
                        {
                            rotation = Transformation.CreateRotation(Utility.DegToRad(rotationAngle), cornerRotationVector, corner.InsertionPoint);
                            corner.TransformBy(rotation);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the hinged brace records from scratch: earlier records are dropped and each
        /// hinged brace hides at most one overlapping brace.
        /// </summary>
        public void HideOverlappingBracesForHingedBraces()
        {
            _placedHingedBraces.Clear();

            foreach (var hingedBrace in ModelerEntities.BySubCategory(ComponentSubCategory.HingedBrace))
            {
                HideOverlappingBrace(hingedBrace);
            }
        }

        /// <summary>
        /// Sets an explicit length (size.X) without auto-fitting; there is no subcategory check,
        /// and a length of 0 falls back to automatic fitting.
        /// </summary>
        public void ResizeEntity(string entityId, Size3D size)
        {
            var entity = ModelerEntities.GetEntityById(entityId);

            if (entity is not null)
                ResizeAndPositionPianoHinge(entity, size.X);
        }

        /// <summary>
        /// Only an auto-sized piano hinge is refitted; anything else returns silently.
        /// </summary>
        public void AutoSizeHardware(string entityId)
        {
            var entity = ModelerEntities.GetEntityById(entityId);

            if (entity is null)
                return;

            if (entity.SubCategory() != ComponentSubCategory.PianoHinge)
                return;

            if (!entity.AutoSizeAndPosition())
                return;

            ResizeAndPositionPianoHinge(entity);
        }

        /// <summary>
        /// Refits auto-sized piano hinges: only the given part if it is one, hinges whose view is
        /// among the given part's related views otherwise, and all of them when no part is found.
        /// </summary>
        public void ResizePianoHingesByEntity(string entityId = null)
        {
            var entity = ModelerEntities.ById(entityId);

            var hardware = ModelerEntities
                .BySubCategory(ComponentSubCategory.PianoHinge)
                .Where(x => x.AutoSizeAndPosition());

            foreach (var piano in hardware.WhereIf(entity is not null && entity.SubCategory() == ComponentSubCategory.PianoHinge, (x) => x.Id() == entity.Id())
                .WhereIf(entity is not null && entity.SubCategory() != ComponentSubCategory.PianoHinge, (x) => entity.RelatedViewOrientations().Contains(x.ViewOrientation()))
                .ToList())
            {
                ResizeAndPositionPianoHinge(piano);
            }
        }

        /// <summary>
        /// Records for corners no longer in the model are dropped on each call. A brace is removed when it crosses
        /// a braced corner and its Y axis equals the corner's -Z axis.
        /// </summary>
        public void HideOverlappingBraceForBracedCorners()
        {
            // Records of deleted corners are pruned even when auto-hiding is off.
            _removedBracesByBracedCorners.RemoveAll(x => ModelerEntities.ById(x.CornerId) is null);

            if (!_constructionSettings.AutoHideBracesForOverlappingBracedCorners)
                return;

            foreach (var braceCorner in ModelerEntities.BySubCategory(ComponentSubCategory.BracedCorner))
            {
                // Only a Brace whose Y direction exactly equals the corner's -Z direction counts;
                // a corner hides at most one brace per call.
                var braceToRemove = _eyeshotModelerService.GetIntersectingEntities(braceCorner as BlockReference)
                    .Where(x => x.Direction(Vector3D.AxisY) == braceCorner.Direction(Vector3D.AxisMinusZ))
                    .FirstOrDefault(x => x.SubCategory() == ComponentSubCategory.Brace);

                if (braceToRemove is null)
                    continue;

                // A detached clone is kept so RestoreBrace can re-add the brace with its id and
                // transformation.
                var brace = braceToRemove.CloneWithEntityData<BlockReference>();
                // A brace hidden again, e.g. after a reassembly, replaces the older record for its corner.
                _removedBracesByBracedCorners.RemoveAll(x => x.CornerId == braceCorner.Id());
                _removedBracesByBracedCorners.Add(new RemovedBrace(braceCorner.Id(), brace));
                _eyeshotModelerService.RemoveEntity(braceToRemove.Id());
            }
        }

        /// <summary>
        /// Hardware covers every category except extrusion, panel, core, pad and handle.
        /// </summary>
        protected override void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories)
        {
            var excludedCategories = new List<ComponentCategory>
            {
                ComponentCategory.Extrusion,
                ComponentCategory.Panel,
                ComponentCategory.Core,
                ComponentCategory.Pad,
                ComponentCategory.Handle
            };

            affectedCategories.AddRange(Enum.GetValues<ComponentCategory>().Where(item => !excludedCategories.Contains(item)));
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Lifts a part toward the viewer by its depth (Size.Z rounded) along the edit view's
        /// vector, once per id and only in 2D mode; a depth of 12.4 lifts it by 12.
        /// </summary>
        private void RaiseEntityFor2D(Entity entity)
        {
            if (_eyeShotRendererService.ScreenMode != ScreenMode.ScreenMode2D || _raisedEntitiesFor2D.Contains(entity.Id()))
                return;

            var insertionDirection = _editView.ToVector3D();
            var raiseOffset = Math.Round(entity.CaseComponent().Size.Z) * insertionDirection;
            _eyeshotModelerService.MoveEntity(entity.Id(), raiseOffset);
            _raisedEntitiesFor2D.Add(entity.Id());
        }

        /// <summary>
        /// Finds the first step of 3 at which no other part with the same component id in the same
        /// view has its centre within 1 of this centre shifted by (step, step), then moves the part
        /// by that step along X only. With copies at the centre and at +3/+3 the step becomes 6.
        /// </summary>
        private void AddAllreadyAddedOffset(Entity entity)
        {
            var offset = 0;
            var continueChecking = true;

            while (continueChecking)
            {
                var newCenter = new Point2D(entity.Center2D().X + offset, entity.Center2D().Y + offset);

                continueChecking = ModelerEntities.ByView(entity.ViewOrientation())
                    .Any(x => !x.Id().Equals(entity.Id())
                        && x.ComponentId().Equals(entity.ComponentId())
                        && (Math.Abs(x.Center2D().X - newCenter.X) < 1 && Math.Abs(x.Center2D().Y - newCenter.Y) < 1));

                if (continueChecking)
                    offset += 3;
            }

            if (offset == 0)
                return;

            var offset3d = new Vector2D(offset, 0).ToVector3D(entity.ViewOrientation());
            _eyeshotModelerService.MoveEntity(entity.Id(), offset3d);
            _eyeshotModelerService.SetAnchors(entity.Id());
        }

        /// <summary>
        /// Writes the absolute components into the caller's vector, then returns the first of the
        /// view's vectors that differs from it, or null if none does.
        /// </summary>
        private static Vector3D GetSnappingVector(CaseView viewOrientation, Vector3D direction)
        {
            direction.X = Math.Abs(direction.X);
            direction.Y = Math.Abs(direction.Y);
            direction.Z = Math.Abs(direction.Z);

            var collisionVector = viewOrientation.Vectors().FirstOrDefault(x => x != direction);
            return collisionVector;
        }

        /// <summary>
        /// Pushes a part back inside the 2D bounds of all panels and extrusions in its view; a part
        /// larger than the model on an axis is not moved on that axis.
        /// </summary>
        private void CorrectHardwarePositionAfterAddingOutsideModelBounding(Entity entity)
        {
            var modelBounding2D = _eyeshotModelerService.ModelerEntities
                .ByCategories(ComponentCategory.Panel, ComponentCategory.Extrusion)
                .Bounding2D(entity.ViewOrientation());

            var bounding2D = entity.Bounding2D(entity.ViewOrientation());

            // With the model spanning 0 to 500 and the part 490 to 520, the right edge sticks out
            // and the X offset is -20.
            var xOffset = bounding2D.Left < modelBounding2D.Left && bounding2D.Right > modelBounding2D.Right
                ? 0
                : bounding2D.Left < modelBounding2D.Left
                    ? modelBounding2D.Left - bounding2D.Left
                    : bounding2D.Right > modelBounding2D.Right
                        ? modelBounding2D.Right - bounding2D.Right
                        : 0;


            // Here Top is the larger coordinate: a part below Bottom moves up, one above Top moves
            // down.
            var yOffset = bounding2D.Top > modelBounding2D.Top && bounding2D.Bottom < modelBounding2D.Bottom
                ? 0
                : bounding2D.Bottom < modelBounding2D.Bottom
                    ? modelBounding2D.Bottom - bounding2D.Bottom
                    : bounding2D.Top > modelBounding2D.Top
                        ? modelBounding2D.Top - bounding2D.Top
                        : 0;

            if (xOffset == 0 && yOffset == 0)
                return;

            var offset3d = new Vector2D(xOffset, yOffset).ToVector3D(entity.ViewOrientation());
            _eyeshotModelerService.MoveEntity(entity.Id(), offset3d);
            _eyeshotModelerService.SetAnchors(entity.Id());
        }

        /// <summary>
        /// A failed realignment keeps the id in the set, so a later call can try again.
        /// </summary>
        private void UndoRaisedEntityFor2D(string entityId)
        {
            if (_raisedEntitiesFor2D.Contains(entityId))
            {
                if (_eyeshotModelerService.AlignEntityToClosestParent(entityId))
                {
                    _eyeshotModelerService.SetAnchors(entityId);
                    _raisedEntitiesFor2D.Remove(entityId);
                }
            }
        }

        /// <summary>
        /// User-added parts passed through Reduce with a test for extrusion, handle, pad or core.
        /// </summary>
        private List<Entity> GetSelectableEntities()
        {
            var selectable = ModelerEntities
                .UserAddedEntities()
                .Reduce((x) => x.Category() is ComponentCategory.Extrusion or ComponentCategory.Handle or ComponentCategory.Pad or ComponentCategory.Core)
                .ToList();

            return selectable;
        }

        /// <summary>
        /// Re-adds a brace under the same id with a new component (or the same one when none is
        /// given), folding any stored VectorRotation into its transformation.
        /// </summary>
        private async Task<Entity> ExchangeBrace(BlockReference brace, string newComponentId = null)
        {
            var transformation = brace.Transformation;

            if (brace.CaseComponent().VectorRotation is { } vectorRotation)
                transformation *= Transformation.CreateRotation(Utility.DegToRad(vectorRotation.Angle), vectorRotation.Vector3D);

            var parameters = new AddEntityArgs
            {
                Id = brace.Id(),
                ComponentId = newComponentId ?? brace.ComponentId(),
                ParentReference = brace.ParentReference(),
                Transformation = transformation,
                Selectable = true
            };

            var newBrace = await _eyeshotModelerService.AddEntityAsync(parameters);

            if (newBrace is null)
                return null;

            newBrace.CaseComponent().IsTemplateComponent = true;
            newBrace.CaseComponent().RotationInY = brace.CaseComponent().RotationInY;
            newBrace.Visible = brace.Visible;
            newBrace.CaseComponent().Deletable = brace.Deletable();

            // A brace that differs from the document's "BraceCode" parameter is recorded as an
            // altered template part; going back to that code removes the record.
            if (newBrace.ComponentId() != _documentManagerService.GetParameterValue<string>("BraceCode"))
                _documentManagerService.UpdateAlteredTemplateComponent(newBrace.CaseComponent(), NavigationIds.NavMaterials, AlteredTemplateComponentAction.Update);
            else
                _documentManagerService.RemoveAlteredTemplateComponent(newBrace.Id());

            // A new hinged brace hides the brace it overlaps; replacing a hinged brace with an
            // ordinary one brings back the brace it had hidden, re-added with its own component
            // id.
            if (newBrace.SubCategory() == ComponentSubCategory.HingedBrace)
            {
                HideOverlappingBrace(newBrace);
            }
            else if (brace.SubCategory() == ComponentSubCategory.HingedBrace)
            {
                var placedHingedBrace = _placedHingedBraces.FirstOrDefault(x => x.HingedBraceId == brace.Id());

                if (placedHingedBrace is not null)
                {
                    await ExchangeBrace(placedHingedBrace.RemovedBrace);
                    _placedHingedBraces.Remove(placedHingedBrace);
                }
            }

            return newBrace;
        }

        /// <summary>
        /// Like ExchangeBrace with the same component id, but with no altered-template bookkeeping
        /// and no hiding.
        /// </summary>
        private async Task<Entity> RestoreBrace(BlockReference brace)
        {
            var transformation = brace.Transformation;

            if (brace.CaseComponent().VectorRotation is { } vectorRotation)
                transformation *= Transformation.CreateRotation(Utility.DegToRad(vectorRotation.Angle), vectorRotation.Vector3D);

            var parameters = new AddEntityArgs
            {
                Id = brace.Id(),
                ComponentId = brace.ComponentId(),
                ParentReference = brace.ParentReference(),
                Transformation = transformation,
                Selectable = true
            };

            var newBrace = await _eyeshotModelerService.AddEntityAsync(parameters);

            if (newBrace is null)
                return null;

            newBrace.CaseComponent().IsTemplateComponent = true;
            newBrace.CaseComponent().RotationInY = brace.CaseComponent().RotationInY;
            newBrace.Visible = brace.Visible;
            newBrace.CaseComponent().Deletable = brace.Deletable();
            return newBrace;
        }

        /// <summary>
        /// Refits a piano hinge: the size is restored and any 2D lift undone first, so measuring
        /// and moving happen on the parent plane. The hinge is then resized to the given length or
        /// to the free span minus the end spacing at both ends, and lifted again in 2D.
        /// </summary>
        private void ResizeAndPositionPianoHinge(Entity entity, double length = 0)
        {
            _eyeshotModelerService.RestoreEntitySize(entity.Id());
            UndoRaisedEntityFor2D(entity.Id());
            Segment3D segment = null;

            if (length == 0)
            {
                segment = GetNonIntersectingSegment(entity);
                // A free span of 300 with an end spacing of 15 gives a length of 270.
                length = segment.Length - 2 * _constructionSettings.PianoHingeLeftRightSpacing;
            }

            var patternDistance = GetPianoHingePatternDistance(entity);
            var offset = GetPianoHingeTrimmingOffset(length, patternDistance);
            _eyeshotModelerService.ResizeEntity(entity.Id(), length, offset);

            // Only an auto-fitted hinge is re-centred, on the midpoint of its free span.
            if (segment is not null)
            {
                var pianoOffset = new Vector3D(entity.InsertionPoint(), segment.MidPoint);
                _eyeshotModelerService.MoveEntity(entity.Id(), pianoOffset);
            }

            if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
            {
                RaiseEntityFor2D(entity);
            }
            else
            {
                _eyeshotModelerService.SetAnchors(entity.Id());
            }
        }

        /// <summary>
        /// Returns 0 or half a fastener pitch, whichever puts the hinge's middle clear of a
        /// fastener by more than the 10 unit margin. With length 290 and pitch 40 the middle is at
        /// 145, 145 % 40 = 25 lies in 10..30, and the result is 20. With length 250 the remainder
        /// is 5, within plus or minus 10, so the result is 0.
        /// </summary>
        private static double GetPianoHingeTrimmingOffset(double length, double patternSize)
        {
            var insertionPoint = length * 0.5;
            var spacing = 10.0;

            // Hinges shorter than one pitch plus twice the margin always take half a pitch; with
            // pitch 40 that is any length below 60.
            if (length < patternSize + 2 * spacing)
                return patternSize / 2;

            var offset = insertionPoint % patternSize;
            var lowerBound = patternSize / 2 - spacing;
            var upperBound = patternSize / 2 + spacing;

            if (offset.InRange(lowerBound, upperBound))
                return patternSize / 2;

            lowerBound = -spacing;
            upperBound = +spacing;

            if (offset == 0 || offset.InRange(lowerBound, upperBound))
                return 0;

            // Otherwise the two remainders are compared. With length 250 and pitch 100 the middle
            // is 125, offsetLow 75 is at least offsetHigh 25, and the result is 50.
            var offsetLow = (insertionPoint - patternSize / 2) % patternSize;
            var offsetHigh = (insertionPoint) % patternSize;

            if (offsetLow >= offsetHigh)
                return patternSize / 2;

            return 0;
        }

        /// <summary>
        /// Fastener pitch: the gap between the first two distinct X centres of the block's
        /// FASTENER-layer entities, for example 12 and 52 give 40; with fewer than two the pitch is
        /// 0.
        /// </summary>
        private double GetPianoHingePatternDistance(Entity entity)
        {
            var fastenerPositions = ((BlockReference)entity).GetEntities(ModelerBlocks)
                .ByLayerName("FASTENER")
                .Select(x => x.Center(true).X)
                .Distinct()
                .Take(2);

            if (fastenerPositions.Count() != 2)
                return 0;

            return Math.Abs(fastenerPositions.Last() - fastenerPositions.First());
        }

        /// <summary>
        /// Removes the first Brace or HingedBrace that intersects the given brace and records a
        /// clone of it against the brace's id.
        /// </summary>
        private void HideOverlappingBrace(Entity brace)
        {
            var overlappingComponent = _eyeshotModelerService.GetIntersectingEntities(brace as BlockReference)
                .FirstOrDefault(x => x.SubCategory() is ComponentSubCategory.Brace or ComponentSubCategory.HingedBrace);

            if (overlappingComponent is not null)
            {
                var overlappingBrace = overlappingComponent.CloneWithEntityData<BlockReference>();
                _placedHingedBraces.Add(new HingedBrace(brace.Id(), overlappingBrace));
                _eyeshotModelerService.RemoveEntity(overlappingComponent.Id());
            }
        }

        /// <summary>
        /// Acts only when exactly two hinged braces exist: unless their Z directions are already
        /// opposite, it turns the last one, then the first one, for up to two rounds (four turns)
        /// and stops as soon as they oppose.
        /// </summary>
        private async Task TryToAlignMultipleHingedBraces()
        {
            var placedHingedBraces = new List<BlockReference>();
            placedHingedBraces.AddRange(ModelerEntities.BySubCategory(ComponentSubCategory.HingedBrace).Cast<BlockReference>());

            if (placedHingedBraces.Count != 2)
                return;

            var leftBrace = placedHingedBraces.First();
            var rightBrace = placedHingedBraces.Last();
            var leftDirection = leftBrace.Direction(Vector3D.AxisZ);
            var rightDirection = rightBrace.Direction(Vector3D.AxisZ);

            if (Vector3D.AreOpposite(leftDirection, rightDirection))
                return;

            for (var i = 0; i < 2; i++)
            {
                // Angle 0 is passed, so each turn's size comes from DefaultVectorRotation(0)
                // inside RotateInternalAsync.
                await RotateInternalAsync(rightBrace, 0);
                rightDirection = rightBrace.Direction(Vector3D.AxisZ);

                if (Vector3D.AreOpposite(leftDirection, rightDirection))
                    return;

                await RotateInternalAsync(leftBrace, 0);
                leftDirection = leftBrace.Direction(Vector3D.AxisZ);

                if (Vector3D.AreOpposite(leftDirection, rightDirection))
                    return;
            }
        }

        private record HingedBrace(string HingedBraceId, BlockReference RemovedBrace);

        private record RemovedBrace(string CornerId, BlockReference Brace);

        /// <summary>
        /// Finds the free span along a piano hinge's own X axis between the nearest overlapping
        /// parts on either side of its insertion point.
        /// </summary>
        private Segment3D GetNonIntersectingSegment(Entity entity)
        {
            var viewOrientation = entity.ViewOrientation();
            var insertionPoint = entity.InsertionPoint();
            var entityDirection = entity.Direction(Vector3D.AxisX).Abs();
            var point = (insertionPoint.Clone() as Point3D).AsVector;
            var entityBounding2D = entity.Bounding2D();

            // Candidates are original entities in the hinge's view, other than the hinge, whose 2D
            // bounds overlap it, passed through Reduce with a test for extrusions parallel to the
            // hinge.
            var intersectingComponents = ModelerEntities
               .OriginalEntities()
               .Where(x => x.RelatedViewOrientations().Contains(viewOrientation))
               .Where(x => x.Id() != entity.Id())
               .Where(x => x.Bounding2D(viewOrientation).DoOverlap(entityBounding2D))
               .Cast<BlockReference>()
               .Reduce(x => x.Category() == ComponentCategory.Extrusion
                   && Vector3D.AreParallel(x.Direction(Vector3D.AxisX), entity.Direction(Vector3D.AxisX)))
               .ToList();

            var intersectingValues = new List<double>();

            intersectingComponents.ForEach(x =>
            {
                // Each box corner is projected on the absolute hinge direction and rounded to one
                // decimal. For direction (1, 0, 0), insertion X 250 and boxes spanning 0..20 and
                // 480..500, the span runs from 20 to 480.
                intersectingValues.Add((x.BoxMin.AsVector * entityDirection).Round(1));
                intersectingValues.Add((x.BoxMax.AsVector * entityDirection).Round(1));
            });

            var insertionValue = point * entityDirection;

            // Max and Min need at least one value below and one above the insertion value.
            var lowerBound = intersectingValues
                .Where(x => x < insertionValue)
                .Max();

            var upperBound = intersectingValues
                .Where(x => x > insertionValue)
                .Min();

            // An insertion value outside the bounds yields a default Segment3D.
            if (!insertionValue.InRange(lowerBound, upperBound))
                return new Segment3D();

            var pointA = point.SetVector3DComponentValue(entityDirection, lowerBound).AsPoint;
            var pointB = point.SetVector3DComponentValue(entityDirection, upperBound).AsPoint;

            return new Segment3D(pointA, pointB);
        }

        /// <summary>
        /// Refits every piano hinge intersecting the part, whether or not it is auto-sized.
        /// </summary>
        private void ResizeOverlappingPianoHinges(Entity entity)
        {
            var overlappingPianoHinges = _eyeshotModelerService.GetIntersectingEntities(entity as BlockReference)
                .BySubCategory(ComponentSubCategory.PianoHinge);

            foreach (var overlappingPianoHinge in overlappingPianoHinges)
            {
                ResizeAndPositionPianoHinge(overlappingPianoHinge);
            }
        }

        /// <summary>
        /// While a part is picked its allowed parents can be picked; otherwise every part on the materials page and every part
        /// but panels and extrusions on the others. Only parts of a visible view count.
        /// </summary>
        public async void SetSelectables(StringId? navigationItemId = null)
        {
            // With no page given, the current page decides the filter.
            navigationItemId ??= _navigationService.CurrentNavigationItemId;
            var pickStateComponent = await GetPickStateComponent();
            // During a brace pick the component's allowed parents become selectable; otherwise
            // every part with a case component is, minus panels and extrusions away from the
            // materials page.
            var selectableEntities = pickStateComponent is not null
                ? ModelerEntities.ByAllowedParents(pickStateComponent.AllowedParents)
                : ModelerEntities.Where(x => x.CaseComponent() is not null)
                    .WhereIf(navigationItemId != NavigationIds.NavMaterials, x => x.Category() is not (ComponentCategory.Panel or ComponentCategory.Extrusion));

            var viewOrientations = _eyeShotRendererService.VisibleViewOrientations;
            // Only parts related to at least one visible view stay selectable.
            selectableEntities = selectableEntities.Where(x => viewOrientations.Intersect(x.RelatedViewOrientations()).Any());

            _eyeshotModelerService.SetSelectable(selectableEntities.Ids());
            _eyeshotModelerService.RefreshRenderer();
        }

        /// <summary>
        /// Corners that sit only on angle extrusions are aligned on their closest one.
        /// </summary>
        public void AlignAllCornersOnAngleExtrusions()
        {
            foreach (var cornerId in ModelerEntities.ByCategory(ComponentCategory.Corners).Where(x => x.AllowedParents().OnlyAngleExtrusions).Ids())
                _eyeshotModelerService.AlignEntityToClosestParent(cornerId);
        }

        private void ConfigurePickstate()
        {
            _pickStateService.SubscribeEnterPickState(OnEnterPickState);
            _pickStateService.SubscribeExitPickState(OnExitPickState);
        }

        public void OnEnterPickState(PickStateContext context)
        {

        }

        /// <summary>
        /// Yields the picked component only while a pick with the Brace action is active; otherwise
        /// null.
        /// </summary>
        private async Task<CaseComponent> GetPickStateComponent()
        {
            if (_pickStateService.IsActive && _pickStateService.CurrentState.Action == PickStateAction.Brace)
                return await CaseComponentService.GetAsync(_pickStateService.CurrentState.ComponentId);

            return null;
        }

        public void OnExitPickState()
        {

        }
        #endregion
    }
}
