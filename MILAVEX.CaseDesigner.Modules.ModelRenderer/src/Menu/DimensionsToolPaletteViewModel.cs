/*
 * Drives the dimensions palette's regenerate command, which reassembles the model only while the
 * document holds uncommitted parameters and the palette has no validation errors. Each event that
 * can change either condition (validation changes, document parameter changes, navigation to the
 * palette) re-queries the command's CanExecute. A request handler registered at construction
 * applies a similar check before navigation away is allowed. The apply-dimensions keyboard
 * shortcut reaches the same execute path as the button.
 */
using System.ComponentModel;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Commands;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

public class DimensionsToolPaletteViewModel : ToolPaletteViewModelBase, IKeyboardShortcutAware
{
    private readonly IRequestAggregator _requestAggregator;

    public DelegateCommand RegenerateModelCommand { get; }

    protected override double DesiredToolPaletteWidth { get; set; } = 270;


    protected override void OnValidationErrorChanged(DataErrorsChangedEventArgs args)
    {
        RegenerateModelCommand.RaiseCanExecuteChanged();
    }

    private void ExecuteRegenerateModel()
    {
        // The guard is repeated here because HandleKeyboardShortcut calls this method directly,
        // bypassing the command's CanExecute.
        if (!CanExecuteRegenerateModel())
        {
            return;
        }

        DocumentManagerService.ForceAssemble();
        // After reassembly, the uncommitted-parameter state that enabled the command can change,
        // so bound controls are asked to re-query it.
        RegenerateModelCommand.RaiseCanExecuteChanged();
    }

    public DimensionsToolPaletteViewModel(IMenuService menuService, IDocumentManagerService documentManagerService, IEventAggregator eventAggregator,
        IRequestAggregator requestAggregator, ISettingsManager settingsManager) : base(menuService, documentManagerService, eventAggregator)
    {
        // Saving settings triggers a reload of the template menus.
        settingsManager.SettingsSaved += (_,_) => ExecuteReloadTemplateMenus();
        RegenerateModelCommand = new DelegateCommand(ExecuteRegenerateModel, CanExecuteRegenerateModel);
        // Registers this instance with the shared DesignCommands.RegenerateModelCommand, so
        // invoking that shared command reaches this palette.
        DesignCommands.RegenerateModelCommand.RegisterCommand(RegenerateModelCommand);

        _requestAggregator = requestAggregator;

        _requestAggregator.RegisterHandler<CanNavigateRequest, ICanNavigateRequestResponse>(HandleCanNavigate);
    }

    /// <summary>
    /// Uncommitted parameters are checked first, so when both conditions hold the caller receives
    /// the uncommitted-parameters failure rather than the validation one.
    /// </summary>
    private ICanNavigateRequestResponse HandleCanNavigate(CanNavigateRequest request)
    {
        if (DocumentManagerService.HasUncommitedParameters())
        {
            return request.FailWithUncommitedParameters("There are uncommitted parameters or validation errors. Please resolve them before navigating away.");
        }

        if (HasErrors)
        {
            return request.FailWithValidationErrors();
        }

        return request.AllowNavigation();
    }

    private bool CanExecuteRegenerateModel()
    {
        // Example: edited but uncommitted values with no errors give true; no pending edits give
        // false even when everything is valid.
        return DocumentManagerService.HasUncommitedParameters() && !HasErrors;
    }

    protected override Task OnDocParametersChangedAsync(ITemplateParameters templateParameters)
    {
        RegenerateModelCommand.RaiseCanExecuteChanged();
        return Task.CompletedTask;
    }

    protected override Task LoadCustomDataAsync()
    {
        return Task.CompletedTask;
    }

    protected override void OnNavigatedTo(bool contextChanged, NavigationContext navigationContext)
    {
        RegenerateModelCommand.RaiseCanExecuteChanged();
    }

    protected override void OnLoadFinished(bool isSuccess)
    {
        ExpandFirstMenuSection();
    }

    public void HandleKeyboardShortcut(IKeyboardShortcutEvent e)
    {
        if (e is ApplyDimensionsShortcutEvent)
        {
            ExecuteRegenerateModel();
        }
    }
}
