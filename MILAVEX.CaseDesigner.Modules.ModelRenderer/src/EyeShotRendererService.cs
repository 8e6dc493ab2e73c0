/*
 * Wraps an Eyeshot design control behind a service. Once a model is assigned, it subscribes to the
 * control's mouse, key, camera and manipulator events and re-raises them to its own subscribers,
 * selecting the entity under the cursor on mouse down. Entities and blocks pushed in through
 * UpdateEntities, RemoveEntities and the block methods are copied into the control. Each case
 * component's visibility is recomputed from the flag recorded at update, the visible display
 * groups, a panels-only switch and a set of user-hidden ids. It also draws overall dimension lines
 * from the model's bounding box, adds ghost entities on a separate layer to preview mirror, center
 * and rotate moves, switches between 2D and 3D screen modes and works out which case views the
 * camera faces; most members read through the model, so they depend on the Model setter having
 * run.
 */
using MathNet.Numerics;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using Prism.Logging;
using System.Collections.Generic;
using Quaternion = devDept.Geometry.Quaternion;
using MILAVEX.CaseDesigner.Models;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Point = System.Drawing.Point;
using devDept.Eyeshot;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Control.Labels;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using System;
using System.Linq;
using ColorMapType = devDept.Eyeshot.ColorMapType;
using UnitSystem = MILAVEX.CaseDesigner.Core.Units.UnitSystem;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
	/// <summary>
	/// IEyeShotRenderer initializes eyeshotrenderer and sets basic configurations with control properties.
	/// </summary>
	public class EyeShotRendererService : IEyeShotAware
    {
        /// <summary>
        /// Every ghost clone and mirror plane goes on this layer, so HideGhostEntities can remove
        /// them all by layer name and ShowMirrorPlane can leave them out of its bounding box.
        /// </summary>
        private const string GHOST_GEOMETRY_LAYER_NAME = "GHOST_ENTITIES";
        /// <summary>
        /// Tag written into EntityData of each LinearDim built by GetModelDimensionLineEntities.
        /// </summary>
        private const string DIM_ENTITY_DATA_VALUE = "DIM";

        private readonly Prism.Logging.ILogger _logger;
        /// <summary>
        /// Set once by the Model setter; members that use it with ?. do nothing until then.
        /// </summary>
        private IEyeShotRenderer _model;
        /// <summary>
        /// Backing field of SelectedEntity; the ghost methods clone this entity.
        /// </summary>
        private Entity _selectedEntity;
        /// <summary>
        /// Camera saved when the orientation changes while in 3D, with its projection forced to
        /// orthographic; RestoreView reapplies it and keeps it, so repeated restores return to the
        /// same camera.
        /// </summary>
        private Camera? _savedCamera;
        private ScreenMode _screenMode;
        private readonly GeneralSettings _generalSettings;
        /// <summary>
        /// The user's toggle for the outside dimension lines; GetModelDimensionLineEntities copies
        /// it into each line's Visible flag.
        /// </summary>
        private bool _showModelOutsideDimensions;
        /// <summary>
        /// Whether the lines are currently meant to be shown: the toggle ANDed with the caller's
        /// request in SetModelDimensionLinesVisibility.
        /// </summary>
        private bool _modelOutsideDimensionsVisible;
        /// <summary>
        /// Cache of the views the camera faces in 3D; filled lazily by the getter and replaced when
        /// a camera move ends with a different result.
        /// </summary>
        private IList<CaseView> _visibleViewOrientations = new List<CaseView>();
        private readonly IDisplayGroupService _displayGroupService;
        private bool _areComponentsVisible;
        /// <summary>
        /// Visible flag each entity carried when last passed to UpdateEntities, keyed by name;
        /// ShouldEntityByVisible requires this flag to be true.
        /// </summary>
        private readonly Dictionary<string, bool> _modelerEntityVisibility = new();
        /// <summary>
        /// OriginalId values of entities hidden through HideEntity; only
        /// RestoreHiddenEntitiesByUser clears it, so the set outlives display group and case
        /// changes.
        /// </summary>
        private HashSet<string> _userHiddenEntities = new();
        /// <summary>
        /// Unit abbreviation with a leading space, appended to every dimension text, e.g. a width
        /// of 152.347 becomes "152.3" followed by this suffix.
        /// </summary>
        private string _currentDimSuffix = string.Empty;
        /// <summary>
        /// Box the current dimension lines were built from; UpdateModelDimensionlines compares a
        /// fresh box against it to skip rebuilding.
        /// </summary>
        private BoundingBox _modelBoundingBox = new();
		/// <summary>
		/// Id of the entity the current center or rotate ghost was cloned from; HideGhostEntities
		/// restores that entity and resets this to empty.
		/// </summary>
		private string _centerGhostSourceEntityId = string.Empty;
		/// <summary>
		/// Selected state given back to the ghost's source entity in HideGhostEntities; the angle
		/// extrusion and parkway cases in ShowRotateGhostEntity set it to false.
		/// </summary>
		private bool _setOriginalSelected = true;
        private PartInfoTooltip? _tooltip;

        /// <summary>
        /// Null until a model is assigned.
        /// </summary>
        private BlockKeyedCollection? Blocks => _model?.Blocks;

        /// <summary>
        /// Used for getting entities collection
        /// </summary>
        public EntityList Entities => _model?.Entities ?? new EntityList();

        /// <summary>
        /// Used to set the Object Manipulator
        /// </summary>
        public ObjectManipulator? Manipulator => _model?.Manipulator;

        /// <summary>
        /// Used to get the active viewport ( sub viewport )
        /// </summary>
        public Viewport? ActiveViewport => _model?.ActiveViewport;

		/// <summary>
		/// Used for getting the Selection Color
		/// </summary>
		public Color SelectionColor => _model?.SelectionColor ?? Color.Yellow;

		/// <summary>
		/// Initialized eyeshotrenderer 
		/// </summary>
		public IEyeShotModel Model
        {
            // Only the first assignment that yields an IEyeShotRenderer takes effect.
            set
            {
                // Later assignments are ignored, so the control's events are subscribed only once.
                if (_model != null)
                    return;

                // A value that isn't an IEyeShotRenderer leaves _model null, so a later assignment
                // can still succeed.
                _model = value as IEyeShotRenderer;

                if (_model == null) return;

                // The renderer must also be a Design control; the cast throws otherwise, after
                // _model has already been set.
                var model = (Design) _model;
                model.PreviewMouseDown += EyeShotRendererService_MouseDown;
				model.PreviewMouseUp += EyeShotRendererService_MouseUp;
				model.PreviewMouseMove += EyeShotRendererService_MouseMove;
				model.PreviewKeyDown += EyeShotRendererService_KeyDown;
				model.PreviewKeyUp += EyeShotRendererService_KeyUp;
				model.ViewChanged += EyeShotRendererService_ViewChanged;
				model.CameraMoveBegin += Design_CameraMoveBegin;
				model.CameraMoveEnd += Design_CameraMoveEnd;
				model.CameraChanged += Design_CameraChanged;
                model.MouseLeave += Design_MouseLeave;
				model.ObjectManipulator.MouseDown += ObjectManipulator_MouseDown;
				model.ObjectManipulator.MouseDrag += ObjectManipulator_OnDrag;
				model.ObjectManipulator.MouseUp += ObjectManipulator_MouseUp;

				// Raised after all subscriptions so listeners can use the service's members
				// straight away.
				ModelLoadFinished?.Invoke(this, EventArgs.Empty);
            }
        }

		//Methods to handle Mouse Events
		public event EventHandler? ModelLoadFinished;
		/// <summary>
		/// These events re-raise the control's preview events with the original sender and
		/// arguments.
		/// </summary>
		public event EventHandler<KeyEventArgs>? KeyDown;
		public event EventHandler<KeyEventArgs>? KeyUp;
		public event EventHandler<MouseButtonEventArgs>? MouseDown;
		public event EventHandler<MouseEventArgs>? MouseMove;
		public event EventHandler<MouseButtonEventArgs>? MouseUp;
		/// <summary>
		/// Not backed by a control event: raised from the mouse down handler when ClickCount is
		/// above one, before MouseDown.
		/// </summary>
		public event EventHandler<MouseButtonEventArgs>? MouseDoubleClick;

		//Invoke to track EyeShot model after switching camera view.
		public event EventHandler<Workspace.ViewChangedEventArgs>? ViewChanged;
		public event EventHandler<CameraMoveEventArgs>? CameraChanged;
		public event EventHandler<VisibleViewOrientationsChangedEventArgs>? VisibleViewOrientationsChanged;

		public event EventHandler<MouseEventArgs>? MouseLeave;

		public event EventHandler<ObjectManipulatorEventArgs>? ObjectManipulatorStartDragging;

		public event EventHandler<ObjectManipulatorEventArgs>? ObjectManipulatorOnDrag;

		public event EventHandler<ObjectManipulatorEventArgs>? ObjectManipulatorEndDragging;

		/// <summary>
		/// In 2D this is always a one-item list holding the current orientation; in 3D it returns
		/// the cached list, computing it first when the cache is empty.
		/// </summary>
		public IList<CaseView> VisibleViewOrientations { 
            get 
            {
                if (ScreenMode == ScreenMode.ScreenMode2D)
                {
                    return [CurrentViewOrientation];
                }

                if (_visibleViewOrientations.Count == 0)
                {
                    _visibleViewOrientations = GetVisibleViewOrientations();
                }

				return _visibleViewOrientations;
            }
            private set
            {
                _visibleViewOrientations = value;
            }
        }
        public CaseView CurrentViewOrientation
        {
            get => _model?.ViewOrientation ?? default(CaseView);
            // Clears the selection, then in 3D saves the camera before snapping to the new
            // orientation, so RestoreView can later go back to the 3D view.
            set
            {
                ClearSelection();

                if (ScreenMode == ScreenMode.ScreenMode3D)
                {
                    _model?.SaveView(out _savedCamera);
                    _savedCamera.ProjectionMode = projectionType.Orthographic;
                }

                _model?.SetViewOrientation(value, true, false);
                GetVisibleViewOrientations();
            }
        }

        /// <summary>
        /// Does nothing, not even storing the mode, while there is no active viewport.
        /// </summary>
        public ScreenMode ScreenMode
        {
            get => _screenMode;
            set
            {
                if (ActiveViewport == null)
                    return;

				//2d view to 3d view
                if (value == ScreenMode.ScreenMode3D)
                {
					//Enable toolbar and reset the camera
                    ActiveViewport.ToolBar.Buttons.First().Enabled = true;
                    SetCameraEnabled(true);
                    _displayGroupService.ShowToolbar();
                }
                else
                {
                    // Going to 2D: the first toolbar button is disabled, then the camera snaps to
                    // the nearest axis view before zoom fit with a 40 margin, rotation is locked
                    // and the dimension lines are hidden, in that order so the fit happens on the
                    // axis-aligned view.
                    ActiveViewport.ToolBar.Buttons.First().Enabled = false;
                    CurrentViewOrientation = GetClosestViewOrientation();
					//Disable toolbar, constrain the camera to 2d
					_displayGroupService.HideToolbar();


                    this.ZoomFit(40);
                    SetCameraEnabled(false);

                    //Hide the dimension lines
                    SetModelDimensionLinesVisibility(false);
                }
                ClearSelection();
                // Stored only after the switch work, so code run inside the setter still sees the
                // old mode; going from 3D to 2D the CurrentViewOrientation setter therefore still
                // saves the 3D camera.
                _screenMode = value;
            }
        }
        /// <summary>
        /// ClearSelection first drops every Selected flag and any DIMENSION_LINE entities, so only
        /// the given entity ends up selected.
        /// </summary>
        public void SelectEntity(Entity entity)
        {
            this.ClearSelection();
            this.SelectedEntity = entity;
        }

        public Entity? SelectedEntity
        {
            get => _selectedEntity;
            private set
            {
                // Assigning the same reference again leaves flags untouched.
                if (value == _selectedEntity)
                    return;

                //unselect the entity if a new one is selected
                if (_selectedEntity != null)
                    _selectedEntity.Selected = false;

                _selectedEntity = value;

                if (_selectedEntity != null)
                    _selectedEntity.Selected = true;
            }
        }

        #region Event Handlers
        /// <summary>
        /// Reads the unit system from the GeneralSettings object to build the dimension suffix;
        /// SettingsManagerSettingsSaved rereads the unit system from this same object.
        /// </summary>
        public EyeShotRendererService(IEnumerable<ISettings> settings, ISettingsManager settingsManager, IDisplayGroupService displayGroupService)
        {
            _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
            _currentDimSuffix = $" {UnitSets.Length.GetAbbreviation(_generalSettings.UnitSystem)}";

            settingsManager.SettingsSaved += SettingsManagerSettingsSaved;
            _displayGroupService = displayGroupService;
        }
        #endregion

        #region Dimension Lines
        /// <summary>
        /// Sets only the logger, which ZoomFit uses when a fit throws.
        /// </summary>
        public EyeShotRendererService(Prism.Logging.ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns true on every path. Nothing is rebuilt while the lines are meant to be hidden.
        /// </summary>
        public bool UpdateModelDimensionlines()
        {
            //If dimensions shouldn't be visible, no need to update them
            if (!_modelOutsideDimensionsVisible)
                return true;

            // Only visible LinearDims count as existing lines; hidden ones force a rebuild.
            var allDimLines = Entities.Where(x => x is LinearDim && x.Visible).ToList();

            //If there is a dim linee that is visible and the bounding box hasn't changed, no need to update them.
            if (allDimLines.Any() && _modelBoundingBox == CalculateModelBoundingBox(true))
                return true;

            //Remove existing linear dims
            Entities.RemoveAll(x => x is LinearDim);
            //Add the new dimLines
            Entities.AddRange(GetModelDimensionLineEntities(true));
            // Every LinearDim is removed before the three new ones are added, so repeated updates
            // never stack lines.
            Invalidate();

            return true;
        }

        /// <summary>
        /// Created LinearDim entities to use for displaying outside of model dimensions.
        /// </summary>
        /// <param name="onlyVisibleEntities"></param>
        public List<Entity> GetModelDimensionLineEntities(bool onlyVisibleEntities = true)
        {
            //Bounding box of the model ia an AABB ( Axis Aligned Bounding Box )
            var box = CalculateModelBoundingBox(onlyVisibleEntities);

            // A box with zero or non-finite diagonal, as when nothing contributes, yields no lines
            // and leaves _modelBoundingBox unchanged.
            if (box.Size.Diagonal == 0 || !box.Size.Diagonal.IsFinite())
                return new List<Entity>();

            // Corner names run over the min Z face: topLeft is the minimum corner, topRight moves
            // to max X, bottomRight to max X and Y, and bottomLeft is the full maximum corner, so
            // the three lines measure X, Y and Z in turn.
            var topLeft = box.BoxMin;
            var topRight = new Point3D(box.BoxMax.X, box.BoxMin.Y, box.BoxMin.Z);
            var bottomRight = new Point3D(box.BoxMax.X, box.BoxMax.Y, box.BoxMin.Z);
            var bottomLeft = box.BoxMax;

            // Box sizes in model units, converted with ToImperial when the unit system is US,
            // before rounding into the text.
            var widthInMM = box.Size.X;
            var heightInMM = box.Size.Y;
            var thicknessInMM = box.Size.Z;

            if (_generalSettings.UnitSystem == UnitSystem.US)
            {
                widthInMM = UnitSets.Length.ToImperial(widthInMM);
                heightInMM = UnitSets.Length.ToImperial(heightInMM);
                thicknessInMM = UnitSets.Length.ToImperial(thicknessInMM);
            }

            var topPlane = Plane.XY;
            topPlane.Origin = box.BoxMin;

            // Places the X dimension 70 units beyond the minimum Y side of the box.
            var offsetPoint = new Point3D(0, box.BoxMin.Y - 70, box.BoxMin.Z);

            // Text is overridden with the value rounded to one decimal plus the unit suffix; lines
            // are non-selectable and hidden when the user toggle is off.
            var topDimLine = new LinearDim(topPlane, topLeft, topRight, offsetPoint, 30)
            {
                TextOverride = $"{Math.Round(widthInMM, 1)}{_currentDimSuffix}",
                Precision = 1,
                TextColor = DesignerColors.X,
                TextColorMethod = colorMethodType.byEntity,
                Color = DesignerColors.X,
                ColorMethod = colorMethodType.byEntity,
                EntityData = DIM_ENTITY_DATA_VALUE,
                Selectable = false,
                Visible = _showModelOutsideDimensions,
            };

            List<Entity> dimensionLines = new List<Entity>() { topDimLine };

            // The Y dimension sits 70 units past max X on a YX plane at topRight turned 180
            // degrees about Y.
            offsetPoint = new Point3D(box.BoxMax.X + 70, 0, box.BoxMin.Z);
            var sidePlaneHeight = Plane.YX;
            sidePlaneHeight.Origin = topRight;
            sidePlaneHeight.Rotate(Utility.DegToRad(180), Vector3D.AxisY);
            var sideDimLineHeight = new LinearDim(sidePlaneHeight, topRight, bottomRight, offsetPoint, 30)
            {
                TextOverride = $"{Math.Round(heightInMM, 1)}{_currentDimSuffix}",
                Precision = 1,
                TextColor = DesignerColors.Y,
                TextColorMethod = colorMethodType.byEntity,
                Color = DesignerColors.Y,
                ColorMethod = colorMethodType.byEntity,
                EntityData = DIM_ENTITY_DATA_VALUE,
                Selectable = false,
                Visible = _showModelOutsideDimensions,
            };
            dimensionLines.Add(sideDimLineHeight);

            // The Z dimension sits 70 units past max X on a ZX plane at the maximum corner turned
            // 180 degrees about Z.
            offsetPoint = new Point3D(box.BoxMax.X + 70, box.BoxMax.Y, 0);
            var sidePlaneWidth = Plane.ZX;
            sidePlaneWidth.Origin = box.BoxMax;
            sidePlaneWidth.Rotate(Utility.DegToRad(180), Vector3D.AxisZ);
            var sideDimLineWidth = new LinearDim(sidePlaneWidth, bottomRight, bottomLeft, offsetPoint, 30)
            {
                TextOverride = $"{Math.Round(thicknessInMM, 1)}{_currentDimSuffix}",
                Precision = 1,
                TextColor = DesignerColors.Z,
                TextColorMethod = colorMethodType.byEntity,
                Color = DesignerColors.Z,
                ColorMethod = colorMethodType.byEntity,
                EntityData = DIM_ENTITY_DATA_VALUE,
                Selectable = false,
                Visible = _showModelOutsideDimensions,
            };
            dimensionLines.Add(sideDimLineWidth);

            // Recorded so UpdateModelDimensionlines can tell whether the model has changed since
            // these lines were built.
            _modelBoundingBox = new BoundingBox(box.BoxMin, box.BoxMax);
            return dimensionLines;
        }


        /// <summary>
        /// Top sub-category entities add one point each; all other non-LinearDim entities add both
        /// box corners; the result is the box around all those points.
        /// </summary>
        private BoundingBox CalculateModelBoundingBox(bool onlyVisibleEntities)
        {
            var modelBoundingPoints = new List<Point3D>();

			Entities
            .BySubCategory(ComponentSubCategory.Top)
            .WhereIf(onlyVisibleEntities, x => x.Visible)
            .ToList()
            .ForEach(x =>
            {
                // Both box corners are scaled by the absolute Z direction of the entity on either
                // side, in place of its transformation, and the corner farther from the origin is
                // kept.
                var alignment = x.Direction(Vector3D.AxisZ).Abs();
                //Transformation doesn't work for the rim, so a manual transformation is needed
                var boxMin = (alignment * x.BoxMin.AsVector * alignment).AsPoint;
                var boxMax = (alignment * x.BoxMax.AsVector * alignment).AsPoint;
                var boxPoint = boxMin.DistanceTo(Point3D.Origin) > boxMax.DistanceTo(Point3D.Origin) ? boxMin : boxMax;

                modelBoundingPoints.Add(boxPoint);
            });

			//If the generic castings are visible, use that to find the BoundingBox
			modelBoundingPoints.AddRange(Entities.Where(x => x is not LinearDim)
				.WhereIf(onlyVisibleEntities, x => x.Visible)
				.Where(x => x.SubCategory() != ComponentSubCategory.Top)
				.SelectMany(x =>
				{
					return new[]
					{
						x.BoxMin,
						x.BoxMax
					};
				}).ToList());

			Utility.BoundingBox(modelBoundingPoints, out var boundingBoxMin, out var boundingBoxMax);

            return new BoundingBox(boundingBoxMin, boundingBoxMax);
        }


        //Display the dimension of the case, can return true without user set.
        public bool SetModelDimensionLinesVisibility(bool? value = null)
        {
            // A null argument flips the user toggle; a value never changes the toggle and only
            // gates it. Example: toggle on and value false hides the lines, a later value true
            // shows them again; toggle off with value true keeps them hidden.
            if (value == null)
                _showModelOutsideDimensions = !_showModelOutsideDimensions;

            _modelOutsideDimensionsVisible = value == null ? _showModelOutsideDimensions : _showModelOutsideDimensions && value.Value;

            if (_modelOutsideDimensionsVisible)
            {
                UpdateModelDimensionlines();
            }
            else
            {
                // Hiding only clears Visible; the next update sees no visible lines and rebuilds
                // them. Returns true on every path.
                foreach (var dimension in Entities.Where(x => x is LinearDim))
                {
                    dimension.Visible = false;
                }

                Invalidate();
            }

            return true;
        }
        #endregion

        #region Ghosting

        /// <summary>
        /// Show plane used to mirror a case view( 2d ). Used when Panel CutOut and HingedDivider cap types are selected.
        /// </summary>
        /// <param name="plane"></param>
        public void ShowMirrorPlane(Plane plane)
        {
            // A null plane draws nothing.
            if (plane == null)
                return;

            var planeColor = Color.Red;
            //Get the bounding box from the entities, this is the minimum bounding box.
            var caseBoundingBox = Entities.Where(x => x.LayerName != GHOST_GEOMETRY_LAYER_NAME).VisibleOnly().BoundingBox();
            var modelSize = new Size3D(caseBoundingBox.Size.X + 100, caseBoundingBox.Size.Y + 100, caseBoundingBox.Size.Z + 100);

            //Thinner mirror plane
            if (plane.Equation == Plane.YZ.Equation)
            {
                modelSize.X = 0.2;
                planeColor = Color.Red;
            }

            if (plane.Equation == Plane.ZX.Equation)
            {
                modelSize.Y = 0.1;
                planeColor = Color.Green;
            }

            if (plane.Equation == Plane.XY.Equation)
            {
                modelSize.Z = 0.1;
                planeColor = Color.Blue;
            }
            // The box is built from the origin corner, moved back by half its size to centre it on
            // the origin, then moved to the plane's origin.
            var mirrorPlane = Solid.CreateBox(modelSize.X, modelSize.Y, modelSize.Z);

            var translationAmount = new Vector3D(modelSize.X / -2, modelSize.Y / -2, modelSize.Z / -2);
            mirrorPlane.Translate(translationAmount);

            translationAmount = new Vector3D(Point3D.Origin, plane.Origin);
            mirrorPlane.Translate(translationAmount);

            mirrorPlane.LayerName = "GHOST_ENTITIES";
            // Drawn with alpha 70 so the case stays visible through the plane.
            Entities.Add(mirrorPlane, "GHOST_ENTITIES", Color.FromArgb(70, planeColor));

            Invalidate();
        }

        /// <summary>
        /// Show entity that will be used when mirroring the entity.
        /// </summary>
        /// <param name="mirrorOption"></param>
        public void ShowMirrorGhostEntity(MirrorOption mirrorOption)
        {
            // Needs a selected entity and an option; otherwise nothing is drawn.
            if (_selectedEntity == null || mirrorOption == null)
                return;

			// The ghost is marked Selected, so it draws in this color; HideGhostEntities sets the
			// default selection color back.
			_model!.SetSelectionColor(DesignerColors.GhostEntityColor);

			// The selected entity must be a BlockReference or the cast throws.
			var ghostEntity = (BlockReference) _selectedEntity.Clone();
            ghostEntity.LayerName = GHOST_GEOMETRY_LAYER_NAME;
            ghostEntity.Selected = true;

            // Default move: from the current insertion point to the mirrored insertion point.
            var translationV = new Vector3D(_selectedEntity.InsertionPoint(), mirrorOption.MirroredInsertionPoint);
            var transformation = Transformation.CreateTranslation(translationV);

            // Under an angle extrusion or cross hinge parent the translation is replaced by a
            // reflection across the mirror plane.
            var parentObject = GetEntityById(mirrorOption.ParentId);

            //Transverse angles. Transverse fixed angles, Transverse fixed parkways, and transverse fixed double parkways
            if(parentObject.SubCategory().IsAngleExtrusion() || parentObject.SubCategory() == ComponentSubCategory.HMTLCrossHinge)
            {
                //Vertical cross hinges and vertical angle backing panels don't move to center of the angle, moving to the mirrored center of transverse angles is required.
                transformation = Transformation.CreateReflection(mirrorOption.MirrorPlane);
            }
            else
            {
                //Mirroring the ghost object also mirrors the rotation, with a few exceptions.
                //Certain components shouldn't be manually rotated when mirroring.
                //Some objects are mirrored the opposite of their standard configuration. They need to be rotated to appear correctly.
                var forwardDirection = ((BlockReference) _selectedEntity).Direction(Vector3D.AxisY).Round(1);
                if (!Vector3D.AreParallel(forwardDirection, Vector3D.AxisZ))
                {
                    // The move is rounded and normalized so it can be checked for being parallel
                    // to the forward axis.
                    var mirroredPositionVectorNormalized = ((Vector3D)translationV.Clone()).Round(1);
                    //Mirrored position needs to be", relative to the parent. Made so all Z position doesn't need to be zeroed out -- easier for checking and overriding transformations.
                    mirroredPositionVectorNormalized.Normalize();
                    if (Vector3D.AreParallel(forwardDirection, mirroredPositionVectorNormalized))
                    {
                        // When the move runs along the forward axis, a 180 degree turn about the
                        // local minus Z axis through the insertion point is combined with the
                        // translation.
                        var currentUpDirection = ((BlockReference)_selectedEntity).Direction(Vector3D.AxisMinusZ);
                        var rotation = Transformation.CreateRotation(Utility.DegToRad(180), currentUpDirection, _selectedEntity.InsertionPoint());

                        transformation *= rotation;
                    }
                }
            }

			// The original stays in place; only the clone is moved and added.
			ghostEntity.TransformBy(transformation);
			Entities.Add(ghostEntity);
            Invalidate();
        }

		/// <summary>
		/// Used when Transverse Fixed Double Parkway is selected.
		/// </summary>
		/// <param name="centerOrientation"></param>
		public void ShowCenterGhostEntity(Orientation centerOrientation)
        {
            //Clone selected entity
            var parent = GetEntityById(_selectedEntity.ParentReference());

            // No ghost is drawn when the parent can't be found by the selected entity's parent
            // reference.
            if (parent == null)
                return;

            if (_selectedEntity == null)
                return;

			_model!.SetSelectionColor(DesignerColors.GhostEntityColor);

			BlockReference ghostEntity = (BlockReference)_selectedEntity.Clone();

			ghostEntity.LayerName = GHOST_GEOMETRY_LAYER_NAME;
			ghostEntity.Selected = true;

			// Horizontal moves along the entity's local X axis, anything else along its local Y
			// axis.
			var axisToMove = centerOrientation == Orientation.Horizontal ? _selectedEntity.Direction(Vector3D.AxisX)
                : _selectedEntity.Direction(Vector3D.AxisY);

            var parentInsertionPoint = (Point3D)parent.InsertionPoint().Clone();
            var axisMovingTo = (Point3D)_selectedEntity.InsertionPoint().Clone();

			// Each world coordinate where that axis has a nonzero component is taken from the
			// parent's insertion point. Example: local X of (1,0,0), entity at (300,50,0), parent
			// at (500,80,0) gives (500,50,0), a 200 move along X.
			if(axisToMove.X != 0)
            {
                axisMovingTo.X = parentInsertionPoint.X;
            }

            if(axisToMove.Y != 0)
            {
                axisMovingTo.Y = parentInsertionPoint.Y;
            }

            if(axisToMove.Z != 0)
            {
                axisMovingTo.Z = parentInsertionPoint.Z;
            }

            //Move to new position
			var transformation = Transformation.CreateTranslation(new Vector3D(_selectedEntity.InsertionPoint(), axisMovingTo));

			ghostEntity.TransformBy(transformation);
			// The ghost carries the source entity's id in EntityData.
			ghostEntity.EntityData = _selectedEntity.Id();
			Entities.Add(ghostEntity);

            // The source is recorded and deselected so only the ghost shows highlighted until
            // HideGhostEntities restores it.
            _centerGhostSourceEntityId = _selectedEntity.Id();
            _selectedEntity.Selected = false;
			Invalidate();
		}

        /// <summary>
        /// Used when HL handles are selected.
        /// </summary>
        /// <param name="rotationAngle"></param>
		public void ShowRotateGhostEntity(int rotationAngle)
        {
            // Without a selection nothing is drawn.
            if (_selectedEntity == null)
                return;

			_model!.SetSelectionColor(DesignerColors.GhostEntityColor);

			// Default: turn by the given angle about Z through the entity's centre.
			var rotationAxis = Vector3D.AxisZ;

            //Hold the center point for vertical components
            var rotationCenter = _selectedEntity.Center(true); ;

            // Sub-category overrides: backing panels under a MiscPanels parent get 180 degrees,
            // the other backing panels keep the given angle; hinge pins, strap anchors and
            // bulkhead spacers get 120.
            switch (_selectedEntity.SubCategory())
            {
                case ComponentSubCategory.LeftRightRightBackingPanel:
                case ComponentSubCategory.VerticalAngleExtrusionsRightBackingPanel:
                case ComponentSubCategory.ReinforcingGussetBackingPanel:
                case ComponentSubCategory.ValveHolderBackingPanel:
                case ComponentSubCategory.HingeBackingPanel:
					//We need to check if the backing panel is a misc panel type so they don't get the rotation
					var parent = GetEntityById(_selectedEntity.ParentReference());
					if (parent.Category() == ComponentCategory.MiscPanels)
						rotationAngle = 180;

					break;
                case ComponentSubCategory.FlexHinge:    //Hinge pins
                case ComponentSubCategory.LuggageStrapAnchorPlate:  //luggage strap anchors
                case ComponentSubCategory.BulkheadSpacer:
                    rotationAngle = 120;
                    break;
                // These turn 180 degrees about a diagonal axis through the insertion point, and
                // their source is left unselected when the ghost is hidden.
                case ComponentSubCategory.VerticalAngleExtrusion:
                case ComponentSubCategory.TransverseFixedDoubleParkway:
                    //Transverse fixed double parkway and vertical angle extrusion put rotated object inside of itself, no movement after rotating is required.
                    rotationAngle = 180;
                    rotationAxis = new Vector3D(-1, 0, -1);
                    rotationCenter = _selectedEntity.InsertionPoint();
                    _setOriginalSelected = false;
                    break;
                case ComponentSubCategory.HorizontalAngleExtrusion:
                case ComponentSubCategory.TransverseFixedAngle:
                case ComponentSubCategory.TransverseFixedAngleCrossMember:
                case ComponentSubCategory.TransverseFixedParkway:
                    rotationAngle = 180;
                    rotationAxis = new Vector3D(0, 1, -1);
                    rotationCenter = _selectedEntity.InsertionPoint();
                    _setOriginalSelected = false;
                    break;
            }

            // The clone is marked selected so it draws in the ghost selection color.
            BlockReference ghostEntity = (BlockReference)_selectedEntity.Clone();
            ghostEntity.LayerName = GHOST_GEOMETRY_LAYER_NAME;
            ghostEntity.Selected = true;

            // The axis is given in the entity's local frame and mapped to world space by the
            // clone's transformation before rotating.
            rotationAxis.TransformBy(ghostEntity.Transformation);
            ghostEntity.Rotate(Utility.DegToRad(rotationAngle), rotationAxis, rotationCenter);
			Entities.Add(ghostEntity);

			// Source is recorded, deselected and kept visible beside the rotated ghost.
			_centerGhostSourceEntityId = _selectedEntity.Id();
			_selectedEntity.Selected = false;
            _selectedEntity.Visible = true;
            Invalidate();
        }

        /// <summary>
        /// Hide entities used when changing the handle positions.
        /// </summary>
        public void HideGhostEntities()
        {
            // Removes every ghost clone and mirror plane at once.
            Entities.RemoveAll(x => x.LayerName == GHOST_GEOMETRY_LAYER_NAME);

            // The source entity, if one was recorded and still exists, gets back its selection
            // state and visibility.
            var originalObject = GetEntityById(_centerGhostSourceEntityId);
            if (originalObject != null)
            {
                originalObject.Selected = _setOriginalSelected;
                originalObject.Visible = true;
            }

            _centerGhostSourceEntityId = string.Empty;
			_model!.SetSelectionColor(DesignerColors.DefaultSelectionColor);

			Invalidate();
        }
		#endregion

		#region Tooltip Support
		/// <summary>
		/// Placement is relative so the offsets set when showing are measured from the control.
		/// </summary>
		public void CreatePartInfoToolTip(PartInfoTooltip toolTip)
		{
			_tooltip = toolTip;
			_tooltip.Placement = PlacementMode.Relative;
		}

		/// <summary>
		/// Detaching the tooltip from the control keeps it from reopening on hover.
		/// </summary>
		public void HidePartInfoToolTip()
		{
			if (_tooltip == null)
				return;

			_tooltip.IsOpen = false;
			System.Windows.Controls.ToolTipService.SetToolTip((Design)_model, null);
		}

		/// <summary>
		/// Nothing is shown while the camera moves or before a tooltip was created.
		/// </summary>
		public void ShowPartInfoToolTip()
		{
			if (IsCameraMoving) return;
			if (_tooltip == null)
				return;

			// Opens 5 pixels right of and below the mouse, measured within the control.
			_tooltip.PlacementTarget = (UIElement)_model!;
			var positionRelativeToPlacement = Mouse.GetPosition(_tooltip.PlacementTarget);
			_tooltip.HorizontalOffset = positionRelativeToPlacement.X + 5;
			_tooltip.VerticalOffset = positionRelativeToPlacement.Y + 5;

			System.Windows.Controls.ToolTipService.SetToolTip((Design)_model, _tooltip);

			// IsOpen is only set when closed, so repeated calls just move the tooltip.
			if (!_tooltip.IsOpen)
			{
				_tooltip.IsOpen = true;
			}
		}
		#endregion

		#region EyeShot Helpers
		/// <summary>
		/// Does nothing until a camera has been saved by the CurrentViewOrientation setter.
		/// </summary>
		public void RestoreView()
        {
            if (_savedCamera != null)
            {
                _model!.RestoreView(_savedCamera);
                _model.AdjustNearAndFarPlanes();
                _model.Invalidate();
            }
        }
        /// <summary>
        /// Simply returns the normal ActionMode for the model.
        /// </summary>
        /// <returns></returns>
        public actionType ActionMode()
        {
            // Reads straight from the model, so the model must be assigned.
            return _model!.ActionMode;
        }
        /// <summary>
        /// Labels go to the active viewport, so a viewport must exist.
        /// </summary>
        public void AddLabels(List<Label> labels)
        {
            ActiveViewport.Labels.AddRange(labels);
            Invalidate();
        }

        /// <summary>
        /// Clears every entity's Selected flag, not only the tracked one, then drops the tracked
        /// selection and DIMENSION_LINE entities.
        /// </summary>
        public void ClearSelection()
        {
            if(_model == null)
                return;

            foreach (var entity in Entities.Where(x => x.Selected))
                entity.Selected = false;

            this.SelectedEntity = null;
            RemoveDimensionLines();
        }

        /// <summary>
        /// Hides the selected entity from being drawn without affecting the case.
        /// Stored in a list and unaffected when cases/groups are changed.
        /// </summary>
        /// <param name="entityId"></param>
        public void HideEntity(string entityId)
        {
            // An unusable id is ignored; otherwise the id's OriginalId is recorded and only that
            // entity's visibility is recomputed.
            var entities = new EntityList();

            if (entityId.IsUsable())
            {
                var entity = GetEntityById(entityId);

                entities.Add(entity);

                entities.ForEach(x => _userHiddenEntities.Add(x.Id().OriginalId()));
                SetEntityVisibility(entities);
            }
        }

        /// <summary>
        /// Emptying the set and recomputing every entity makes user-hidden entities follow the
        /// other visibility rules again.
        /// </summary>
        public void RestoreHiddenEntitiesByUser()
        {
            _userHiddenEntities.Clear();
            SetEntityVisibility();
        }

        public void ApplyDisplayGroupVisibility()
        {
            SetEntityVisibility();
        }

        /// <summary>
        /// When false only Panels category components can be visible.
        /// </summary>
        public void ToggleShowOnlyPanelsVisibility(bool areComponentsVisible)
        {
            _areComponentsVisible = areComponentsVisible;
            SetEntityVisibility();
        }

        /// <summary>
        /// Only case components count; other hidden entities aren't reported.
        /// </summary>
        public IEnumerable<string> HiddenEntityIds()
        {
            return Entities.Where(x => x.CaseComponent() != null && !x.Visible).Ids();
        }

        public bool AnyUserHiddenEntities => _userHiddenEntities.Any();


        /// <summary>
        /// Sets the visibiliity, both visibility managed by component panel and model tree
        /// </summary>
        /// <param name="entities">The entities to update, defaults to all entities</param>
        private void SetEntityVisibility(EntityList? entities = null)
        {
            // Defaults to all entities. Dimension lines are updated afterwards since the box
            // depends on which entities are visible, and the regen runs synchronously before the
            // redraw.
            foreach (var entity in entities ?? Entities)
            {
                entity.Visible = ShouldEntityByVisible(entity);
            }

            UpdateModelDimensionlines();
            Invalidate(true);
        }

        /// <summary>
        /// Entities that aren't case components keep their current flag.
        /// </summary>
        private bool ShouldEntityByVisible(Entity entity)
        {
            if (entity.CaseComponent() == null)
            {
                return entity.Visible;
            }

            //We should hide the component if it doesn't have any display groups
            var shouldShow = entity.DisplayGroup().Split(';').All(x => _displayGroupService.VisibleGroups.Contains(x));

            //Hide non-panel components if we're not supposed to show components
            var IsVisibleDueComponentVisibility = entity.Category() == ComponentCategory.Panels || _areComponentsVisible;

            // Matching by OriginalId hides every entity sharing that original id.
            var isHiddenByUser = _userHiddenEntities.Contains(entity.Id().OriginalId());
            // All four conditions must hold; the dictionary indexer throws if this entity's id was
            // never recorded.
            return _modelerEntityVisibility[entity.Id()] && shouldShow && IsVisibleDueComponentVisibility && !isHiddenByUser;
        }

        /// <summary>
        /// Needs an active viewport.
        /// </summary>
        public void SetCoordinateSystemIconVisibility(bool value)
        {
            ActiveViewport.CoordinateSystemIcon.Visible = value;
        }

        /// <summary>
        /// Unusable names give null; otherwise the first entity whose Name() matches is returned.
        /// </summary>
        public Entity? GetEntityById(string name)
        {
            if (!name.IsUsable()) return null; 
            return _model.Entities.Find(x => x.Name() == name);
        }

        public Entity GetEntityUnderMouseCursor(MouseEventArgs e, bool selectableOnly = true)
        {
            // The mouse position is converted to a drawing point before the model's hit test,
            // which returns an index into Entities.
            var mousePos = devDept.Graphics.RenderContextUtility.ConvertPoint(_model.GetMousePosition(e));
            var index = _model.GetEntityUnderMouseCursor(mousePos, selectableOnly);

            // When the index doesn't resolve, the default out value is returned.
            _model.Entities.TryGetEntityByIndex(index, out var clickEntity);

            return clickEntity;
        }

        /// <summary>
        /// Index outside the label list, including -1 for no hit, gives null; a label whose
        /// LabelData isn't a ValueLabel also gives null.
        /// </summary>
        public ValueLabel GetLabelUnderMouseCursor(MouseEventArgs e)
        {
            int index = GetLabelIndexUnderMouseCursor(e);

            if (index <= -1 || index >= _model.ActiveViewport.Labels.Count)
            {
                return null;
            }

            return _model.ActiveViewport.Labels[index].LabelData as ValueLabel;
        }

        public Point GetMousePosAsDrawingPoint(MouseEventArgs e)
        {
            return devDept.Graphics.RenderContextUtility.ConvertPoint(_model.GetMousePosition(e));
        }

        /// <summary>
        /// With forceRegen the entities regenerate synchronously before the redraw, so geometry
        /// changes appear in the same frame.
        /// </summary>
        public void Invalidate(bool forceRegen = false)
        {
            if (forceRegen)
                _model?.Entities.Regen(new RegenOptions() { Async = false });

            _model?.Invalidate();
        }

        /// <summary>
        /// Screen point to world, then projected onto the 2D coordinates of the given view.
        /// </summary>
        public Point2D GetClickPoint2D(MouseEventArgs e, CaseView viewOrientation)
        {
            return _model.ScreenToWorld(GetMousePosAsDrawingPoint(e)).ToPoint2D(viewOrientation);
        }

        public void RemoveLabels()
        {
            ActiveViewport?.Labels.Clear();
            Invalidate();
        }

        public Point3D WorldToScreen(Point3D input)
        {
            return _model.WorldToScreen(input);
        }

        /// <summary>
        /// Failures are logged through the optional logger and swallowed.
        /// </summary>
        public void ZoomFit(int margin = 0)
        {
            try
            {
                _model?.ActiveViewport?.ZoomFit(margin);
                Invalidate();
            }
            catch (Exception ex)
            {
				//EyeShot zoom fit doesn't handle zoom to small for some reason.
				_logger?.Log(ex, ("Message", "ZoomFit failed"));
			}
        }

        //For displaying lines
        public void UpdateEntities(IEnumerable<Entity> entities)
        {
            // Nothing is stored before a model is assigned.
            if (_model == null)
                return;

            foreach (var entity in entities)
            {
                try
                {


                // Remove then Add replaces any earlier visibility for this name without a
                // duplicate key error.
                _modelerEntityVisibility.Remove(entity.Name());
                _modelerEntityVisibility.Add(entity.Name(), entity.Visible);

                // Existing entities are matched by a usable Id and replaced in place by a clone,
                // so the service keeps its own copy; the selection is moved to the new copy.
                var index = Entities.FindIndex(x => x.Id().IsUsable() && x.Id().Equals(entity.Id()));

                if (index > -1)
                {
                    Entities[index] = entity.CloneWithEntityData();

                    if (SelectedEntity.Id() == entity.Id())
                    {
                        this.SelectedEntity = Entities[index];
                    }
                }
                else
                {
                    // Entities with no match are appended.
                    Entities.Add(entity.CloneWithEntityData());
                }

                // Visibility of the stored copy is recomputed from the passed entity, combining
                // the recorded flag with groups and user hiding.
                var entityInNew = Entities.Find(x => x.Id().IsUsable() && x.Id().Equals(entity.Id()));

                    if (entityInNew != null)
                    {
                        entityInNew.Visible = ShouldEntityByVisible(entity);
                    }
                }
                catch (Exception ex)
                {
                    // The error is printed and rethrown, so later entities aren't processed and
                    // the final regen doesn't run.
                    Console.WriteLine(ex);
                    throw;
                }
            }

            // One synchronous regen for the whole batch.
            Invalidate(true);
        }

        public void RemoveEntities(string[] entityNames)
        {
            int amountRemoved = 0;

            // Clears the tracked selection when its entity is among those removed; the name's
            // recorded visibility is dropped too.
            foreach (var name in entityNames)
            {
                //Remove the selected object if its being deleted
                if (SelectedEntity.Name().Equals(name))
                {
                    this.SelectedEntity = null;
                }

                amountRemoved += Entities.RemoveAll(x => x?.Name() == name);
                _modelerEntityVisibility.Remove(name);
            }

            // Redraws only when at least one entity was removed.
            if(amountRemoved > 0)
                Invalidate();
        }

        /// <summary>
        /// Drops the blocks whose names are listed, then their recorded visibility entries.
        /// </summary>
        public void RemoveBlocks(IEnumerable<string> blockNames)
        {
            _model.Blocks.Reduce(x => blockNames.Contains(x.Name));

            _model.Invalidate();

            foreach (var blockName in blockNames)
            {
                _modelerEntityVisibility.Remove(blockName);
            }
        }

        /// <summary>
        /// Nothing is stored before a model is assigned.
        /// </summary>
        public void UpdateBlocks(IEnumerable<Block> blocks)
        {
            if (_model == null)
                return;

            foreach (var block in blocks)
            {
                // A clone is added; when a block with that name exists, the clone replaces it at
                // its index.
                if (!Blocks.TryAdd(block.CloneWithEntityData()))
                {
                    Blocks[Blocks.IndexOf(Blocks[block.Name])] = block.CloneWithEntityData();
                }
            }

            Invalidate();
        }
        #endregion

        /// <summary>
        /// Only the viewport's rotate mode is switched; 2D mode passes false.
        /// </summary>
        public void SetCameraEnabled(bool value)
        {
            if (ActiveViewport != null)
                ActiveViewport.Rotate.Enabled = value;
        }

        /// <summary>
        /// Returns the exporter's result; the model must be assigned.
        /// </summary>
        public bool ExportToStepFile(string fileName)
        {
            return _model.Document.ExportToStepFile(fileName);
        }

        private void RemoveDimensionLines()
        {
            // Labels are cleared only when at least one DIMENSION_LINE entity was removed.
            if(Entities.Reduce(x => x.LayerName == "DIMENSION_LINE") > 0)
            {
                RemoveLabels();
            }
        }

        /// <summary>
        /// The suffix is recomputed on every save, and UpdateModelDimensionlines is called only
        /// when it changed.
        /// </summary>
        private void SettingsManagerSettingsSaved(object? sender, SettingsSavedEventArgs e)
        {
            var suffix = $" {UnitSets.Length.GetAbbreviation(_generalSettings.UnitSystem)}";
            if (suffix != _currentDimSuffix)
            {
                _currentDimSuffix = suffix;
                UpdateModelDimensionlines();
            }
        }

        /// <summary>
        /// Returns the index of the first label whose on-screen rectangle contains the mouse, or -1
        /// when none does or the label list isn't usable.
        /// </summary>
        private int GetLabelIndexUnderMouseCursor(MouseEventArgs e)
        {
            var plane = CurrentViewOrientation.AsPlane();

            if (!_model.ActiveViewport.Labels.IsUsable())
            {
                return -1;
            }

            for (var index = 0; index < _model.ActiveViewport.Labels.Count; index++)
            {
                var label = _model.ActiveViewport.Labels[index];

                // Flips the label's Y, measured from the viewport bottom, to a top-down screen Y;
                // e.g. height 600 and label Y 100 gives 500.
                var yCoordinate = (int)(_model.ActiveViewport.Size.Height - label.OnScreenPosition.Y);

                // The label's corners and the mouse are projected onto the current view plane and
                // into that view's 2D coordinates, so the test works in plane units.
                var topLeftMouseCoordinate = ScreenToPlane(new Point((int)label.OnScreenPosition.X - label.Size.Width / 2, yCoordinate + label.Size.Height / 2), plane);
                var bottomRightMouseCoordinate = ScreenToPlane(new Point((int)label.OnScreenPosition.X + label.Size.Width / 2, yCoordinate - label.Size.Height / 2), plane);

                var topLeft = topLeftMouseCoordinate.ToPoint2D(CurrentViewOrientation);
                var bottomRight = bottomRightMouseCoordinate.ToPoint2D(CurrentViewOrientation);


                // Projection can reverse an axis, so the swaps keep topLeft as the minimum on both
                // axes before the containment test.
                if (topLeft.X > bottomRight.X)
                {
                    Utility.Swap(ref topLeft.X, ref bottomRight.X);
                }
                if (topLeft.Y > bottomRight.Y)
                {
                    Utility.Swap(ref topLeft.Y, ref bottomRight.Y);
                }

                var screenPosPoint = ScreenToPlane(GetMousePosAsDrawingPoint(e), plane).ToPoint2D(CurrentViewOrientation);

                if (screenPosPoint.PointInRectangle(topLeft, bottomRight))
                    return index;
            }
            return -1;
        }

        private Point3D ScreenToPlane(Point mousePos, Plane plane)
        {
            _model.ScreenToPlane(mousePos, plane, out var worldPoint);
            return worldPoint;
        }

        #region Private Event Handlers
        /// <summary>
        /// True between camera move begin and end; the tooltip isn't shown meanwhile.
        /// </summary>
        public bool IsCameraMoving { get; private set; }
        private void Design_CameraMoveBegin(object? sender, CameraMoveEventArgs e)
        {
            IsCameraMoving = true;
        }

        /// <summary>
        /// View orientations are checked before the flag is cleared.
        /// </summary>
        private void Design_CameraMoveEnd(object? sender, CameraMoveEventArgs e)
        {
            EyeShotRendererService_CameraMoveEnd();
            IsCameraMoving = false;
        }

        private void Design_CameraChanged(object? sender, CameraMoveEventArgs e)
        {
            CameraChanged?.Invoke(sender, e);
        }
        private void Design_MouseLeave(object? sender, MouseEventArgs e)
        {
            MouseLeave?.Invoke(sender, e);
            HidePartInfoToolTip();
        }

        /// <summary>
        /// Start and drag events carry the selected entity's id and the manipulator's current
        /// transformation.
        /// </summary>
        private void ObjectManipulator_MouseDown(object? sender, ObjectManipulator.ObjectManipulatorEventArgs e)
        {
            ObjectManipulatorStartDragging.Invoke(sender, new ObjectManipulatorEventArgs(_selectedEntity.Id(), Manipulator.Transformation));
        }

		private void ObjectManipulator_OnDrag(object? sender, ObjectManipulator.ObjectManipulatorEventArgs e)
		{
			ObjectManipulatorOnDrag.Invoke(sender, new ObjectManipulatorEventArgs(_selectedEntity.Id(), Manipulator.Transformation));
		}

		private void ObjectManipulator_MouseUp(object? sender, ObjectManipulator.ObjectManipulatorEventArgs e)
		{
		}

		private void EyeShotRendererService_ViewChanged(object? sender, Workspace.ViewChangedEventArgs e)
        {
            ViewChanged?.Invoke(sender, e);
        }

        private void EyeShotRendererService_KeyDown(object? sender, KeyEventArgs e)
        {
            KeyDown?.Invoke(sender, e);
        }

        private void EyeShotRendererService_KeyUp(object? sender, KeyEventArgs e)
        {
            KeyUp?.Invoke(sender, e);
        }

        /// <summary>
        /// A double click raises MouseDoubleClick and then goes on as a normal press.
        /// </summary>
        private void EyeShotRendererService_MouseDown(object? sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount > 1)
            {
                MouseDoubleClick?.Invoke(sender, e);
            }

            // A click on a label leaves the selection as it is but still raises MouseDown.
            var label = GetLabelUnderMouseCursor(e);

            //Don't let the user select something under a label
            if (label != null)
            {
                MouseDown?.Invoke(sender, e);
                return;
            }

            // Clicking empty space sets the selection to null; subscribers to MouseDown see the
            // new selection.
            var selectedEntity = GetEntityUnderMouseCursor(e);
            SelectedEntity = selectedEntity;

            MouseDown?.Invoke(sender, e);
        }

        private void EyeShotRendererService_MouseUp(object? sender, MouseButtonEventArgs e)
        {
            MouseUp?.Invoke(sender, e);
        }

        private void EyeShotRendererService_MouseMove(object? sender, MouseEventArgs e)
        {
            MouseMove?.Invoke(sender, e);
        }

        private void EyeShotRendererService_CameraMoveEnd()
        {
            //Check if the view has changed
            var current = GetVisibleViewOrientations();

            // The getter may fill an empty cache first; the event fires only when the visible
            // views actually changed.
            if (VisibleViewOrientations.SequenceEqual(current))
                return;

            VisibleViewOrientations = current;
            VisibleViewOrientationsChanged?.Invoke(this, new VisibleViewOrientationsChangedEventArgs(current));
        }

        #endregion

        /// <summary>
        /// Each ViewNormal component beyond plus or minus 0.25 adds a view, positive X giving Left.
        /// Example: (0.3, -0.5, 0.8) gives Left, Back and Top.
        /// </summary>
        private IList<CaseView> GetVisibleViewOrientations()
        {
            IList<CaseView> result = new List<CaseView>();
            //Vector orientation to determine whether the view can have move views.
            var viewRotation = ActiveViewport.Camera.ViewNormal;

			//Determine which views can be changed to
			double maxViewThreshold = .25;

			if (viewRotation.X > maxViewThreshold)
				result.Add(CaseView.Left);

			if (viewRotation.X < -maxViewThreshold)
                result.Add(CaseView.Right);

			if (viewRotation.Y > maxViewThreshold)
                result.Add(CaseView.Front);

			if (viewRotation.Y < -maxViewThreshold)
                result.Add(CaseView.Back);

			if (viewRotation.Z > maxViewThreshold)
                result.Add(CaseView.Top);

			if (viewRotation.Z < -maxViewThreshold)
                result.Add(CaseView.Bottom);

			return result;
        }

        /// <summary>
        /// Returns the closest player view based on how the camera is facing.
        /// </summary>
        /// <returns></returns>
        public CaseView GetClosestViewOrientation()
        {
			//Vector orientation to determine which view we can move to .
			var viewRotation = ActiveViewport.Camera.ViewNormal;

            //Determine which views can be changed to
            double maxViewThreshold = .25;
			// Picks the axis with the largest absolute component, taking its sign for the side.
			// Example: (0.3, -0.5, 0.8) gives X 0.05 for Left, Y 0.25 replacing it with Back, Z
			// 0.55 replacing that with Top. Ties keep the earlier axis because the test is strict.
			double chosenViewThreshold = Math.Abs(viewRotation.X) - maxViewThreshold;
			var result = viewRotation.X > 0 ? CaseView.Left : CaseView.Right;

			double viewThresholdTest = Math.Abs(viewRotation.Y) - maxViewThreshold;
			if (viewThresholdTest > chosenViewThreshold)
			{
				chosenViewThreshold = viewThresholdTest;
				result = viewRotation.Y > 0 ? CaseView.Front : CaseView.Back;
			}

			viewThresholdTest = Math.Abs(viewRotation.Z) - maxViewThreshold;
			if (viewThresholdTest > chosenViewThreshold)
			{
				result = viewRotation.Z > 0 ? CaseView.Top : CaseView.Bottom;
			}

			return result;
        }

        /// <summary>
        /// Camera rotation function to be used for 2D view cases.
        /// </summary>
        public void RotateIn3DFor2DView()
        {
            // A fixed rotation is chosen per current orientation, with a fallback for other
            // values, then the view is fitted with a 40 margin.
            if (ActiveViewport == null) return;
            Quaternion quaternion;

            switch (CurrentViewOrientation)
            {
                case CaseView.Back:
                    quaternion = new Quaternion(0.101, 0.153, 0.515, 0.837);
                    break;
                case CaseView.Front:
                    quaternion = new Quaternion(-0.163, 0.0775, -0.845, 0.503);
                    break;
                case CaseView.Right:
                    quaternion = new Quaternion(0.196, 0.0989, 0.953, 0.21);
                    break;
                case CaseView.Left:
                    quaternion = new Quaternion(-0.0901, 0.185, -0.197, 0.959);
                    break;
                case CaseView.Top:
                    quaternion = new Quaternion(0.618, 0.48, 0.189, 0.594);
                    break;
                case CaseView.Bottom:
                    quaternion = new Quaternion(-0.572, -0.226, 0.468, 0.635);
                    break;
                default:
                    quaternion = new Quaternion(0.129, 0.224, 0.483, 0.837);
                    break;
            }

            ActiveViewport.Camera.Rotation = quaternion;

            ZoomFit(40);
        }

        /// <summary>
        /// Sets the visibility of the entity. Returns true if the visibility is changed.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="isVisible"></param>
        /// <returns></returns>
        public bool SetEntityVisibility(string id, bool isVisible)
        {
			// Returns false when the entity isn't found or already has that state. This sets the
			// flag directly, so a later full visibility recompute can override it.
			var entity = GetEntityById(id);
            if (entity == null || entity.Visible == isVisible)
                return false;

            entity.Visible = isVisible;
            Invalidate(true);

            return true;
		}
	}
}
