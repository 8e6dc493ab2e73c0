/*
 * Backs the padding tool palette and hands preset capture and application to the padding service.
 * On navigation in, it hides the display group named by the document parameter
 * DisplayGroupToHideForPadding and remembers it, so navigation out can show it again. It then has
 * the padding service set selectables. A SearchGroupViewModel is built over the same MenuSections
 * collection the palette uses.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;
using Prism.Events;
using Prism.Regions;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu
{
    public class PaddingToolPaletteViewModel : ToolPaletteViewModelBase, IPresetAware
    {
        private readonly IPaddingService _paddingService;
        private readonly IDisplayGroupService _displayGroupService;
        public IPresetViewModel PresetViewModel { get; set; }

        protected override double DesiredToolPaletteWidth { get; set; } = 270;

        public PaddingToolPaletteViewModel(
            IMenuService menuService,
            IDocumentManagerService documentManagerService,
            IPaddingService paddingService,
            IPresetDataService presetDataService,
            IDisplayGroupService displayGroup,
            IEventAggregator eventAggregator,
            IMessageDialogService messageDialogService,
            IPopupDialogService popupDialogService
        ) : base(menuService, documentManagerService, eventAggregator)
        {
            _paddingService = paddingService;
            _displayGroupService = displayGroup;
            DefaultPresetViewModel.Attach(this, presetDataService, messageDialogService, popupDialogService);

            // Receives the palette's own MenuSections collection rather than a copy, so search
            // works over the sections this view model fills.
            SearchGroupVm = new SearchGroupViewModel(MenuSections);
        }

        public SearchGroupViewModel SearchGroupVm { get; }

        protected override Task LoadCustomDataAsync()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Names the group this palette hid on its last navigation in, or is empty when nothing is
        /// waiting to be restored. OnNavigatedFrom shows that group again and then clears it.
        /// </summary>
        string _hiddenDisplayGroup = string.Empty;
        protected override void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext)
        {
            var displayGroupToHide = DocumentManagerService.GetParameterValue<string>("DisplayGroupToHideForPadding");
            if (_displayGroupService.VisibleGroups.Contains(displayGroupToHide))
            {
                // If the group to hide is the only visible one, it stays visible and the method
                // returns early, which also skips SetSelectables. For example, visible groups of
                // just ["X"] with X to hide leave the view unchanged.
                if (_displayGroupService.VisibleGroups.Length == 1 && _displayGroupService.VisibleGroups.First() == displayGroupToHide)
                    return;
                _displayGroupService.HideDisplayGroup(displayGroupToHide);
                // Recorded only when this palette actually hid the group, so navigating away never
                // shows a group that was hidden by something else.
                _hiddenDisplayGroup = displayGroupToHide;
            }

            _paddingService.SetSelectables();
        }

        protected override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            if (_hiddenDisplayGroup.IsUsable())
            {
                _displayGroupService.ShowDisplayGroup(_hiddenDisplayGroup);
                _hiddenDisplayGroup = string.Empty;
            }
            // The base call runs only after the hidden group has been restored.
            base.OnNavigatedFrom(navigationContext);
        }

        protected override void OnLoadFinished(bool isSuccess)
        {
            ExpandAllMenuSections();
        }

        public List<PresetComponent> GetPresetComponents()
        {
            var presetComponents = new List<PresetComponent>();
            // Copies the service's components into a new list, so callers can change the result
            // without changing the collection the service returned.
            presetComponents.AddRange(_paddingService.GetPresetComponentsForCurrentConfiguration());
            return presetComponents;
        }

        public async Task ApplyPresetAsync(Preset preset)
        {
            await _paddingService.ApplyPresetAsync(preset);
        }
    }
}
