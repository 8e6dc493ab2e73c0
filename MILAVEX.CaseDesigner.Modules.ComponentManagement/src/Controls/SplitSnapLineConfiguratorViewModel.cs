/*
 * Edits a component's parent snap line, an offset along one axis, and mirrors each edit into the
 * designer view. Value and Axis hold the local state. Their setters push the line to the designer
 * through UpdateDesignerSnapLine, then refresh the three commands. A null Value means no snap
 * line. Component changes and reverts load the stored offset and axis, and
 * CommitChangesToComponentStore writes the local state back.
 */
using Prism.Commands;
using Prism.Events;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    public class SplitSnapLineConfiguratorViewModel : ConfiguratorControlBase
    {
        private Models.Axis _axis;

        /// <summary>
        /// Null stands for "no snap line"; this null-or-number state drives both the designer line
        /// and ParentSnapping.
        /// </summary>
        private double? _value;

        private bool _hideParentSnapping;

        public SplitSnapLineConfiguratorViewModel(IDesignerService designerService, IComponentManager componentManager)
            : base(designerService, componentManager)
        {
            AddSnapLineCommand = new DelegateCommand(AddParentSnappingCommandHandler, CanExecuteAddParentSnappingCommand);
            RemoveSnapLineCommand = new DelegateCommand(RemoveParentSnappingCommandHandler, CanExecuteRemoveParentSnappingCommand);
            RevertParentSnapping = new DelegateCommand(RevertParentSnappingCommandHandler, CanExecuteRevertParentSnappingCommand);
        }

        public DelegateCommand AddSnapLineCommand { get; }

        public DelegateCommand RemoveSnapLineCommand { get; }

        public DelegateCommand RevertParentSnapping { get; }

        protected override void SomePropertyChanged(string propertyName)
        {
            AddSnapLineCommand?.RaiseCanExecuteChanged();
            RemoveSnapLineCommand?.RaiseCanExecuteChanged();
            RevertParentSnapping?.RaiseCanExecuteChanged();
        }

        private bool CanExecuteAddParentSnappingCommand()
        {
            // Add is offered only while the designer shows no snap line, and only to admins or on
            // a user's own component; Remove below uses the opposite first test.
            return !HasParentSnapping && (CurrentUserIsAdmin || CurrentComponent.IsUserComponent);
        }

        private bool CanExecuteRemoveParentSnappingCommand()
        {
            return HasParentSnapping && (CurrentUserIsAdmin || CurrentComponent.IsUserComponent);
        }

        private bool CanExecuteRevertParentSnappingCommand()
        {
            return HasUserOverride;
        }

        private void RemoveParentSnappingCommandHandler()
        {
            // Null flows through the Value setter, which removes the designer line and refreshes
            // the commands.
            Value = null;
        }

        private void AddParentSnappingCommandHandler()
        {
            // The new line starts at offset 0 on the current Axis; the Value setter creates it in
            // the designer.
            Value = 0;
            HideParentSnapping = false;
        }

        /// <summary>
        /// The component is reverted first so that the offset and axis read back afterwards are the
        /// restored ones.
        /// </summary>
        private void RevertParentSnappingCommandHandler()
        {
            CurrentComponent.RevertParentSnapping();
            Value = CurrentComponent.ParentSnapping?.Value;
            Axis = CurrentComponent.ParentSnapping?.Axis ?? Models.Axis.Y;
        }

        /// <summary>
        /// False whenever the designer has no snap line. Otherwise it is true if the component
        /// records an override for ParentSnapping or the local offset differs from the stored one,
        /// e.g. stored 5 and Value 7.
        /// </summary>
        public bool HasUserOverride =>
            HasParentSnapping
                ? CurrentComponent.HasUserOverridesFor(nameof(Component.ParentSnapping))
                  || _value != CurrentComponent.ParentSnapping?.Value
                : false;

        /// <summary>
        /// Read from the designer rather than from Value, so bindings only see a change after
        /// UpdateDesignerSnapLine raises it.
        /// </summary>
        public bool HasParentSnapping => DesignerService.HasParentSnapping;

        public Models.ParentSnapping ParentSnapping => !Value.HasValue ? null : new Models.ParentSnapping(Axis, (double)Value);

        public bool HideParentSnapping
        {
            get => _hideParentSnapping;
            set => SetProperty(ref _hideParentSnapping, value, ParentSnappingVisibilityChangedHandler);
        }

        public Models.Axis Axis
        {
            get => _axis;
            set
            {
                // The designer is updated in the SetProperty callback before the commands are
                // refreshed, so their CanExecute checks see the new designer state.
                SetProperty(ref _axis, value, UpdateDesignerSnapLine);
                SomePropertyChanged("");
            }
        }

        public double? Value
        {
            get => _value;
            set
            {
                SetProperty(ref _value, value, UpdateDesignerSnapLine);
                SomePropertyChanged("");
            }
        }

        protected override void OnCurrentComponentChanged()
        {
            // With no stored snapping, Value becomes null, which removes the designer line, and
            // Axis falls back to Y.
            Value = CurrentComponent.ParentSnapping?.Value;
            Axis = CurrentComponent.ParentSnapping?.Axis ?? Models.Axis.Y;
        }

        protected override void AssetLoadFinished()
        {
            UpdateDesignerSnapLine();
            HideParentSnapping = false;
        }

        private void ParentSnappingVisibilityChangedHandler()
        {
            DesignerService.SetParentSnappingVisibility(!HideParentSnapping);
        }

        private void UpdateDesignerSnapLine()
        {
            // Any value, including 0, adds or moves the designer line; null removes it.
            if (Value.HasValue)
            {
                DesignerService.AddOrUpdateParentSnapping(new Models.ParentSnapping(Axis, (double)Value));
            }
            else
            {
                DesignerService.RemoveParentSnapping();
            }

            RaisePropertyChanged(nameof(HasParentSnapping));
            RaisePropertyChanged(nameof(HasUserOverride));
        }

        internal override void CommitChangesToComponentStore(bool performPublish)
        {
            // Passes null when Value is null, through ParentSnapping.
            CurrentComponent.SetParentSnapping(ParentSnapping, performPublish);
        }
    }
}
