/*
 * Edits a component's tool shape and keeps the designer's tool shape entity in step with the local
 * fields. The shape is three sizes placed at an insertion point, with corner radii. Size, radius
 * and cut-edge setters rebuild the entity, while origin setters only move it. The designer's
 * InsertionPointChanged event feeds displacements back into the origin properties. Component
 * changes, asset loads and reverts reload every field in one pass and rebuild once.
 */
using Prism.Commands;
using Prism.Events;
using MILAVEX.CaseDesigner.Models;
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    public class ToolShapeConfiguratorViewModel : ConfiguratorControlBase
    {
        /// <summary>
        /// Sizes and radius given to a newly added tool shape; the designer's AddToolShape takes
        /// sizes as inches.
        /// </summary>
        private const double DefaultXValueToolShape = 100;

        private const double DefaultYValueToolShape = 60;

        private const double DefaultZValueToolShape = 25;

        private const string DefaultCornerRadii = "10";

        private string _cornerRadii;

        private double _xOrigin;

        private double _yOrigin;

        private double _zOrigin;

        private double _xValue;

        private double _yValue;

        private double _zValue;

        private bool _hideToolShape;

        private bool _cutEdgeExtrusions;

        /// <summary>
        /// Null when the three sizes sum to zero, as after Remove zeroes them all.
        /// </summary>
        public ToolShape ToolShape => _xValue + _yValue + _zValue == 0 ? null : new ToolShape(_xOrigin, _yOrigin, _zOrigin, _xValue, _yValue, _zValue, _cornerRadii, _cutEdgeExtrusions);

        public ToolShapeConfiguratorViewModel(IDesignerService designerService, IComponentManager componentManager)
                : base(designerService, componentManager)
        {
            AddToolShapeCommand = new DelegateCommand(AddToolShapeCommandHandler, CanExecuteAddToolShapeCommand);
            RemoveToolShapeCommand = new DelegateCommand(RemoveToolShapeCommandHandler, CanExecuteRemoveToolShapeCommand);
            RevertToolShapeCommand = new DelegateCommand(RevertToolShapeCommandHandler, CanExecuteRevertToolshapeCommand);
            // Keeps the origin fields in step when the insertion point is moved from the designer
            // side.
            DesignerService.InsertionPointChanged += DesginerServiceInsertionPointChangedHandler;
        }

        public DelegateCommand AddToolShapeCommand { get; }

        public DelegateCommand RemoveToolShapeCommand { get; }

        public DelegateCommand RevertToolShapeCommand { get; }

        protected override void SomePropertyChanged(string propertyName)
        {
            AddToolShapeCommand?.RaiseCanExecuteChanged();
            RemoveToolShapeCommand?.RaiseCanExecuteChanged();
            RevertToolShapeCommand?.RaiseCanExecuteChanged();

            // The name check stops a HasUserOverride notification from re-raising itself.
            if (propertyName != nameof(HasUserOverride))
                RaisePropertyChanged(nameof(HasUserOverride));
        }

        private bool CanExecuteAddToolShapeCommand()
        {
            // Add is offered only while the designer has no tool shape, and only to admins or on a
            // user's own component.
            return !HasToolShape && (CurrentUserIsAdmin || CurrentComponent.IsUserComponent);
        }

        private bool CanExecuteRemoveToolShapeCommand()
        {
            return HasToolShape && (CurrentUserIsAdmin || CurrentComponent.IsUserComponent);
        }

        private bool CanExecuteRevertToolshapeCommand()
        {
            // Revert is enabled by a recorded override, or by any local size, Y or Z origin or
            // radius that differs from the component's stored shape.
            return HasUserOverride || AnyDefaultValueChanged;
        }

        private void AddToolShapeCommandHandler()
        {
            var newInsertionPoint = Point3D.Origin;
            // Fields are written through the overload taking a property name, so SizeChangeHandler
            // does not rebuild the entity. AddToolShape below then creates it once with the
            // defaults: 100 by 60 by 25, radius 10.
            SetProperty(ref _xValue, DefaultXValueToolShape, nameof(XValue));
            SetProperty(ref _yValue, DefaultYValueToolShape, nameof(YValue));
            SetProperty(ref _zValue, DefaultZValueToolShape, nameof(ZValue));
            SetProperty(ref _cornerRadii, DefaultCornerRadii, nameof(CornerRadii));
            DesignerService.AddToolShape(new Size3D(DefaultXValueToolShape, DefaultYValueToolShape, DefaultZValueToolShape),
                newInsertionPoint, _cornerRadii);
            HideToolShape = false;
            // The designer now holds a shape, so bindings and the Add and Remove commands must
            // re-read HasToolShape.
            RaisePropertyChanged(nameof(HasToolShape));
        }

        private void RemoveToolShapeCommandHandler()
        {
            // The designer shape is cleared first. UpdateToolShapeProperties(null) then zeroes
            // every size and origin, sets radii to null and rebuilds with a zero size.
            DesignerService.ClearToolShape();
            UpdateToolShapeProperties(null);
        }

        private void RevertToolShapeCommandHandler()
        {
            // The component is reverted before its shape is read, so the fields pick up the
            // restored values.
            CurrentComponent.RevertToolShape();
            UpdateToolShapeProperties(CurrentComponent.ToolShape);
            RaisePropertyChanged(nameof(HasUserOverride));
            HideToolShape = false;
        }

        public double XValue
        {
            get => _xValue;
            set
            {
                // A size change rebuilds the whole entity from all fields and refreshes
                // HasToolShape.
                SetProperty(ref _xValue, value, SizeChangeHandler);
            }
        }

        public double YValue
        {
            get => _yValue;
            set
            {
                SetProperty(ref _yValue, value, SizeChangeHandler);
            }
        }

        public double ZValue
        {
            get => _zValue;
            set
            {
                SetProperty(ref _zValue, value, SizeChangeHandler);
            }
        }

        public double XOrigin
        {
            get => _xOrigin;
            // An origin change only moves the existing entity to the new absolute point.
            set => SetProperty(ref _xOrigin, value, InsertionPointChangeHandler);
        }

        public double YOrigin
        {
            get => _yOrigin;
            set => SetProperty(ref _yOrigin, value, InsertionPointChangeHandler);
        }

        public double ZOrigin
        {
            get => _zOrigin;
            set => SetProperty(ref _zOrigin, value, InsertionPointChangeHandler);
        }

        public string CornerRadii
        {
            get => _cornerRadii;
            set => SetProperty(ref _cornerRadii, value, RadiiChangedHandler);
        }

        public bool CutEdgeExtrusions
        {
            get => _cutEdgeExtrusions;
            set => SetProperty(ref _cutEdgeExtrusions, value, RadiiChangedHandler);
        }

        public bool HasToolShape => DesignerService.HasToolShape;

        /// <summary>
        /// False while the designer has no tool shape, even if the component records an override.
        /// </summary>
        public bool HasUserOverride => HasToolShape && CurrentComponent.HasUserOverridesFor(nameof(Component.ToolShape));

        public bool HideToolShape
        {
            get => _hideToolShape;
            set => SetProperty(ref _hideToolShape, value, ToolShapeVisibilityChangedHandler);
        }

        /// <summary>
        /// Indicates that any default value of the tool shape has changed
        /// </summary>
        public bool AnyDefaultValueChanged => CurrentComponent.ToolShape != null
                                              && (_xValue != CurrentComponent.ToolShape.SizeX
                                                    || _yValue != CurrentComponent.ToolShape.SizeY
                                                    || _zValue != CurrentComponent.ToolShape.SizeZ
                                                    || _yOrigin != CurrentComponent.ToolShape.InsertionY
                                                    || _zOrigin != CurrentComponent.ToolShape.InsertionZ
                                                    || _cornerRadii != CurrentComponent.ToolShape.CornerRadii);

        protected override void OnCurrentComponentChanged()
        {
            UpdateToolShapeProperties(CurrentComponent.ToolShape);
            HideToolShape = false;
        }

        protected override void AssetLoadFinished()
        {
            UpdateToolShapeProperties(CurrentComponent.ToolShape);
            HideToolShape = false;
        }

        /// <summary>
        /// The event carries a displacement, not a position. Origin (5, 0, 0) with delta (2, 1, 0)
        /// becomes (7, 1, 0), and each setter sends the updated point to the designer.
        /// </summary>
        private void DesginerServiceInsertionPointChangedHandler(object sender, Vector3D e)
        {
            XOrigin += e.X;
            YOrigin += e.Y;
            ZOrigin += e.Z;
        }

        /// <summary>
        /// Writes all fields through the name overload so no per-field handler runs, then rebuilds
        /// the entity once through SizeChangeHandler. A null shape yields zero sizes and origin,
        /// null radii and no cut edges.
        /// </summary>
        private void UpdateToolShapeProperties(ToolShape toolShape)
        {
            SetProperty(ref _xValue, toolShape?.SizeX ?? 0, nameof(XValue));
            SetProperty(ref _yValue, toolShape?.SizeY ?? 0, nameof(YValue));
            SetProperty(ref _zValue, toolShape?.SizeZ ?? 0, nameof(ZValue));
            SetProperty(ref _xOrigin, toolShape?.InsertionX ?? 0, nameof(XOrigin));
            SetProperty(ref _yOrigin, toolShape?.InsertionY ?? 0, nameof(YOrigin));
            SetProperty(ref _zOrigin, toolShape?.InsertionZ ?? 0, nameof(ZOrigin));
            SetProperty(ref _cornerRadii, toolShape?.CornerRadii, nameof(CornerRadii));
            SetProperty(ref _cutEdgeExtrusions, toolShape?.CutEdgeExtrusions ?? false, nameof(CutEdgeExtrusions));
            // The hide flag is reset without its visibility callback, so SetToolShapeVisibility is
            // not called here.
            SetProperty(ref _hideToolShape, false, nameof(HideToolShape));

            SizeChangeHandler();
        }

        private void InsertionPointChangeHandler()
        {
            DesignerService.UpdateToolShapeInsertionPoint(new Point3D(_xOrigin, _yOrigin, _zOrigin));
        }

        private void RadiiChangedHandler()
        {
            DesignerService.CreateToolShapeEntity(new Size3D(_xValue, _yValue, _zValue), new Point3D(_xOrigin, _yOrigin, _zOrigin), _cornerRadii);
        }

        private void SizeChangeHandler()
        {
            DesignerService.CreateToolShapeEntity(new Size3D(_xValue, _yValue, _zValue), new Point3D(_xOrigin, _yOrigin, _zOrigin), _cornerRadii);
            // Bindings re-read HasToolShape after each rebuild.
            RaisePropertyChanged(nameof(HasToolShape));
        }

        private void ToolShapeVisibilityChangedHandler()
        {
            DesignerService.SetToolShapeVisibility(!HideToolShape);
        }

        internal override void CommitChangesToComponentStore(bool performPublish)
        {
            // Passes null when the sizes sum to zero; performPublish is handed through unchanged.
            CurrentComponent.SetToolShape(ToolShape, performPublish);
        }
    }
}
