/*
 * Builds the main toolbar from navigation items announced by the navigation service and turns
 * button clicks into navigation requests to that service. While a pick state is active, navigation
 * is disabled.
 */
using System.Collections.ObjectModel;

using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Core.Toolbar.Controls
{
    public class MainToolBarViewModel : BindableBase, IPickStateAware
    {
        private readonly INavigationService _navigationService;

        #region Constructor

        public MainToolBarViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
            // Only items announced after construction become buttons; earlier ButtonAdded events
            // are not replayed here.
            _navigationService.ButtonAdded += AddNavigationButtonHandler;
        }

        #endregion

        #region Event Handlers

        private void AddNavigationButtonHandler(object sender, NavigationItem navItem)
        {
            var button = new MainToolBarButtonViewModel(navItem);
            button.ButtonClicked += HandleNavigation;
            // Buttons appear in the order their items were announced.
            Buttons.Add(button);
        }

        #endregion

        private void HandleNavigation(object sender, StringId navigationId)
        {
            _navigationService.NavigateTo(navigationId);
        }

        public void OnEnterPickState(PickStateContext e)
        {
            _navigationService.DisableNavigation();
        }

        public void OnExitPickState()
        {
            _navigationService.EnableNavigation();
        }

        public ObservableCollection<IToolbarButton> Buttons { get; } = new ObservableCollection<IToolbarButton>();
    }
}
