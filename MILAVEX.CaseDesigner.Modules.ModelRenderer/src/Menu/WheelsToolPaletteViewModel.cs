/*
 * Backs the wheels tool palette, which works with castor boards and castors through their
 * services. When document parameters change, the value of AnyCastorBoardPlaced becomes the
 * selected option in every grid input in the menu. Preset components are gathered from the board
 * service first and then the castor service. Presets are applied in that same order, after which
 * selectables are reset and the renderer is refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;
using Prism.Events;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu
{
    public class WheelsToolPaletteViewModel : ToolPaletteViewModelBase, IPresetAware
    {
        private readonly ICastorBoardService _castorBoardService;
        private readonly ICastorService _castorService;
        private readonly IEyeShotModelerService _eyeShotModelerService;

        protected override double DesiredToolPaletteWidth { get; set; } = 270;

        public WheelsToolPaletteViewModel(
            IMenuService menuService,
            IDocumentManagerService documentManagerService,
            IPresetDataService presetDataService,
            ICastorBoardService wheelBoardService,
            ICastorService wheelService,
            IEyeShotModelerService eyeShotModelerService,
            IEventAggregator eventAggregator,
            IMessageDialogService messageDialogService,
            IPopupDialogService popupDialogService
        ) : base(menuService, documentManagerService, eventAggregator)
        {
            _castorBoardService = wheelBoardService;
            _castorService = wheelService;
            _eyeShotModelerService = eyeShotModelerService;
            DefaultPresetViewModel.Attach(this, presetDataService, messageDialogService, popupDialogService);
        }

        protected override async Task OnDocParametersChangedAsync(ITemplateParameters templateParameters)
        {
            // Whatever value is read here goes unchanged to every grid input in the menu.
            var anyWheelBoardPlaced = templateParameters.GetValueOrDefault<string>("AnyCastorBoardPlaced");
            await SelectAndNavigateToComponentAsync(anyWheelBoardPlaced);
        }

        private Task SelectAndNavigateToComponentAsync(string code)
        {
            // Flattens the items of all sections and keeps only GridInputViewModel instances.
            // ToList is needed because ForEach is a List method. The work is synchronous, so an
            // already completed task is returned.
            MenuSections.SelectMany(sectionVm => sectionVm.MenuItemViewModels)
                .OfType<GridInputViewModel>()
                .ToList()
                .ForEach(x => x.SetSelectedOption(code));
            return Task.CompletedTask;
        }

        protected override Task LoadCustomDataAsync()
        {
            return Task.CompletedTask;
        }

        protected override void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext)
        {
            // Only the castor board service sets selectables on navigation; the castor service is
            // not called here.
            _castorBoardService.SetSelectables();
        }

        protected override void OnLoadFinished(bool isSuccess)
        {
            ExpandAllMenuSections();
        }

        public List<PresetComponent> GetPresetComponents()
        {
            // The list returned by the board service is extended in place with the castor
            // components, so board components come first in the result.
            var presetComponents = _castorBoardService.GetPresetComponentsForCurrentConfiguration();
            presetComponents.AddRange(_castorService.GetPresetComponentsForCurrentConfiguration());
            return presetComponents;
        }

        public async Task ApplyPresetAsync(Preset preset)
        {
            // Boards are applied before castors. Selectables are then reset, and the renderer is
            // refreshed last so the view shows both applied changes.
            await _castorBoardService.ApplyPresetAsync(preset);
            await _castorService.ApplyPresetAsync(preset);
            _castorBoardService.SetSelectables();
            _eyeShotModelerService.RefreshRenderer();
        }

        public IPresetViewModel PresetViewModel { get; set; }
    }
}
