/*
 * Adapts one NavigationItem for a toolbar button: caption, icon, active and enabled state are read
 * from the item, and a click raises ButtonClicked with the item's Id for the owner to act on.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core.Toolbar.Controls
{
    public class MainToolBarButtonViewModel : BindableBase, IToolbarButton
    {
        private readonly NavigationItem _navItem;

        #region Ctor

        public MainToolBarButtonViewModel(NavigationItem navItem)
        {
            _navItem = navItem;
            // Any property change on the item re-announces IsActive and IsEnabled; Caption and
            // ImagePath are not re-announced.
            _navItem.PropertyChanged += UpdateToolbarButtonState;
            ButtonClickAction = new DelegateCommand(ButtonClickActionHandler);
        }

        #endregion

        #region EventHandlers

        private void UpdateToolbarButtonState(object sender, PropertyChangedEventArgs e)
        {
            UpdateToolbarButtonState();
        }

        private void UpdateToolbarButtonState()
        {
            RaisePropertyChanged(nameof(IsActive));
            RaisePropertyChanged(nameof(IsEnabled));
        }

        #endregion

        public ICommand ButtonClickAction { get; }

        /// <summary>
        /// Falls back to Id only when Title is null, not when it is empty.
        /// </summary>
        public string Caption => _navItem.Title ?? _navItem.Id;
        public string ImagePath => _navItem.IconName;
        public bool IsActive => _navItem.IsActive;
        public bool IsEnabled => _navItem.Enabled;

        public event EventHandler<StringId> ButtonClicked;

        #region Handlers

        private void ButtonClickActionHandler()
        {
            ButtonClicked?.Invoke(this, _navItem.Id);
            // Refreshed after the click handlers ran, so the button shows the state those handlers
            // left behind.
            UpdateToolbarButtonState();
        }

        #endregion
    }
}
