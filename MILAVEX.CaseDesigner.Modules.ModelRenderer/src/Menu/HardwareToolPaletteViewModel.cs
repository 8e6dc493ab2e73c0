/*
 * Backs the hardware palette by tracking which component is currently being picked. Subscriptions
 * made at construction set CurrentPickStateItemCode from the pick-state context on entry and reset
 * it on exit, raising change notification through SetProperty. Navigating to the palette tells the
 * hardware service to use the selectables of the hardware navigation id. A search group view model
 * is built over the base class's menu sections.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using Prism.Events;
using Prism.Regions;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

public class HardwareToolPaletteViewModel : ToolPaletteViewModelBase, IPickStateAware
{
    private IPickStateService? _pickStateService;
    private readonly IHardwareService _hardwareService;

    protected override double DesiredToolPaletteWidth { get; set; } = 270;

    private string _currentPickStateItemCode = string.Empty;

    public HardwareToolPaletteViewModel(IHardwareService hardwareService, IMenuService menuService, IDocumentManagerService documentManagerService, IPickStateService pickStateService, IEventAggregator eventAggregator) : base(menuService, documentManagerService, eventAggregator)
    {
        SearchGroupVm = new SearchGroupViewModel(MenuSections);
        ConfigurePickstate(pickStateService);
        _hardwareService = hardwareService;
    }

    public SearchGroupViewModel SearchGroupVm { get; }

    protected override Task LoadCustomDataAsync()
    {
        return Task.CompletedTask;
    }

    protected override void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext)
    {
        _hardwareService.SetSelectables(NavigationIds.NavHardware);
    }

    protected override void OnLoadFailed(Exception ex)
    {
    }

    protected override void OnLoadFinished(bool isSuccess)
    {
        
    }

    /// <summary>
    /// MemberNotNull tells the compiler that _pickStateService is non-null after this call, so the
    /// constructor can leave the field's assignment to this method.
    /// </summary>
    [MemberNotNull(nameof(_pickStateService))]
    private void ConfigurePickstate(IPickStateService pickStateService)
    {    
        _pickStateService = pickStateService;
            
        _pickStateService.SubscribeEnterPickState(OnEnterPickState);
        _pickStateService.SubscribeExitPickState(OnExitPickState);
    }
         
    public string CurrentPickStateItemCode
    {
        get => _currentPickStateItemCode;
        private set => SetProperty(ref _currentPickStateItemCode, value);
    }

    public void OnEnterPickState(PickStateContext context)
    {
        CurrentPickStateItemCode = context.ComponentId;
    }

    public void OnExitPickState()
    {
        // An empty string, not null, means no pick state; the view tests it with IsNullOrEmpty.
        CurrentPickStateItemCode = string.Empty;
    }
}
