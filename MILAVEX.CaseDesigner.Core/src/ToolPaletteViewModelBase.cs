/*
 * Base view model for a tool palette that builds its menu sections from the menu service for the
 * active document and keeps them current. The constructor hooks three inputs: document parameter
 * changes, a debug reload command and component-saved events. Navigating to a different active
 * document starts a background load. That load runs the menu load and the derived class's custom
 * data load together, sets IsMenuLoading around them, then raises OnLoadCustomDataFinished and
 * calls OnLoadFinished. Parameter changes patch existing sections in place, while saved components
 * either update matching lookup options or rebuild the menu. Derived classes supply custom
 * loading, navigation handling, load-finished handling and the palette width.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Common;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core
{
    /// <summary>
    /// Holds three pieces of shared state: MenuSections (what the view binds to), CurrentMenu (the
    /// model those sections were built from) and _currentDocumentId (the document the menu was last
    /// loaded for).
    /// </summary>
    public abstract class ToolPaletteViewModelBase : ViewModelBase, IToolPaletteViewModelBase, IToolPaletteWidthAware, ILoadingStateAware, INotifyPropertyChanged, ILoadingStateImplementor
    {
        private bool _isMenuLoading;
        private bool _isPresetExpanded;

        protected ToolPaletteViewModelBase(
            IMenuService menuService, 
            IDocumentManagerService documentManagerService,
            IEventAggregator eventAggregator)
        {
            this.MenuService = menuService;
            this.DocumentManagerService = documentManagerService;
            // Parameter edits on the active document are routed to
            // ActiveDocumentParametersChanged, which patches sections instead of rebuilding them.
            this.DocumentManagerService.ActiveDocumentParametersChanged += this.ActiveDocumentParametersChanged;
            this.ReloadTemplateMenusCommand = new DelegateCommand(this.ExecuteReloadTemplateMenus);
            // Registers this instance's reload command with the shared debug command, so invoking
            // that debug command reloads this palette along with any others registered there.
            DebugCommands.ReloadTemplateMenusCommand.RegisterCommand(this.ReloadTemplateMenusCommand);
            // Saved components are handled by UpdateComponentData, which either edits lookup
            // options in place or reloads the menu.
            eventAggregator.GetEvent<ComponentSavedEvent>().Subscribe(UpdateComponentData);
        }

        public ObservableCollectionEx<MenuSectionViewModel> MenuSections { get; } = new ObservableCollectionEx<MenuSectionViewModel>();

        /// <summary>
        /// The document manager service.
        /// </summary>
        public IDocumentManagerService DocumentManagerService { get; }

        private IMenuService MenuService { get; }

        private DelegateCommand ReloadTemplateMenusCommand { get; }

        /// <summary>
        /// Set only by LoadMenuAsync and may be null when the service returned no sections;
        /// GetBoundMenuParametersSnapshot checks for that.
        /// </summary>
        protected ToolMenu CurrentMenu { get; private set; }

        public bool IsMenuLoading
        {
            get => this._isMenuLoading;
            protected set
            {
                // The setter is marshalled to the UI thread because LoadDataAsyncInternal sets it
                // before and after awaits that may resume off the UI thread.
                var isLoading = DispatcherHelper.InvokeOnUIThread(() => this.SetProperty(ref this._isMenuLoading, value));
            }
        }

        public bool IsPresetExpanded
        {
            get => this._isPresetExpanded;
            set => this.SetProperty(ref this._isPresetExpanded, value);
        }

        protected void ExecuteReloadTemplateMenus()
        {
            // Runs the load without awaiting it; completion goes to OnLoadFinishedInternal and
            // exceptions go to OnLoadFailed.
            AsyncHelpers.RunAsyncMethodWithoutAwait(
                () => this.LoadDataAsyncInternal(),
                this.OnLoadFinishedInternal,
                this.OnLoadFailed,
                true);
        }

        #region event handlers

        protected sealed override void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.IsPresetExpanded = false;

            // _currentDocumentId starts as Guid.Empty, so the first navigation with an active
            // document counts as a change and loads the menu. A return to the same document only
            // calls OnNavigatedTo(false, ...), with no reload.
            if (this.DocumentManagerService.ActiveDocument is null || this._currentDocumentId.Equals(this.DocumentManagerService.ActiveDocument.Id))
            {
                this.OnNavigatedTo(false, navigationContext);
                return;
            }

            this.OnNavigatedTo(true, navigationContext);
            // The id is recorded before the reload starts, so another navigation to the same
            // document during the load does not start a second one.
            this._currentDocumentId = this.DocumentManagerService.ActiveDocument.Id;
            this.ExecuteReloadTemplateMenus();
        }

        private void OnLoadFinishedInternal(bool success)
        {
            this.OnLoadFinished(success);
        }

        private async Task LoadDataAsyncInternal()
        {
            this.IsMenuLoading = true;

            // Both tasks are started before anything is awaited, so they run concurrently. If
            // either throws, WhenAll rethrows, OnLoadCustomDataFinished is not raised, and the
            // finally block still clears the loading flag.
            var loadMenuTask = this.LoadMenuAsync();
            var loadCustomDataTask = this.LoadCustomDataAsync();

            try
            {
                await Task.WhenAll(loadMenuTask, loadCustomDataTask);
                this.RaiseOnLoadCustomDataFinished();
            }
            finally
            {
                this.IsMenuLoading = false;
            }
        }

        protected virtual void OnLoadFailed(Exception ex)
        {
            // Default implementation - can be overridden by derived classes
        }

        protected abstract Task LoadCustomDataAsync();
        protected abstract void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext);
        protected abstract void OnLoadFinished(bool isSuccess);
        
        /// <summary>
        /// Handles additional parameter changes in derived classes.
        /// </summary>
        protected virtual Task OnDocParametersChangedAsync(ITemplateParameters templateParameters)
        {
            // Default: do nothing
            return Task.CompletedTask;
        }

        protected void ExpandFirstMenuSection()
        {
            if (this.MenuSections.Count == 0)
            {
                return;
            }

            this.MenuSections[0].Expanded = true;
        }

        protected void ExpandAllMenuSections()
        {
            foreach (var menuSectionViewModel in this.MenuSections)
            {
                menuSectionViewModel.Expanded = true;
            }
        }

        #endregion

        #region menu display context methods
        /// <summary>
        /// Patches the existing sections rather than rebuilding them, so section view models and
        /// their expanded state survive a parameter edit.
        /// </summary>
        private async void ActiveDocumentParametersChanged(object sender, ITemplateParameters e)
        {
            var currentDocument = this.DocumentManagerService.ActiveDocument;
            var dependentParameterNames = new List<string>();
            // Only the names of the changed parameters are passed on; the menu service decides
            // whether this palette's display context depends on any of them.
            dependentParameterNames.AddRange(e.Select(
                ep => ep.Name));

            var displayContextNeedsRefresh =
                await this.MenuService.DisplayContextDependsOnParameters(currentDocument, dependentParameterNames, this.DisplayContext);
            if (!displayContextNeedsRefresh)
            {
                return;
            }

            var toolMenu = await this.GetMenuSectionsAsync(this.DocumentManagerService.ActiveDocument);
            if (toolMenu == null)
            {
                return;
            }

            // go through each freshly defined menu section and patch the menu items in the current sections
            foreach (var freshMenuSection in toolMenu.MenuSections)
            {
                if (freshMenuSection is null)
                {
                    continue;
                }
                // find the menu section with the same key
                var sectionToPatch = this.MenuSections.FirstOrDefault(ms => ms.MenuSectionModel == freshMenuSection);
                sectionToPatch?.PatchMenuItems(freshMenuSection);
            }

            // now let derived classes handle any additional parameter changes
            await this.OnDocParametersChangedAsync(e);
        }
        #endregion

        private async Task<ToolMenu?> GetMenuSectionsAsync(IDocument? document)
        {
            var menu = await this.MenuService.GetMenuAsync(document, this.DisplayContext);
            // No sections yields null, which leaves LoadMenuAsync with a null CurrentMenu and an
            // empty MenuSections.
            if (menu.MenuSections.IsNullOrEmpty())
            {
                return null;
            }
            var allMenuItems = new List<IMenuItem>();
            allMenuItems.AddRange(menu.MenuSections.SelectMany(m => m.MenuItems));
            // allMenuItems is a local list, so Reduce changes only which items the grid pass below
            // visits, not the sections' own item collections.
            allMenuItems.Reduce(x => !x.Visible);

            var gridInputs = allMenuItems.OfType<GridMenuItem>();
            foreach (var gridMenuItem in gridInputs)
            {
                if (gridMenuItem.AddFirstOptionNull)
                {
                    // The placeholder goes in at index 0 of the grid item's own Options, so it
                    // shows as the first choice in the returned menu.
                    gridMenuItem.Options.Insert(0,
                        new ExtendedLookupOption
                        {
                            Thumb = FallBackImages.NullValueIcon32,
                            ComponentId = null,
                            Title = "< No Selection >"
                        });
                }
            }

            return menu;
        }

        private Guid _currentDocumentId = Guid.Empty;

        private async Task LoadMenuAsync()
        {
            var document = this.DocumentManagerService.ActiveDocument;
            if (document == null) 
            {
                return;
            }
            
            // Get the current menu and update section collection
            var menu = await this.GetMenuSectionsAsync(document);
            // The await may finish after the user switches documents; a result for a document that
            // is no longer active is discarded and the current sections are kept.
            if (this.DocumentManagerService.ActiveDocument?.Id != document.Id)
            {
                return;
            }

            // Clear existing menu sections and dispose their resources
            this.ClearAndDisposeMenuSections();
            this.CurrentMenu = menu;
            
            // Create new MenuSectionViewModels for each MenuSection
            // The menu items are already set up in each MenuSection from the MenuService
            var menuSectionViewModels = this.CurrentMenu?.MenuSections.Select(x => new MenuSectionViewModel(x)).ToList();
            if (menuSectionViewModels.IsUsable())
            {
                this.MenuSections.AddRange(menuSectionViewModels);
            }
        }

        protected ITemplateParameters GetBoundMenuParametersSnapshot()
        {
            // Example: if the menu items bind "Width" and "Height" and the active document has
            // Width, Height and Color, the snapshot holds only Width and Height.
            if (CurrentMenu == null) return TemplateParameters.Empty;
            var menuParamNames = CurrentMenu.MenuSections
                .SelectMany(x => x.MenuItems)
                .Select(x => x.BindingName)
                .ToList();
            return new TemplateParameters(this.DocumentManagerService.ActiveDocument.Parameters.Where(p => menuParamNames.Contains(p.Name)));
        }

        private void ClearAndDisposeMenuSections()
        {
            try
            {
                // If any Dispose throws, the loop stops and Clear is skipped, so the remaining
                // sections stay in the collection.
                foreach (var section in this.MenuSections)
                {
                    section.Dispose();
                }
                this.MenuSections.Clear();
            }
            catch (Exception exception)
            {
                // Ignore any errors when clearing menu sections as it's not critical
            }
        }

        public event EventHandler OnLoadCustomDataFinished;
        
        private void RaiseOnLoadCustomDataFinished()
        {
            this.OnLoadCustomDataFinished?.Invoke(this, System.EventArgs.Empty);
        }

        #region dispose

        /// <inheritdoc />
        public override void Dispose()
        {
            this.ClearAndDisposeMenuSections();
            base.Dispose();
        }

        /// <summary>
        /// The palette reports errors when any item view model deriving from ViewModelBase has
        /// them, as well as the base errors.
        /// </summary>
        public override bool HasErrors => base.HasErrors || this.MenuSections.SelectMany(x => x.MenuItemViewModels)
            .OfType<ViewModelBase>().Any(vm => vm.HasErrors);

        #endregion dispose

        #region component/menu management
        private List<GridInputViewModel> GetInputViewModelsByCategory(ComponentCategory category, ComponentSubCategory subCategory)
        {
            // Items of the three grid-like types must be GridInputViewModel, otherwise Cast
            // throws. An item matches when its category or its sub-category fits.
            var viewModels = this.MenuSections.SelectMany(m => m.MenuItemViewModels
                       .Where(x => new[] { MenuItemType.SelectGridInput, MenuItemType.ItemGridInput, MenuItemType.DropdownInput }.Contains(x.MenuItemType))
                       .Cast<GridInputViewModel>()
                       .Where(x => x.IsForCategory(category) || x.IsForSubCategory(subCategory)))
                       .ToList();
            if (viewModels.Count != 0)
            {
                return viewModels;
            }
            return new List<GridInputViewModel>();
        }

        private List<GridInputViewModel> GetInputViewModelsByOptionId(int id, bool isUserComponent)
        {
            var viewModels = new List<GridInputViewModel>();
            viewModels.AddRange(this.MenuSections.SelectMany(m => m.MenuItemViewModels
                                .Where(x => new[] { MenuItemType.SelectGridInput, MenuItemType.ItemGridInput, MenuItemType.DropdownInput }.Contains(x.MenuItemType))
                                .Cast<GridInputViewModel>())
                                .Where(x => x.LookupItems.Any(a => a.Id == id && a.IsUserComponent == isUserComponent)));
            return viewModels;
        }

        protected bool ContainsLookupItem(string bindingName, string componentId)
        {
            return this.MenuSections.SelectMany(m => m.MenuItemViewModels
                       .Where(x => new[] { MenuItemType.SelectGridInput, MenuItemType.ItemGridInput, MenuItemType.DropdownInput }.Contains(x.MenuItemType))
                       .Cast<GridInputViewModel>())
                       .Where(x => x.BindingName == bindingName)
                       .Any(x => x.LookupItems.Any(a => a.ComponentId == componentId));
        }

        /// <summary>
        /// Unlike ExecuteReloadTemplateMenus, this skips the custom data load and IsMenuLoading,
        /// and reports success whenever at least one section exists.
        /// </summary>
        protected async Task ReloadMenuAsync()
        {
            await this.LoadMenuAsync();
            this.OnLoadFinished(this.MenuSections.Count > 0);
        }

        private async void UpdateComponentData(ComponentSavedEventArgs savedArgs)
        {
            if (savedArgs == null)
                return;
            // Delete, Activate/Deactivate, or change Category with selected Component
            var viewModels = this.GetInputViewModelsByCategory(savedArgs.Category, savedArgs.SubCategory);
            if (viewModels == null || viewModels.Count == 0)
            {
                return;
            }

            // Structural changes such as new, removed or re-categorised options require rebuilding
            // the sections; anything else is patched below.
            if (ReloadMenuRequired(savedArgs))
            {
                await this.LoadMenuAsync();
                this.OnLoadFinished(this.MenuSections.Count > 0);
                return;
            }

            // Title, Thunb(Image), etc
            foreach (var vm in viewModels)
            {
                var option = vm.LookupItems.FirstOrDefault(o => o.Id.Equals(savedArgs.Id) && o.IsUserComponent == savedArgs.IsUserComponent);
                // Inactive components only reach this point when no input currently lists them, so
                // nothing is updated for them.
                if (savedArgs.Active && option != null)
                {
                    option.Code = savedArgs.Code;
                    option.Title = savedArgs.Title;
                    option.Thumb = savedArgs.Thumb;
                    option.Keywords = savedArgs.Keywords;
                }
            }
        }
        /// <summary>
        /// Category or SubCategory changed
        /// UserComponnent added
        /// </summary>
        /// <param name="savedArgs"></param>
        /// <returns></returns>
        private bool ReloadMenuRequired(ComponentSavedEventArgs savedArgs)
        {
            // id/isUserComponent cannot change and this should already be selected, so all the other changes might be new options to be added
            var viewModels = this.GetInputViewModelsByOptionId(savedArgs.Id, savedArgs.IsUserComponent);
            if (viewModels.Count != 0)
            {
                // An input that already lists the component but matches neither its new category
                // nor its new sub-category means the category changed.
                if (viewModels.Any(x => !x.IsForCategory(savedArgs.Category) && !x.IsForSubCategory(savedArgs.SubCategory)))
                {
                    return true;
                }
            }
            // Reloads when "listed somewhere" differs from "should be listed". Listed and active
            // and shown gives false, so the option is patched. Unlisted but active and shown gives
            // true, to add it. Listed but inactive or hidden gives true, to remove it. Unlisted
            // and not shown gives false.
            return (viewModels.Count != 0) != (savedArgs != null && savedArgs.Active && savedArgs.ShowInSelectionLists);
        }
        #endregion component/menu management

        #region width
        public void UpdateDefaultToolPaletteWidth(double newWidth)
        {
            // The value is stored through the abstract property, so the derived class decides
            // where the width lives.
            this.DesiredToolPaletteWidth = newWidth;
        }

        public double GetDesiredToolPaletteWidth()
        {
            return this.DesiredToolPaletteWidth;
        }
        /// <summary>
        /// Backs both width methods above; each derived palette supplies its own storage and
        /// default.
        /// </summary>
        protected abstract double DesiredToolPaletteWidth { get; set; }

        #endregion
    }
}
