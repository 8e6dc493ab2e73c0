/*
 * Drives the component palette. It loads a menu from the menu service, wraps each section in a
 * MenuSectionViewModel and keeps the selection in step with the current component. The menu
 * reloads after a saved component changes its place or is removed, and after every successful
 * transfer. A ComponentDbId navigation parameter picks the component; selecting it marks matching
 * grid options, expands the section that holds it, and raises OnCurrentComponentCodeChanged on the
 * UI thread so the view can scroll to it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Menu
{
    public class ComponentManagerPaletteViewModel : ViewModelBase, IToolPaletteWidthAware
    {
        #region Delegates and events

        public delegate void CurrentComponentCodeChanged(string code);
        /// <summary>
        /// The string passed is a component id, as ExpandSectionContainingSelectedItem shows.
        /// </summary>
        public event CurrentComponentCodeChanged? OnCurrentComponentCodeChanged;

        #endregion

        #region Fields
        private readonly IMenuService _menuService;
        private readonly INavigationService _navigationService;
        private readonly ILogger _logger;
        /// <summary>
        /// The last id received through navigation; navigating without an id keeps the previous
        /// value.
        /// </summary>
        private string? _currentComponentId;
        /// <summary>
        /// Null until the first LoadMenuAsync, and GetAllExtendedOptions returns an empty sequence
        /// until then.
        /// </summary>
        private ToolMenu? _currentMenu;
        #endregion

        #region Constructors
        public ComponentManagerPaletteViewModel(IMenuService menuService, IEventAggregator eventAggregator, INavigationService navigationService,
            ILogger logger)
        {
            _menuService = menuService;
            _navigationService = navigationService;
            _logger = logger;
            // Property initializers run before the constructor body, so the search view model gets
            // the same collection instance that later reloads clear and refill.
            SearchGroupVm = new SearchGroupViewModel(MenuSectionViewModels);
            eventAggregator.GetEvent<ComponentSavedEvent>().Subscribe(UpdateComponentData);
            eventAggregator.GetEvent<TransferExecutedEvent>().Subscribe(UpdateComponentList);

            // The command always asks for navigation, so a click goes through the catalog route
            // rather than only selecting, and NavigateToComponent returns early on a null id.
            LoadComponentCommand = new((componentId) => { NavigateToComponent(componentId!, loadComponentRequired: true); });
        }
        #endregion

        #region Methods
        private IEnumerable<ExtendedLookupOption> GetAllExtendedOptions()
        {
            if (_currentMenu == null)
            {
                return Array.Empty<ExtendedLookupOption>();
            }
            // Only ComponentSearch and UserComponentSearch items count, and Cast throws if such an
            // item is not a GridMenuItem; for example, two sections each with one grid of three
            // options yield six options.
            return _currentMenu.MenuSections
                    .SelectMany(m => m.MenuItems.Where(x => new[] { MenuItemType.ComponentSearch, MenuItemType.UserComponentSearch }.Contains(x.MenuItemType)).Cast<GridMenuItem>())
                    .SelectMany(x => x.Options);
        }

        private ExtendedLookupOption? GetOptionFromList(ComponentSavedEventArgs optionData)
        {
            if (optionData == null)
            {
                return null;
            }
            // Both Id and IsUserComponent must match, so a user component and a catalog component
            // that share an Id remain separate.
            return GetAllExtendedOptions().FirstOrDefault(o => o.Id.Equals(optionData.Id) && o.IsUserComponent == optionData.IsUserComponent);
        }

        private async void UpdateComponentData(ComponentSavedEventArgs optionData)
        {
            var option = GetOptionFromList(optionData);

            // A reload is needed when the option is new, removed, or moved to another category or
            // subcategory, because each of these changes which section lists it.
            if (option == null || optionData.ChangedReason == ComponentChangedReason.Remove
                || option.Category != optionData.Category || option.SubCategory != optionData.SubCategory)
            {
                try
                {
                    await LoadMenuAsync();
                }
                catch (Exception)
                {
                    // Already logged by LoadMenuAsync.
                    return;
                }
                // Looked up again because the reload replaced the option objects; after a removal
                // this is normally null, and the check below returns.
                option = GetOptionFromList(optionData);
            }
            // A state change or a removal only needs the reload above; the displayed fields and
            // selection are left alone.
            if (optionData.ChangedReason is ComponentChangedReason.StateChanged or ComponentChangedReason.Remove)
            {
                return;
            }
            // The options shown on screen are updated in place, and then the component is selected
            // and scrolled to.
            if (option != null)
            {
                option.Thumb = optionData.Thumb;
                option.Title = optionData.Title;
                option.Code = optionData.Code;
                option.ComponentId = optionData.ComponentId;
                option.Keywords = optionData.Keywords;
                SelectAndScrollToComponent(optionData.ComponentId);
            }
            else
            {
                // The component is still missing even after the reload.
                _logger.Log("The targeted component componentId '" + optionData.ComponentId + "' is not available in the list, but it should ");
            }
        }

        private async void UpdateComponentList(TransferResult result)
        {
            try
            {
                // Only successful transfers reload the menu.
                if (result.IsSuccess)
                {
                    await LoadMenuAsync();
                }
            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                // Rethrowing from an async void method raises the exception on the captured
                // synchronization context, not in the event publisher.
                throw;
            }
        }

        private async Task LoadMenuAsync()
        {
            try
            {
                // The field is replaced before the emptiness check, so an empty result leaves the
                // old section view models on screen while option lookups see the new menu.
                _currentMenu = await _menuService.GetComponentsBasedMenuAsync();
                if (_currentMenu?.MenuSections == null || _currentMenu.MenuSections.Count == 0)
                {
                    return;
                }
                if (!Debugger.IsAttached)
                {
                    // Outside a debugger, the first section whose first item is a grid containing
                    // a ScaledBox option is dropped; with a debugger attached it stays.
                    var menu = _currentMenu.MenuSections.FirstOrDefault(x => x.MenuItems[0] is GridMenuItem g &&
                                                                             g.Options.Any(q => q.Category == ComponentCategory.ScaledBox));
                    _currentMenu.MenuSections.Remove(menu!);
                }

                // Building the new view models before clearing means an exception here leaves the
                // existing list untouched.
                var vms = _currentMenu.MenuSections.Select(x => new MenuSectionViewModel(x)).ToList();

                // The old section view models are disposed before the new ones replace them.
                DisposeAndClearCollections();
                MenuSectionViewModels.AddRange(vms);

            }
            catch (Exception ex)
            {
                _logger.Log(ex);
                throw;
            }
        }

        private void DisposeAndClearCollections()
        {
            foreach (var menuSectionViewModel in MenuSectionViewModels)
            {
                menuSectionViewModel.Dispose();
            }
            MenuSectionViewModels.Clear();
        }

        protected override void OnNavigatedTo(NavigationContext navigationContext)
        {
            var componentId = navigationContext.Parameters.GetValue<string>("ComponentDbId");
            var loadComponentRequired = componentId != null && componentId != _currentComponentId;
            // For example, navigating with "42" and then without any id keeps "42" selected.
            _currentComponentId = componentId ?? _currentComponentId;
            // If the collection fails the IsNotUsable check, the menu loads without being awaited
            // and the selection is handed over as the follow-up call; otherwise the component is
            // selected at once.
            if (MenuSectionViewModels.IsNotUsable())
                AsyncHelpers.RunAsyncMethodWithoutAwait(LoadMenuAsync, _ => SelectAndScrollToComponent(_currentComponentId!), null, true);
            else
                SelectAndScrollToComponent(_currentComponentId!);
        }

        private void NavigateToComponent(string componentId, bool loadComponentRequired)
        {
            if (componentId == null)
            {
                return;
            }
            if (loadComponentRequired)
            {
                var navigationParameter = new NavigationParameters { { "ComponentDbId", componentId } };
                // The catalog navigation carries the id as ComponentDbId, which OnNavigatedTo
                // reads back.
                _navigationService.NavigateTo(NavigationIds.NavCatalog, navigationParameter, true);
            }
            else
            {
                SelectAndScrollToComponent(componentId);

            }
        }

        private void SelectAndScrollToComponent(string componentId)
        {
            // Every grid input receives the id, including those that do not list it.
            MenuSectionViewModels.SelectMany(sectionVm => sectionVm.MenuItemViewModels)
                .OfType<GridInputViewModel>().ToList()
                .ForEach(x => x.SetSelectedOption(componentId));
            ExpandSectionContainingSelectedItem(componentId);
        }

        /// <summary>
        /// Sets Expanded on the menu section that has the selected item
        /// </summary>
        private void ExpandSectionContainingSelectedItem(string componentId)
        {
            // Only the first section that holds the id is expanded, and other sections keep their
            // state.
            var section = MenuSectionViewModels
                .FirstOrDefault(x => x.MenuItemViewModels.OfType<GridInputViewModel>()
                    .Any(g => g.LookupItems.Any(option => option.ComponentId == componentId)));
            if (section != null)
            {
                section.Expanded = true;
            }
            // Raised on the UI thread because the view handler scrolls UI elements; it fires even
            // when no section matched.
            DispatcherHelper.InvokeOnUIThread(() =>
            {
                OnCurrentComponentCodeChanged?.Invoke(componentId);
            });
        }

        #endregion

        /// <summary>
        /// The same instance lasts for the view model's lifetime; LoadMenuAsync clears and refills
        /// it.
        /// </summary>
        public ObservableCollectionEx<MenuSectionViewModel> MenuSectionViewModels { get; } = new();

        #region The Catalog Search Management

        public SearchGroupViewModel SearchGroupVm { get; }

        #endregion

        #region InteractionRequest(s)

        /// <summary>
        /// A public field, assigned once in the constructor.
        /// </summary>
        public DelegateCommand<string?> LoadComponentCommand;

        #endregion

        #region Implementing IToolPaletteWidthAware

        /// <summary>
        /// Defaults to 350 until UpdateDefaultToolPaletteWidth stores a new value, which is kept
        /// without any check.
        /// </summary>
        private double _desiredToolPaletteWidth = 350;


        public void UpdateDefaultToolPaletteWidth(double newWidth)
        {
            _desiredToolPaletteWidth = newWidth;
        }

        public double GetDesiredToolPaletteWidth() => _desiredToolPaletteWidth;

        #endregion
    }
}
