using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Logging;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Core.Menu;
using Prism.Events;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.Menu
{
	public class AdditionalComponentsPaletteViewModel : ViewModelBase, IToolPaletteWidthAware
	{
		private readonly IMenuService _menuService;
		private readonly ILogger _logger;
		private ToolMenu? _currentMenu;

		public SearchGroupViewModel SearchGroupVm { get; }

		public ObservableCollectionEx<MenuSectionViewModel> MenuSectionViewModels { get; private set; } = new ObservableCollectionEx<MenuSectionViewModel>();

		public AdditionalComponentsPaletteViewModel(IMenuService menuService, IEventAggregator eventAggregator, ILogger logger)
		{
			_menuService = menuService;
			_logger = logger;
			// The search group is built on the same collection instance, so it is refilled in
			// place and never replaced.
			SearchGroupVm = new SearchGroupViewModel(MenuSectionViewModels);
			eventAggregator.GetEvent<ComponentSavedEvent>().Subscribe(UpdateComponentData);
		}

		public double GetDesiredToolPaletteWidth() => 270;

		public void UpdateDefaultToolPaletteWidth(double newWidth) { }

		protected override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
		{
			// only load if we don't already have data.
			if (MenuSectionViewModels.IsNotUsable())
			{
				AsyncHelpers.RunAsyncMethodWithoutAwait(LoadMenuAsync);
			}
		}

		private async Task LoadMenuAsync()
		{
			try
			{
				_currentMenu = await _menuService.GetComponentsBasedMenuAsync();

				// Get the menu sections for this menu.
				if (_currentMenu?.MenuSections == null || _currentMenu.MenuSections.Count == 0)
				{
					return; // With empty list.
				}

				List<MenuSectionViewModel> newSections = new();
				newSections.AddRange(_currentMenu.MenuSections.Select(x => new MenuSectionViewModel(x)));

				// create new menu sections, and menu items.
				List<MenuSectionViewModel> menuSections = newSections;

				// Old sections are disposed before clearing so their resources are released before
				// the new ones are shown.
				DisposeAndClearCollections();
				MenuSectionViewModels.AddRange(menuSections);
			}
			catch (Exception ex)
			{
				_logger.Log(ex);
				// Rethrown after logging so the awaiting caller still sees the failure.
				throw;
			}
		}

		private void DisposeAndClearCollections()
		{
			foreach (MenuSectionViewModel menu in MenuSectionViewModels)
			{
				menu.Dispose();
			}
			MenuSectionViewModels.Clear();
		}

		/// <summary>
		/// An unknown component id or ownership, or a removal, means the menu is stale, so the whole menu is
		/// reloaded instead of patched; a null event also lands here and triggers a reload.
		/// </summary>
		private async void UpdateComponentData(ComponentSavedEventArgs optionData)
		{
			var option = GetOptionFromList(optionData);
            if (option == null || optionData.ChangedReason == ComponentChangedReason.Remove)
            {
				try
				{
					await LoadMenuAsync();
				}
				catch (Exception)
				{
					// Already logged by LoadMenuAsync.
				}
				return;
            }

			// Edits are applied in place to the option already bound in the palette, so no reload
			// or view model rebuild happens.
			if (optionData.ChangedReason == ComponentChangedReason.Edit && option != null)
			{
				option.Thumb = optionData.Thumb;
				option.Title = optionData.Title;
				option.Code = optionData.Code;
				option.ComponentId = optionData.ComponentId;
				option.Keywords = optionData.Keywords;
			}
        }

		private IEnumerable<ExtendedLookupOption> GetAllExtendedOptions()
		{
			if (_currentMenu != null)
			{
				// Only lookup list and shared lookup list items are cast to GridMenuItem; other
				// item types are skipped so the cast cannot fail on them.
				return _currentMenu.MenuSections.SelectMany(m => m.MenuItems.Where(x => new[] { MenuItemType.LookupList, MenuItemType.SharedLookupList}.Contains(x.MenuItemType)).Cast<GridMenuItem>().SelectMany(x => x.Options));
			}

			return Enumerable.Empty<ExtendedLookupOption>();
		}

		private ExtendedLookupOption? GetOptionFromList(ComponentSavedEventArgs? optionData)
        {
			if(optionData is null)
            {
				// no data, return.
				return null;
            }

			// try to find the options in our already present data.
			return GetAllExtendedOptions().FirstOrDefault(o => o.ComponentId.Equals(optionData.ComponentId) && o.IsUserComponent == optionData.IsUserComponent);
		}
	}
}
