/*
 * Backs the materials tool palette. It reports the active document's altered template components
 * as preset components. When a preset is applied, it reloads the menu if any of the preset's
 * parameters is missing from the lookup items. Preset handling is attached in the constructor, and
 * every menu section is expanded once loading finishes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;
using Prism.Events;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu
{
    public class MaterialsToolPaletteViewModel : ToolPaletteViewModelBase, IPresetAware
    {
        /// <summary>
        /// Supplies the modeler entities that GetPresetComponents looks up by unique reference.
        /// </summary>
        private readonly IEyeShotModelerService _eyeShotModelerService;
        private readonly IHardwareService _hardwareService;
        private readonly IPanelService _panelService;

        protected override double DesiredToolPaletteWidth { get; set; } = 270;

        public MaterialsToolPaletteViewModel(
            IMenuService menuService,
            IDocumentManagerService documentManagerService,
            IEyeShotModelerService eyeShotModelerService,
            IPresetDataService presetDataService,
            IHardwareService hardwareService,
            IPanelService panelService,
            IEventAggregator eventAggregator,
            EyeShotRendererService eyeShotRendererService,
            IMessageDialogService messageDialogService,
            IPopupDialogService popupDialogService
        ) : base(menuService, documentManagerService, eventAggregator)
        {
            DefaultPresetViewModel.Attach(this, presetDataService, messageDialogService, popupDialogService);
            _eyeShotModelerService = eyeShotModelerService;
            _hardwareService = hardwareService;
            _panelService = panelService;
        }

        public IPresetViewModel PresetViewModel { get; set; }

        public List<PresetComponent> GetPresetComponents()
        {
            var presetComponents = new List<PresetComponent>();
            // Maps each altered component's UniqueReference to its ComponentId. ToDictionary
            // throws if two components share a reference, so references must be unique within the
            // active document.
            var dict = DocumentManagerService.ActiveDocument.AlteredTemplateComponents.ToDictionary(x => x.UniqueReference, x => x.ComponentId);
            foreach (var pair in dict)
            {
                // Components with no matching entity in the modeler are skipped, so the result can
                // be shorter than the altered list, or empty.
                var entity = _eyeShotModelerService.ModelerEntities.ById(pair.Key);
                if (entity != null)
                {
                    presetComponents.Add(entity.ToPresetComponent(pair.Value));
                }
            }
            return presetComponents;
        }

        public async Task ApplyPresetAsync(Preset preset)
        {
            // The flag starts true and is cleared as soon as ContainsLookupItem fails to find one
            // parameter's name and value pair. For example, A=1 found and B=2 not found leave it
            // false, which triggers a reload.
            var materialsNotFound = true;
            var materialKeys = preset.Parameters;
            foreach (var pair in materialKeys)
            {
                if (!ContainsLookupItem(pair.Name, pair.Value.ToString()))
                    materialsNotFound = false;
            }

            if (!materialsNotFound)
            {
                // The menu reloads at most once per call, however many parameters were not found.
                await ReloadMenuAsync();
            }
        }

        protected override Task LoadCustomDataAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Navigation here does nothing: no display group is hidden and no selectables are set.
        /// </summary>
        protected override void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext)
        {
            
        }

        protected override void OnLoadFinished(bool isSuccess)
        {
            ExpandAllMenuSections();
        }
    }
}
