/*
 * Keeps an editable list of drillings for the current component in step with the 3D designer, and
 * writes the list back to the component store on commit. Changes to the list reach the designer
 * through one CollectionChanged handler. That handler adds, removes or clears drillings in the
 * designer and then drops the selection; a selection change tells the designer which drilling is
 * selected and watches that drilling for edits. Designer events feed back in: hovering selects the
 * list item with the same Tag, Delete removes the selected row, a shifted insertion point moves
 * every drilling, and a picked face adds a drilling there. Loading an asset rebuilds the list from
 * clones of the component's drillings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using Prism.Commands;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    using MILAVEX.CaseDesigner.Core.EyeShot;

    public class DrillingsConfiguratorViewModel : ConfiguratorControlBase
    {
        private bool _hideDrillings;
        /// <summary>
        /// This starting instance is replaced in the constructor, so only the collection assigned
        /// through the Drillings setter is observed.
        /// </summary>
        private ObservableCollection<Drilling> _drillings = new ObservableCollection<Drilling>();
        private bool _pickStateActive;
        private Drilling _selectedDrilling;

        public DrillingsConfiguratorViewModel(IDesignerService designerService, IComponentManager componentManager) : base(designerService, componentManager)
        {
            AddDrillingCommand = new DelegateCommand(AddDrillingCommandHandler, CanExecuteAddDrillingCommand);
            RevertDrillingsCommand = new DelegateCommand(RevertDrillingsCommandHandler, CanExecuteRevertDrillingsCommand);
            CycleAxisCommand = new DelegateCommand<Drilling>(CycleAxisCommandHandler);
            FlipAxisDirectionCommand = new DelegateCommand<Drilling>(FlipAxisDirectionCommandHandler);
            DuplicateDrillingCommand = new DelegateCommand<Drilling>(DuplicatDrillingCommandHandler, CanExecuteDuplicateDrillingCommand);
            RemoveDrillingCommand = new DelegateCommand<Drilling>(RemoveDrillingCommandHandler, CanExecuteRemoveDrillingCommand);
            // Assigning a new instance through the private setter runs InitializeDrillingsHandler
            // and hooks CollectionChanged. SetProperty sees a change because the field
            // initializer's collection is a different object. Without this line, list edits would
            // not reach the designer.
            Drillings = new ObservableCollection<Drilling>();

            DesignerService.EntityUnderCursorChanged += DesignerServiceEntityUnderCursorChangedHandler;
            DesignerService.KeyDown += DesignerServiceKeyDownHandler;
            DesignerService.InsertionPointChanged += DesginerServiceInsertionPointChangedHandler;
        }

        public DelegateCommand AddDrillingCommand { get; }

        public DelegateCommand RevertDrillingsCommand { get; }

        public DelegateCommand<Drilling> FlipAxisDirectionCommand { get; }
        
        public DelegateCommand<Drilling> CycleAxisCommand { get; }

        public DelegateCommand<Drilling> RemoveDrillingCommand { get; }

        public DelegateCommand<Drilling> DuplicateDrillingCommand { get; }

        /// <summary>
        /// Add, duplicate and remove share this rule: an admin may edit any component, and other
        /// users may edit only user components. The drilling argument is ignored, which lets the
        /// Delete key handler pass null.
        /// </summary>
        private bool CanExecuteAddDrillingCommand() => CurrentUserIsAdmin || CurrentComponent.IsUserComponent;

        private bool CanExecuteDuplicateDrillingCommand(Drilling drilling) => CurrentUserIsAdmin || CurrentComponent.IsUserComponent;

        private bool CanExecuteRemoveDrillingCommand(Drilling drilling) => CurrentUserIsAdmin || CurrentComponent.IsUserComponent;

        /// <summary>
        /// Revert is offered only when HasUserOverride is true, which also requires a non-empty
        /// list.
        /// </summary>
        private bool CanExecuteRevertDrillingsCommand()
        {
            return HasUserOverride;
        }

        private void FlipAxisDirectionCommandHandler(Drilling drilling) => drilling.FlipAxisDirection();

        private void CycleAxisCommandHandler(Drilling drilling) => drilling.CycleAxis();

        private void AddDrillingCommandHandler()
        {
            var drilling = new Drilling();
            _drillings.Add(drilling);
            // Selection is set after Add because the CollectionChanged handler clears
            // SelectedDrilling; in the reverse order the new drilling would end up unselected.
            SelectedDrilling = drilling;
        }

        private void RemoveDrillingCommandHandler(Drilling drilling) => _drillings.Remove(drilling);

        /// <summary>
        /// The copy returned by Duplicate goes through the Add branch of the collection handler, so
        /// it is sent to the designer and the selection is cleared.
        /// </summary>
        private void DuplicatDrillingCommandHandler(Drilling drilling) => _drillings.Add(drilling.Duplicate(Axis.X));

        private void RevertDrillingsCommandHandler()
        {
            // The component is reverted first so the list is rebuilt from its restored drillings.
            // Clear raises Reset, which removes every drilling from the designer before the clones
            // are added.
            CurrentComponent.RevertDrillings();

            _drillings.Clear();
            _drillings.AddRange(CurrentComponent.Drillings.Clone());
    
            RaisePropertyChanged(nameof(HasUserOverride));
            // The designer is only told when the flag was true, since SetProperty runs the
            // visibility callback only on a change.
            HideDrillings = false;
        }

        /// <summary>
        /// An empty list reports no override even when the component records one for Drillings.
        /// </summary>
        public bool HasUserOverride => HasDrillings && CurrentComponent.HasUserOverridesFor(nameof(CurrentComponent.Drillings));

        public bool HasDrillings => _drillings.Count > 0;

        public bool HideDrillings
        {
            get => _hideDrillings;
            set => SetProperty(ref _hideDrillings, value, DrillingsVisibilityChangedHandler);
        }
        
        public bool PickStateActive
        {
            get => _pickStateActive;
            set => SetProperty(ref _pickStateActive, value, PickStateChangedHandler);
        }

        public bool PickStateEnabled => CurrentUserIsAdmin || CurrentComponent.IsUserComponent;

        public ObservableCollection<Drilling> Drillings
        {
            get => _drillings;
            // SetProperty calls InitializeDrillingsHandler only when a different collection is
            // assigned.
            private set => SetProperty(ref _drillings, value, InitializeDrillingsHandler);
        }

        public Drilling SelectedDrilling
        {
            get => _selectedDrilling;
            set
            {
                // The handler moves from the old drilling to the new one, so only the selected
                // drilling's edits are pushed to the designer.
                if (_selectedDrilling != null)
                {
                    _selectedDrilling.PropertyChanged -= SelectedDrillingPropertyChangedHandler;
                }

                SetProperty(ref _selectedDrilling, value);

                if (_selectedDrilling != null)
                {
                    _selectedDrilling.PropertyChanged += SelectedDrillingPropertyChangedHandler;
                }

                // Runs on every assignment, including null and an unchanged value, so the
                // designer's selection follows this property.
                DesignerService.SelectDrilling(_selectedDrilling);
            }
        }

        /// <summary>
        /// Returns null for an empty list, so commit passes null instead of an empty list;
        /// otherwise it returns a new List holding the current items.
        /// </summary>
        public List<Drilling>? GetDrillingsOrDefault()
        {
            if (_drillings.Count == 0)
            {
                return null;
            }

            return _drillings?.ToList();
        }

        protected override void OnCurrentComponentChanged()
        {
            // Only an empty component store clears the list here; on other component changes the
            // list stays until AssetLoadFinished rebuilds it.
            if (CurrentComponent.IsEmptyComponentStore)
            {
                _drillings.Clear();
            }
        }

        /// <summary>
        /// Clear first removes everything from the designer. Clones of the component's drillings
        /// are added only when IsUsable passes, and pick mode is turned off before the selection is
        /// cleared.
        /// </summary>
        protected override void AssetLoadFinished()
        {
            _drillings.Clear();
            HideDrillings = false;

            if (CurrentComponent.Drillings.IsUsable())
            {
                _drillings.AddRange(CurrentComponent.Drillings.Clone());
            }

            PickStateActive = false;
            SelectedDrilling = null;
            // An empty name makes SomePropertyChanged refresh every command, HasUserOverride and
            // PickStateEnabled.
            SomePropertyChanged(string.Empty);
        }

        protected override void SomePropertyChanged(string propertyName)
        {
            AddDrillingCommand?.RaiseCanExecuteChanged();
            RemoveDrillingCommand?.RaiseCanExecuteChanged();
            DuplicateDrillingCommand?.RaiseCanExecuteChanged();
            RevertDrillingsCommand?.RaiseCanExecuteChanged();

            // Skipped when HasUserOverride is itself the changed property, so it is not raised a
            // second time.
            if (propertyName != nameof(HasUserOverride))
            {
                RaisePropertyChanged(nameof(HasUserOverride));
            }

            if (propertyName == nameof(CurrentUserIsAdmin) || string.IsNullOrEmpty(propertyName))
            {
                RaisePropertyChanged(nameof(PickStateEnabled));
            }
        }

        /// <summary>
        /// Every drilling is shifted by the same offset and re-sent to the designer; a drilling at
        /// X = 10 with e.X = -4 moves to X = 6.
        /// </summary>
        private void DesginerServiceInsertionPointChangedHandler(object? sender, Vector3D e)
        {
            foreach (var drilling in _drillings)
            {
                drilling.X += e.X;
                drilling.Y += e.Y;
                drilling.Z += e.Z;
                DesignerService.AddOrUpdateSelectedDrilling(drilling);
            }
        }

        /// <summary>
        /// Delete removes the selected row first; when editing is not allowed, a clone goes back in
        /// at the same index. The clone is a new object, so the designer gets a removal and then a
        /// fresh add, and the selection ends up null because each collection change clears it.
        /// </summary>
        private void DesignerServiceKeyDownHandler(object? sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                if (SelectedDrilling != null)
                {
                    var index = _drillings.IndexOf(SelectedDrilling);
                    var oldRow = SelectedDrilling.Clone();
                    _drillings.Remove(SelectedDrilling);
                    if (!CanExecuteRemoveDrillingCommand(null))
                    {
                        _drillings.Insert(index, oldRow);
                    }
                }
            }
        }

        private void DesignerServiceEntityUnderCursorChangedHandler(object? sender, object? entityData)
        {
            var drilling = entityData as Drilling;
            // Matching is by Tag, so the list's own instance is selected rather than the object
            // the designer passed. No match, or an entity that is not a drilling, clears the
            // selection.
            var selectedDrilling = drilling != null ? _drillings.FirstOrDefault(x => x.Tag == drilling.Tag) : null;

            SelectedDrilling = selectedDrilling;
        }

        /// <summary>
        /// Any property edit of the selected drilling is pushed to the designer and may change the
        /// override state.
        /// </summary>
        private void SelectedDrillingPropertyChangedHandler(object? sender, PropertyChangedEventArgs e)
        {
            DesignerService.AddOrUpdateSelectedDrilling(SelectedDrilling);
            RaisePropertyChanged(nameof(HasUserOverride));
        }

        private void InitializeDrillingsHandler()
        {
            // Removing before adding keeps a single subscription even if the handler is already
            // attached.
            if (_drillings != default)
            {
                _drillings.CollectionChanged -= DrillingsCollectionChangedHandler;
                _drillings.CollectionChanged += DrillingsCollectionChangedHandler;
            }
        }

        private void DrillingsCollectionChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first item of NewItems or OldItems is handled, so an event carrying
                    // several items sends just one of them to the designer.
                    if (e.NewItems != null && e.NewItems[0] is Drilling drilling)
                    {
                        DesignerService.AddOrUpdateSelectedDrilling(drilling);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    // The view is told to remove the drilling carried as the event's old item.
                    if (e.OldItems != null && e.OldItems[0] is Drilling removedDrilling)
                    {
                        DesignerService.RemoveDrilling(removedDrilling);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    DesignerService.RemoveDrillings();
                    break;
            }

            // Runs for every action, including Replace and Move, so any list change drops the
            // selection.
            SelectedDrilling = null;
            RaisePropertyChanged(nameof(HasDrillings));
        }

        private void DesignerOnPickFaceHandler(object? sender, Point3D e)
        {
            var drilling = new Drilling
            {
                X = e.Round(1).X,
                Y = e.Round(1).Y,
                Z = e.Round(1).Z
            };
            _drillings.Add(drilling);
            SelectedDrilling = drilling;
            // Turning pick state off runs PickStateChangedHandler, which detaches this handler and
            // stops pick mode, so one pick adds one drilling.
            PickStateActive = false;
        }

        /// <summary>
        /// The designer takes a visibility flag, so HideDrillings is negated.
        /// </summary>
        private void DrillingsVisibilityChangedHandler() => DesignerService.SetDrillingsVisibility(!HideDrillings);

        private void PickStateChangedHandler()
        {
            // Called only when the value changes, so start and stop alternate and this path
            // attaches the pick handler at most once.
            if (_pickStateActive)
            {
                DesignerService.StartPickFaceMode();
                DesignerService.OnPickFace += DesignerOnPickFaceHandler;
            }
            else
            {
                DesignerService.OnPickFace -= DesignerOnPickFaceHandler;
                DesignerService.StopPickFaceMode();
            }
        }

        internal override void CommitChangesToComponentStore(bool performPublish)
        {
            CurrentComponent.SetDrillings(GetDrillingsOrDefault(), performPublish);
        }
    }
}
