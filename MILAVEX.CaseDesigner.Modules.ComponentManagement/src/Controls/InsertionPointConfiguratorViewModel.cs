/*
 * Moves and rotates the loaded asset's insertion point in the designer through typed X, Y and Z
 * offsets, centering on an axis, or picking a face for flagged axes. Each coordinate setter pushes
 * the full point to the designer and clears all pick flags. The pick flags start or stop the
 * designer's pick-face mode, and a picked point is negated, rounded and added to the flagged
 * coordinates. Loading an asset copies its insertion point into the fields without pushing it
 * back.
 */
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ComponentManagement.ViewModels;
using Prism.Commands;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    using MILAVEX.CaseDesigner.Core.EyeShot;

    public class InsertionPointConfiguratorViewModel : ConfiguratorControlBase
    {
        private bool _pickFaceZ;
        private bool _pickFaceX;
        private bool _pickFaceY;
        private double _xValue;
        private double _yValue;
        private double _zValue;

        public InsertionPointConfiguratorViewModel(IDesignerService designerService, IComponentManager componentManager) : base(designerService, componentManager)
        {
            RotateCommand = new DelegateCommand<Axis?>(InvokeRotateCallback, CanExecuteRotate);
            ZeroAllCommand = new DelegateCommand(ZeroAllCommandHandler, CanExecuteZeroAll);
            CenterCommand = new DelegateCommand<Axis?>(CenterOnAxisCommandHandler, CanExecuteCenterCommand);
        }

        /// <summary>
        /// Centering is offered only when AlmostEqualToZero with 0.01 does not treat the designer's
        /// shifted origin for that axis as zero.
        /// </summary>
        private bool CanExecuteCenterCommand(Axis? centerAxis)
        {
            var value = DesignerService.GetShiftedOriginValueFor(centerAxis);
            return !value.AlmostEqualToZero(0.01);
        }

        public DelegateCommand ZeroAllCommand { get; }

        public DelegateCommand<Axis?> RotateCommand { get; }
        
        public DelegateCommand<Axis?> CenterCommand { get; }

        /// <summary>
        /// Editing needs a loaded asset and either an admin user or a user component.
        /// </summary>
        public bool Enabled => HasAsset && (CurrentUserIsAdmin || CurrentComponent.IsUserComponent);

        public double XValue
        {
            get => _xValue;
            // InvokeTranslationCallback runs only when the value actually changes.
            set => SetProperty(ref _xValue, value, InvokeTranslationCallback);
        }

        public double YValue
        {
            get => _yValue;
            set => SetProperty(ref _yValue, value, InvokeTranslationCallback);
        }

        public double ZValue
        {
            get => _zValue;
            set => SetProperty(ref _zValue, value, InvokeTranslationCallback);
        }

        public bool PickFaceX
        {
            get => _pickFaceX;
            // Any change to a pick flag runs InvokePickFaceCallback, which starts pick mode while
            // at least one flag is set and stops it when all are clear.
            set => SetProperty(ref _pickFaceX, value, InvokePickFaceCallback);
        }

        public bool PickFaceY
        {
            get => _pickFaceY;
            set => SetProperty(ref _pickFaceY, value, InvokePickFaceCallback);
        }

        public bool PickFaceZ
        {
            get => _pickFaceZ;
            set => SetProperty(ref _pickFaceZ, value, InvokePickFaceCallback);
        }

        protected override void SomePropertyChanged(string propertyName)
        {
            ZeroAllCommand?.RaiseCanExecuteChanged();
            RotateCommand?.RaiseCanExecuteChanged();
            CenterCommand?.RaiseCanExecuteChanged();

            // Enabled is not raised again when it is itself the changed property.
            if (propertyName != nameof(Enabled))
            {
                RaisePropertyChanged(nameof(Enabled));
            }
        }

        protected override void OnCurrentComponentChanged()
        {
            ResetAllPickFaceState();
        }

        protected override void AssetLoadFinished()
        {
            // The SetProperty overload that takes a property name writes the field and notifies
            // without running InvokeTranslationCallback, so the loaded point is not sent back to
            // the designer; pick flags are cleared separately below.
            SetProperty(ref _xValue, DesignerService.LoadedAsset!.InsertionPoint.X, nameof(XValue));
            SetProperty(ref _yValue, DesignerService.LoadedAsset!.InsertionPoint.Y, nameof(YValue));
            SetProperty(ref _zValue, DesignerService.LoadedAsset!.InsertionPoint.Z, nameof(ZValue));
            ResetAllPickFaceState();
        }

        private void InvokePickFaceCallback()
        {
            if (_pickFaceX || _pickFaceY || _pickFaceZ)
            {
                StartPickFace();
            }
            else
            {
                StopPickFace();
            }
        }

        private void CenterOnAxisCommandHandler(Axis? centerAxis)
        {
            if (centerAxis.HasValue)
            {
                // The axis value is subtracted from the matching coordinate. With a shifted origin
                // of 12.5 on X and XValue 3, XValue becomes -9.5, and its setter updates the
                // designer.
                var value = DesignerService.GetShiftedOriginValueFor(centerAxis);

                switch (centerAxis)
                {
                    case Axis.X:
                        XValue += -value;
                        break;
                    case Axis.Y:
                        YValue += -value;
                        break;
                    case Axis.Z:
                        ZValue += -value;
                        break;
                }
            }
        }

        private void InvokeTranslationCallback()
        {
            // The point is built from all three fields, so changing one coordinate resends the
            // other two unchanged.
            DesignerService.UpdateInsertionPoint(new Point3D(_xValue, _yValue, _zValue));
            ZeroAllCommand.RaiseCanExecuteChanged();
            // Clearing the pick flags here bypasses InvokePickFaceCallback, so it does not call
            // StopPickFace.
            ResetAllPickFaceState();
        }

        private void InvokeRotateCallback(Axis? axis)
        {
            if (axis.HasValue)
            {
                DesignerService.RotateAsset(axis.Value);
                ResetAllPickFaceState();
            }
        }

        private void StopPickFace()
        {
            DesignerService.OnPickFace -= DesignerOnOnPickFace;
            DesignerService.StopPickFaceMode();
        }

        private void StartPickFace()
        {
            DesignerService.StartPickFaceMode();
            DesignerService.OnPickFace += DesignerOnOnPickFace;
        }

        private void DesignerOnOnPickFace(object? sender, Point3D e)
        {
            try
            {
                // The picked point is negated and rounded with Round(2) before being added to the
                // flagged coordinates.
                var invertedPoint = new Point3D(-e.X, -e.Y, -e.Z);
                SetInsertionPointValues(invertedPoint.Round(2));
            }
            finally
            {
                // Placed in finally so pick mode ends and the handler is detached even if applying
                // the point throws.
                StopPickFace();
            }
        }

        private bool CanExecuteZeroAll() => XValue + ZValue + YValue != 0;

        private bool CanExecuteRotate(Axis? arg) => HasAsset;

        private void ZeroAllCommandHandler()
        {
            // Each assignment is a separate setter call, so the designer can receive up to three
            // updates.
            XValue = 0;
            YValue = 0;
            ZValue = 0;
        }

        private void SetInsertionPointValues(Point3D point3D, bool force = false)
        {
            // Flags are copied first because the first coordinate setter that changes a value runs
            // ResetAllPickFaceState and clears all three. With Y and Z flagged and a picked point
            // (10, 4, -2), the point becomes (-10, -4, 2): YValue gains -4, ZValue gains 2, and X
            // stays unchanged. Passing force applies all three.
            var pickX = _pickFaceX;
            var pickY = _pickFaceY;
            var pickZ = _pickFaceZ;
            if (pickX || force)
            {
                XValue += point3D.X;
                // The setter above has usually cleared this flag already; this assignment only
                // takes effect when the coordinate did not change, for example when the added
                // value is 0.
                PickFaceX = false;
            }

            if (pickY || force)
            {
                YValue += point3D.Y;
                PickFaceY = false;
            }

            if (pickZ || force)
            {
                ZValue += point3D.Z;
                PickFaceZ = false;
            }
        }

        private void ResetAllPickFaceState()
        {
            // The fields are set through the named overload, so the flags are cleared and
            // announced without running InvokePickFaceCallback.
            SetProperty(ref _pickFaceX, false, nameof(PickFaceX));
            SetProperty(ref _pickFaceY, false, nameof(PickFaceY));
            SetProperty(ref _pickFaceZ, false, nameof(PickFaceZ));
        }

        internal override void CommitChangesToComponentStore(bool performPublish)
        {
            // Для вкладки точки вставки оставляем пустой метод
            // Изменения точки вставки уже применяются в DesignerService
        }
    }
}
