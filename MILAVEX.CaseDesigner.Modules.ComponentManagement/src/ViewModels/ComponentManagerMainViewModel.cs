/*
 * Drives the component editing screen by tying the component manager, which holds the current
 * ComponentStore, to the 3D designer service and to five child configurator view models. Commands
 * reach handlers here either as local commands or through shared composite commands in
 * ComponentManagerCommands. Loading starts from navigation: lookup data is fetched, then the
 * component is loaded and its asset is pushed into the designer. Saving and publishing share one
 * pipeline. It has each child configurator commit its edits, then fills the id, size, properties
 * and asset bytes, calls the manager, and publishes a ComponentSavedEvent. Many bound flags are
 * derived rather than stored, so UpdateControlStateProperties must be raised after any change they
 * read.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Data;
using System.Windows.Input;

using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;

using devDept.Eyeshot;
using devDept.Geometry;
using devDept.Graphics;

using Microsoft.Win32;

using MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls;

using MILAVEX.CaseDesigner.Models;

using Prism.Commands;
using Prism.Events;
using Prism.Logging;
using Prism.Regions;
using Prism.Services.Dialogs;

using System.Windows;
using System.Diagnostics.CodeAnalysis;

using ICollectionView = System.ComponentModel.ICollectionView;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.ViewModels;

/// <summary>
/// The save pipeline calls EnableLoadingState and DisableLoadingState around each save, and
/// HandleKeyboardShortcut routes the save shortcut into that same pipeline.
/// </summary>
public class ComponentManagerMainViewModel : ViewModelBase, IKeyboardShortcutAware, ILoadingStateAware, ILoadingStateImplementor
{
    private readonly GeneralSettings _generalSettings;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly ILogger _logger;
    private readonly ISystemDialogService _systemDialogService;
    private readonly IEnumerable<ISettings> _settings;
    private readonly IComponentManager _componentManager;
    private readonly IDesignerService _designerService;
    private readonly IPopupDialogService _popupDialogService;
    private readonly IComponentPropertyTransferService _componentPropertyTransferService;
    private readonly IMessageDialogService _messageDialogService;
    /// <summary>
    /// Count 1 makes DoSave calls from the buttons and from the keyboard shortcut wait for each
    /// other instead of committing and saving at the same time.
    /// </summary>
    private readonly SemaphoreSlim _saveCommandSemaphoreSlim = new(1);
    
    private bool _readyForUse;
    /// <summary>
    /// A gate that is closed during a save and during a component switch; CanExecuteSaveComponent
    /// combines it with the component's own state.
    /// </summary>
    private bool _canExecuteSave = true;
    /// <summary>
    /// Assigned by SetupEvents in the constructor; both save and remove publish through it.
    /// </summary>
    private ComponentSavedEvent _componentChangedEvent = null!;
    private projectionType _projectionMode;
    /// <summary>
    /// These child view models are created in SetupChildVms and also held in ControlViewModels,
    /// whose order is the commit order used by DoSave.
    /// </summary>
    private DrillingsConfiguratorViewModel _drillingsConfiguratorVm = null!;
    private InsertionPointConfiguratorViewModel _insertionPointConfiguratorVm = null!;
    private SplitSnapLineConfiguratorViewModel _parentSnappingConfiguratorVm = null!;
    private DxfConfiguratorViewModel _dxfConfiguratorVm = null!;
    private ToolShapeConfiguratorViewModel _toolShapeConfiguratorVm = null!;

    public ComponentManagerMainViewModel(
        IDocumentManagerService documentManagerService,
        IDesignerService designDesignerService,
        ISystemDialogService systemDialogService,
        IEnumerable<ISettings> settings,
        IEventAggregator eventAggregator,
        ILogger logger,
        IComponentManager componentManager,
        IPopupDialogService popupDialogService,
        IMessageDialogService messageDialogService,
        IComponentPropertyTransferService componentPropertyTransferService)
    {
        _settings = settings;
        _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
        // Every general settings change is re-raised under the same property name on this view
        // model, which is how the UnitSystem binding updates.
        _generalSettings.PropertyChanged += (_, args) => base.RaisePropertyChanged(args.PropertyName);
                
        _designerService = designDesignerService;
        // Any asset change in the designer re-evaluates HasAsset, ShowImportButton, AllowEditAsset
        // and the other derived flags.
        _designerService.AssetChanged += (_, _) => UpdateControlStateProperties();


        _logger = logger;
        _componentManager = componentManager;
        _popupDialogService = popupDialogService;
        _componentPropertyTransferService = componentPropertyTransferService;
        _messageDialogService = messageDialogService;
        _componentManager.LoadingFinished += ComponentManagerOnLoadingFinished;
        // The manager replaces the ComponentStore, so this view model has to re-hook to the new
        // store and refresh its filters.
        _componentManager.ComponentStoreChanged += (_, _) => UpdateStateAfterCurrentComponentChanged();
        
        _documentManagerService = documentManagerService;
        _systemDialogService = systemDialogService;

        ControlViewModels = new ObservableCollection<ConfiguratorControlBase>();
        FastenersLookupList = new ObservableCollection<ExtendedLookupOption>();

        // SetupEvents runs before any command can fire, so _componentChangedEvent is set before a
        // save or a remove publishes through it. The final call raises the initial state of every
        // flag.
        SetupCommands();
        SetupEvents(eventAggregator);
        SetupChildVms();
        UpdateControlStateProperties();
    }

    /// <summary>
    /// The bool payload is ignored. Category views are rebuilt, and fasteners are loaded only if
    /// the list is still empty.
    /// </summary>
    private void ComponentManagerOnLoadingFinished(object? sender, bool e)
    {
        SetupCategoryLookupLists();
        SetupFastenersLookups();
    }

    #region Commands

    public DelegateCommand<string> LoadThumbnailCommand { get; private set; }
    public ICommand DeleteThumbnailCommand { get; private set; }
    public ICommand BrowseComponentOnlineCommand { get; private set; }
    
    [MemberNotNull(nameof(LoadThumbnailCommand))]
    [MemberNotNull(nameof(DeleteThumbnailCommand))]
    [MemberNotNull(nameof(BrowseComponentOnlineCommand))]
    private void SetupCommands()
    {
        LoadThumbnailCommand = new DelegateCommand<string>(LoadThumbnailCommandHandler);
        DeleteThumbnailCommand = new DelegateCommand(DeleteThumbnailCommandHandler).ObservesCanExecute(() => CanDeleteThumbnail);
        BrowseComponentOnlineCommand = new DelegateCommand(ExecuteBrowseComponentOnlineCommand)
            .ObservesCanExecute(() => CanNavigateUsingUrl);

        ComponentManagerCommands.ExportToExcelCommand.RegisterCommand(
            new DelegateCommand(ExecuteExportToExcelCommand));
        ComponentManagerCommands.ImportFromExcelCommand.RegisterCommand(
            new DelegateCommand(ExecuteImportFromExcelCommand));

        ComponentManagerCommands.ExportAsset3DCommand.RegisterCommand(
            new DelegateCommand(ExportStepCommandHandler));
        
        ComponentManagerCommands.NewComponentCommand.RegisterCommand(
            new DelegateCommand(NewComponentCommandHandler));
        ComponentManagerCommands.CopyToNewComponentCommand.RegisterCommand(
            new DelegateCommand(CopyToNewComponentCommandHandler)
                .ObservesCanExecute(() => CanExecuteCopyToNewComponent));
        ComponentManagerCommands.SaveComponentCommand.RegisterCommand(
            new DelegateCommand(SaveComponentCommandHandler)
                .ObservesCanExecute(() => CanExecuteSaveComponent));
        ComponentManagerCommands.SaveComponentToApiCommand.RegisterCommand(
            new DelegateCommand(SaveComponentToApiCommandHandler)
                .ObservesCanExecute(() => CanExecutePublishComponent));
        ComponentManagerCommands.RemoveComponentCommand.RegisterCommand(
            new DelegateCommand(RemoveComponentCommandHandler)
                .ObservesCanExecute(() => CanExecuteRemoveComponent));

        ComponentManagerCommands.ImportAsset3DCommand.RegisterCommand(new DelegateCommand(ImportAsset3DCommandHandler));
        ComponentManagerCommands.DeleteAsset3DCommand.RegisterCommand(
            new DelegateCommand(RemoveAsset3DCommandHandler));
        ComponentManagerCommands.ToggleViewPortViewMode.RegisterCommand(
            new DelegateCommand(ToggleViewPortViewModeCommandHandler));
        ComponentManagerCommands.ToggleDimensionsVisibility.RegisterCommand(
            new DelegateCommand(ToggleDimensionsVisibilityCommandHandler));
    }

    /// <summary>
    /// The dialog opens in the user document folder. The default name is the component code with
    /// slashes replaced, so "AB/12" becomes "AB_12". Returns null when the dialog is not confirmed
    /// with OK.
    /// </summary>
    private string? ShowFileSaveDialog(FileFilters fileTypes, string? defaultFileName = null)
    {
        var saveResult = _systemDialogService.ShowSaveFileDialog(
            PathConstants.UserDocumentPath,
            defaultFileName ?? CurrentComponent.Code.Replace("/", "_"),
            fileTypes);

        return saveResult.ButtonResult == ButtonResult.OK ? saveResult.FileName : null;
    }
 

    private async void ExecuteImportFromExcelCommand()
    {
        var dlgResult = _systemDialogService.ShowOpenFileDialog(PathConstants.UserDocumentPath, FileFilters.Excel);
        var fileName = dlgResult.FileName;

        // A cancelled dialog yields an empty file name, so nothing is imported.
        if (fileName.IsNullOrEmpty())
        {
            return;
        }

        var result = await _componentPropertyTransferService.ImportFromExcelFile(fileName);

        // The template menus are reloaded only on success, and before the success message appears.
        if (result.IsSuccess)
            DebugCommands.ReloadTemplateMenusCommand.Execute(null);
        if (result.IsSuccess)
        {
            _popupDialogService.PopupSuccessMessage(result.Message);
        }
        else
        {
            _popupDialogService.PopupErrorMessage(result.Message);
        }
    }

    private async void ExecuteExportToExcelCommand()
    {
        // Excel export always proposes "ComponentsExport" as the name. The chosen path is also
        // passed to the success popup.
        var saveFileResult = ShowFileSaveDialog(FileFilters.Excel, "ComponentsExport");

        if (saveFileResult == null)
        {
            return;
        }

        TransferResult result = await _componentPropertyTransferService.ExportToExcelFile(saveFileResult);

        if (result.IsSuccess)
        {
            _popupDialogService.PopupSuccessMessage(result.Message,saveFileResult);
        }
        else
        {
            _popupDialogService.PopupErrorMessage(result.Message);
        }
    }

    private void ExecuteBrowseComponentOnlineCommand()
    {
        // This repeats the CanNavigateUsingUrl guard for the case where the handler is invoked
        // directly. UseShellExecute makes the shell open the URL with its registered handler.
        if (CurrentComponent.IsEmptyComponentStore || CurrentComponent.Url.IsNullOrEmpty())
        {
            return;
        }

        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
        {
            FileName = CurrentComponent.Url!,
            UseShellExecute = true
        });
    }

    private void ExportStepCommandHandler()
    {
        var saveFileResult = ShowFileSaveDialog(FileFilters.Step);

        if (saveFileResult == null)
        {
            return;
        }

        // ExportAsset returns nothing here, so the success popup follows unconditionally once a
        // path was chosen.
        _designerService.ExportAsset(saveFileResult);

        _popupDialogService.PopupSuccessMessage($"Export to {Path.GetFileName(saveFileResult)} succeeded");
    }

    private void NewComponentCommandHandler()
    {
        try
        {
            // ReadyForUse is false while the component is replaced and is restored in finally,
            // even if the manager throws.
            ReadyForUse = false;
            _componentManager.NewComponent(CurrentUserIsAdmin);
            _designerService.ClearAsset();
        }
        finally
        {
            ReadyForUse = true;
        }
    }

    private void CopyToNewComponentCommandHandler()
    {
        try
        {
            ReadyForUse = false;
            _componentManager.CopyToNewComponent(CurrentUserIsAdmin);
        }
        finally
        {
            ReadyForUse = true;
        }
    }

    /// <summary>
    /// Waits up to 15,000 ms for the designer, then loads the component, then hands the asset
    /// content to the designer (null when the component has no Asset3D). The category views are
    /// refreshed afterwards so their filters see the new component. Any failure, including the
    /// timeout, is logged and not rethrown.
    /// </summary>
    private async void LoadComponentCommandHandler(LoadComponentCommandEventArgs args)
    {
        try
        {
            ReadyForUse = false;
            await WaitForDesignerToFinishLoading(15_000);
            await _componentManager.LoadComponent(CurrentUserIsAdmin, args.ComponentId);
            _designerService.Load3dAsset(CurrentComponent.Asset3D?.Content, args.ComponentId);
            CategoriesLookupList?.Refresh();
            SubCategoriesLookupList?.Refresh();
        }
        catch (Exception exc)
        {
            _logger.Log(exc);
        }
        finally
        {
            ReadyForUse = true;
        }
    }

    /// <summary>
    /// Polls IsLoaded every 10 ms against a wall clock deadline, so 15,000 ms allows about 1,500
    /// polls. The exception message names the load handler that waits on it.
    /// </summary>
    private async Task WaitForDesignerToFinishLoading(int timeOutMsecs)
    {
        var timeout = DateTime.Now.AddMilliseconds(timeOutMsecs);
        while (!_designerService.IsLoaded)
        {
            if (DateTime.Now >= timeout)
            {
                throw new TimeoutException($"{nameof(ComponentManagerMainViewModel)}.{nameof(LoadComponentCommandHandler)}");
            }

            await Task.Delay(10);
        }
    }

    private async void SaveComponentToApiCommandHandler()
    {
        // Publish and save differ only in the manager method and the publish flag passed to
        // DoSave. The flags are refreshed afterwards because a save can change IsNew and
        // IsUserComponent.
        await DoSave(_componentManager.PublishComponent, true);
        UpdateControlStateProperties();
    }

    private async void SaveComponentCommandHandler()
    {
        await DoSave(_componentManager.SaveComponent, false);
        UpdateControlStateProperties();
    }

    /// <summary>
    /// An id is only created when missing, so later saves keep the same id. It is the code, an
    /// underscore, and an uppercase GUID without dashes: code "X1" gives "X1_" plus 32 hex digits.
    /// </summary>
    private string SetComponentId()
    {
        if (CurrentComponent.ComponentId.IsNullOrEmpty())
        {
            var guid = Guid.NewGuid().ToString().ToUpperInvariant().Replace("-", "");
            CurrentComponent.ComponentId = $"{CurrentComponent.Code}_{guid}";
        }
        
        return CurrentComponent.ComponentId;
    }
    
    private async Task DoSave(Func<byte[], Task<bool>> saveAction, bool performPublish)
    {
        try
        {
            // This is enabled before the empty-store check, and the finally block always runs,
            // including on that early return.
            EnableLoadingState();
            
            if (CurrentComponent.IsEmptyComponentStore)
            {
                return;
            }

            await _saveCommandSemaphoreSlim.WaitAsync();

            // The save command stays disabled for the whole save; finally reopens the gate.
            CanExecuteSaveComponent = false;

            // Each child configurator writes its edits into the store first, so the id, size,
            // properties and asset read below already include them.
            foreach (var controlVm in ControlViewModels)
            {
                controlVm.CommitChangesToComponentStore(performPublish);
            }

            // The id must exist before the asset bytes are read, because Get3dAssetAsByteArray is
            // keyed by it.
            SetComponentId();
            CurrentComponent.Size = _designerService.GetAssetSize();
            
            // Properties derived from the asset are merged with the current property string for
            // the current subcategory, and the result is stored back as JSON.
            var populatedProps = _designerService.GetPopulatePropsFromAsset(
                CurrentComponent.AdditionalPropertiesString,
                CurrentComponent.SubCategory);

            CurrentComponent.AdditionalPropertiesString = JsonSerializationExtensions.ToJsonString(populatedProps);

            
            var assetBytes = _designerService.Get3dAssetAsByteArray(CurrentComponent.ComponentId);
            // When the designer holds no asset, the Asset3D record is dropped so the saved
            // component does not reference one.
            if (assetBytes.Length == 0 && CurrentComponent.Asset3D is not null)
            {
                CurrentComponent.Asset3D = null;
            }

            var asset3DDescription = CurrentComponent.Asset3D?.Description ?? string.Empty;
            // On publish, if the asset is not dirty, its description is exactly "<code> (3D
            // Asset)" (for code "K7", "K7 (3D Asset)") and its id is not 0, empty bytes are sent
            // in place of the asset content.
            if(performPublish && !_designerService.AssetDirty() && asset3DDescription == $"{CurrentComponent.Code} (3D Asset)")
            {
                if(CurrentComponent.Asset3D?.Id != 0)
                {
                    assetBytes = Array.Empty<byte>();
                }
            }

            var saveOk = await saveAction(assetBytes);

            // A false result shows an error that names the operation and returns without resetting
            // the dirty flag or publishing any event.
            if (!saveOk)
            {
                _popupDialogService.PopupErrorMessage($"Component {(performPublish ? "publish" : "save")} failed!");
                return;
            }

            // The dirty flag is reset only after a successful save, so a failed save leaves the
            // asset marked as changed.
            _designerService.ResetAssetDirty();
            
            await _documentManagerService.UpdateComponentPropertyOverridesAsync(CurrentComponent.GetUserPropertyOverrides());
            // The event arguments are built after the save so they carry the saved id and values.
            var args = CurrentComponent.ToEventArgs(ComponentChangedReason.Update);

            _componentChangedEvent.Publish(args);
            // A forced reload rebuilds the fastener list from the manager, so a newly saved
            // fastener component appears in it.
            SetupFastenersLookups(forceReload: true);
            
            _popupDialogService.PopupSuccessMessage($"Component {(performPublish ? "pulished" : "saved")} successfully.");
        }
        catch (Exception e)
        {
            _logger.Log(e);
            // The exception is logged and rethrown; finally still restores the loading state and
            // the gate.
            throw;
        }
        finally
        {
            DisableLoadingState();
            _saveCommandSemaphoreSlim.Release();
            CanExecuteSaveComponent = true;
        }
    }

    /// <summary>
    /// Skipped for an empty store or a dialog that was not confirmed. The file is loaded under the
    /// current component id, and the designer's AssetChanged event then refreshes the flags.
    /// </summary>
    private void ImportAsset3DCommandHandler()
    {
        if (CurrentComponent.IsEmptyComponentStore)
        {
            return;
        }

        var (fileName, button) = _systemDialogService.ShowOpenFileDialog(FileFilters.Step);
        if (button != ButtonResult.OK)
        {
            return;
        }

        _designerService.ImportAsset(fileName, CurrentComponent.ComponentId);
    }

    private void RemoveAsset3DCommandHandler()
    {
        _designerService.ClearAsset();
    }

    private void ToggleViewPortViewModeCommandHandler()
    {
        // Toggles between perspective and orthographic. OrtoStateOn is derived from
        // _projectionMode, so it has to be raised by hand.
        var mode = _projectionMode == projectionType.Perspective ? projectionType.Orthographic : projectionType.Perspective;

        ProjectionMode = mode;
        base.RaisePropertyChanged(nameof(OrtoStateOn));
    }

    private void ToggleDimensionsVisibilityCommandHandler()
    {
        _designerService.SetOrToggleDimensionsVisibility(null);
    }

    /// <summary>
    /// A non-null file name is applied directly with no dialog. Otherwise an image dialog is shown.
    /// Any exception is discarded, and the flags are refreshed in every case so CanDeleteThumbnail
    /// follows the result.
    /// </summary>
    private void LoadThumbnailCommandHandler(string? fileName)
    {
        try
        {
            if (fileName is not null)
            {
                _componentManager.SetThumbnailFromImageFileName(fileName);
                return;
            }

            var dialogResult = _systemDialogService.ShowOpenFileDialog(FileFilters.Image);
            if (dialogResult is not null && dialogResult.ButtonResult == ButtonResult.OK)
            {
                _componentManager.SetThumbnailFromImageFileName(dialogResult.FileName);
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            UpdateControlStateProperties();
        }
    }

    private void DeleteThumbnailCommandHandler()
    {
        // Passing null to the setter clears the thumbnail.
        _componentManager.SetThumbnailFromImageFileName(null);
        UpdateControlStateProperties();
    }

    /// <summary>
    /// Checks run in order: empty store, use in the active document's case components, reference as
    /// a fastener by another component, then the user's confirmation. Each refusal returns before
    /// anything is removed.
    /// </summary>
    private async void RemoveComponentCommandHandler()
    {
        try
        {
            if (CurrentComponent.IsEmptyComponentStore)
            {
                return;
            }

            if (_documentManagerService.ActiveDocument is not null
                && _documentManagerService.ActiveDocument.CaseComponents.Any(x =>
                    x.ComponentId == CurrentComponent.ComponentId))
            {
                _popupDialogService.PopupErrorMessage(
                    "This component is used in the current Case Designer Document and cannot be deleted.");
                return;
            }

            if (_componentManager.IsReferencedFastenerComponent(CurrentComponent.ComponentId))
            {
                _popupDialogService.PopupErrorMessage(
                    "This component is referenced by another component and cannot be deleted.");
                return;
            }

            var buttonResult = _messageDialogService.ShowYesNo("Are you sure you want to delete this component?",
                "Confirm Delete");

            if (buttonResult == MessageDialogResult.No)
            {
                return;
            }

            // Arguments are captured before RemoveUserComponent runs, so they describe the
            // component as it was before removal.
            var removedArgs = CurrentComponent.ToEventArgs(ComponentChangedReason.Remove);
            var ok = await _componentManager.RemoveUserComponent();

            // The designer is cleared and the event published only when the manager reports
            // success.
            if (ok)
            {
                _designerService.ClearAsset();

                _componentChangedEvent.Publish(removedArgs);
            }
        }
        catch (Exception e)
        {
            _logger.Log(e);
            throw;
        }
    }

    #endregion Commands

    #region Lookup lists properties

    public ObservableCollection<ConfiguratorControlBase> ControlViewModels { get; }

    /// <summary>
    /// (Component) Fasteners list
    /// </summary>
    public ObservableCollection<ExtendedLookupOption> FastenersLookupList { get; }
    
    public ICollectionView? CategoriesLookupList { get; private set; }
    
    public ICollectionView? SubCategoriesLookupList { get; private set; }
    
    /// <summary>
    /// Raises every derived flag at once. Commands that observe these names re-query their
    /// CanExecute through these notifications, so call this after any change they read that raises
    /// no notification of its own.
    /// </summary>
    private void UpdateControlStateProperties()
    {
        RaisePropertyChanged(nameof(CurrentComponent));
        RaisePropertyChanged(nameof(HasComponent));
        RaisePropertyChanged(nameof(HasAsset));
        RaisePropertyChanged(nameof(ShowImportButton));
        RaisePropertyChanged(nameof(AllowEdit));
        RaisePropertyChanged(nameof(AllowEditAsset));
        RaisePropertyChanged(nameof(CanDeleteThumbnail));
        RaisePropertyChanged(nameof(CanExecuteRemoveComponent));
        RaisePropertyChanged(nameof(CanExecuteCopyToNewComponent));
        RaisePropertyChanged(nameof(CanNavigateUsingUrl));
        RaisePropertyChanged(nameof(CanExecuteSaveComponent));
        RaisePropertyChanged(nameof(CanExecutePublishComponent));
    }

    /// <summary>
    /// Validation errors only affect the save and publish flags.
    /// </summary>
    private void RaiseErrorChanged()
    {
        RaisePropertyChanged(nameof(CanExecuteSaveComponent));
        RaisePropertyChanged(nameof(CanExecutePublishComponent));
    }

    /// <summary>
    /// The setter only moves the _canExecuteSave gate. The getter is false while the gate is
    /// closed, without a component, for an empty store, or while the component has errors, so
    /// setting true does not by itself make it true.
    /// </summary>
    private bool CanExecuteSaveComponent
    {
        get
        {
            if (!_canExecuteSave)
            {
                return false;
            }

            var component = CurrentComponent;
            if (component is null)
            {
                return false;
            }

            return !component.IsEmptyComponentStore && !component.HasErrors;
        }
        set => SetProperty(ref _canExecuteSave, value, nameof(CanExecuteSaveComponent));
    }

    /// <summary>
    /// Publishing requires that saving is possible and that the component is not a user component.
    /// </summary>
    private bool CanExecutePublishComponent => CanExecuteSaveComponent && !CurrentComponent.IsUserComponent;

    private bool CanExecuteRemoveComponent
    {
        // Only user components that have already been saved can be removed.
        get => CurrentComponent.IsUserComponent && !CurrentComponent.IsNew;
    }
    
    private bool CanExecuteCopyToNewComponent
    {
        // Copying requires a non-empty, editable component that has already been saved.
        get => HasComponent && AllowEdit && !CurrentComponent.IsNew;
    }
    
    public bool HasComponent => !CurrentComponent.IsEmptyComponentStore;

    public bool CanDeleteThumbnail => CurrentComponent.Thumb is not null;
    
    public bool CanNavigateUsingUrl => CurrentComponent.Url.IsValidUrl();

    public bool HasAsset => _designerService.HasAsset;
    
    public bool ShowImportButton => HasComponent && !HasAsset;

    /// <summary>
    /// True while the projection is perspective.
    /// </summary>
    public bool OrtoStateOn => _projectionMode == projectionType.Perspective;

    public UnitSystem UnitSystem => _generalSettings.UnitSystem;

    /// <summary>
    /// Administrators can edit any component; other users only user components.
    /// </summary>
    public bool AllowEdit => CurrentUserIsAdmin || CurrentComponent.IsUserComponent;

    public bool AllowEditAsset => AllowEdit && HasAsset;

    public bool ReadyForUse
    {
        get => _readyForUse;
        set => SetProperty(ref _readyForUse, value);
    }

    /// <summary>
    /// The category filters read CurrentUserIsAdmin, so they are refreshed before the new state is
    /// pushed to the store.
    /// </summary>
    protected override void CurrentUserAdminStateChanged(bool isAdmin)
    {
        RefreshLookupLists();
        CurrentComponent.ForceAdminStateChange(isAdmin);
    }

    [MemberNotNull(nameof(CategoriesLookupList))]
    [MemberNotNull(nameof(SubCategoriesLookupList))]
    private void SetupCategoryLookupLists()
    {
        var categories = _componentManager.GetMainCategories();
        var subCategories = _componentManager.GetSubCategories(null);

        // A category passes for administrators or for non-user components. For a user component
        // edited by a non-administrator, admin-only categories are hidden.
        CategoriesLookupList = new ListCollectionView(categories)
        {
            Filter = x => x is Category c
                          && (CurrentUserIsAdmin || !CurrentComponent.IsUserComponent || !c.AdminOnly)
        };

        SubCategoriesLookupList = new ListCollectionView(subCategories)
        {
            Filter = x =>
            {
                if (x is not Category c)
                {
                    return false;
                }

                // A subcategory passes when its parent is the selected category (0 if none is
                // selected) or its parent id is 1. With selected category Id 5, parents 5 and 1
                // pass. It also requires AllowEdit and hides admin-only entries from
                // non-administrators.
                var currentCategory = CategoriesLookupList.CurrentItem as Category;
                var currentCategoryId = currentCategory?.Id ?? 0;

                var showCategory = c.ParentCategoryId == currentCategoryId || c.ParentCategoryId == 1;

                return AllowEdit && showCategory && (CurrentUserIsAdmin || !c.AdminOnly);
            }
        };
        RaisePropertyChanged(nameof(CategoriesLookupList));
        RaisePropertyChanged(nameof(SubCategoriesLookupList));

        // Changing the selected category re-runs the subcategory filter, which depends on
        // CurrentItem.
        CategoriesLookupList.CurrentChanged += (_, _) =>
        {
            SubCategoriesLookupList.Refresh();
        };
    }

    private void SetupFastenersLookups(bool forceReload = false)
    {
        // The selection is read before clearing, so after a forced reload the entry with the same
        // ComponentId can be selected again.
        var selectedValue = SelectedFastener;
        
        if (forceReload)
        {
            FastenersLookupList.Clear();
        }

        // Without forceReload an already filled list is kept unchanged.
        if (FastenersLookupList.Count == 0)
        {
            FastenersLookupList.AddRange(_componentManager.GetFastenerComponents().Select(c => c.ToExtendedLookupOption()));

            if (selectedValue is not null)
            {
                SelectedFastener = FastenersLookupList.FirstOrDefault(x => x.ComponentId.Equals(selectedValue.ComponentId));
            }
        }
    }

    public ExtendedLookupOption? SelectedFastener
    {
        // There is no backing field: the getter converts the manager's current or default fastener
        // on each read, and the setter hands the value to the manager.
        get => _componentManager.CurrentOrDefaultFastener.ToExtendedLookupOption();
        set
        {
            _componentManager.SetFastener(value);
            RaisePropertyChanged(nameof(SelectedFastener));
        }
    }

    /// <summary>
    /// The manager replaces this store, which is why UpdateControlStateProperties raises
    /// CurrentComponent as well.
    /// </summary>
    public ComponentStore CurrentComponent => _componentManager.ComponentStore;

    /// <summary>
    /// While the new store is being wired, both gates are closed; they reopen in finally. The
    /// fastener selection is synced, and handlers are added to a non-empty store so that error,
    /// IsNew and Url changes re-raise the matching flags. Each call adds them to whichever store is
    /// current.
    /// </summary>
    private void UpdateStateAfterCurrentComponentChanged()
    {
        try
        {
            ReadyForUse = false;
            CanExecuteSaveComponent = false;

            SetSelectedFastener(CurrentComponent.FastenerComponent);

            if (!CurrentComponent.IsEmptyComponentStore)
            {
                CurrentComponent.ErrorsChanged += (_, _) => RaiseErrorChanged();
                CurrentComponent.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(ComponentStore.IsNew))
                    {
                        RaisePropertyChanged(nameof(CanExecuteSaveComponent));
                    }

                    if (e.PropertyName == nameof(ComponentStore.Url))
                    {
                        RaisePropertyChanged(nameof(CanNavigateUsingUrl));
                    }
                };
            }

            RefreshLookupLists();
        }
        finally
        {
            ReadyForUse = true;
            CanExecuteSaveComponent = true;
        }
    }

    private void RefreshLookupLists()
    {
        // Both paths end in UpdateControlStateProperties; the views are refreshed only for a
        // non-empty store.
        if (CurrentComponent.IsEmptyComponentStore)
        {
            UpdateControlStateProperties();
            return;
        }

        CategoriesLookupList?.Refresh();
        SubCategoriesLookupList?.Refresh();

        UpdateControlStateProperties();
    }
    
    private void SetSelectedFastener(Component? fastenerComponent)
    {
        // A null argument falls back to the manager's current or default fastener. If that is null
        // too, the selection is left unchanged; otherwise the matching list entry is selected, or
        // null if it is not in the list.
        fastenerComponent ??= _componentManager.CurrentOrDefaultFastener;

        if (fastenerComponent is null)
        {
            return;
        }

        SelectedFastener = FastenersLookupList.FirstOrDefault(f => f.ComponentId == fastenerComponent.ComponentId);
    }

    #endregion Lookup lists properties

    public projectionType ProjectionMode
    {
        get => _projectionMode;
        set => SetProperty(ref _projectionMode, value);
    }

    public IDesignerService DesignerService => _designerService;

    [MemberNotNull(nameof(_insertionPointConfiguratorVm))]
    [MemberNotNull(nameof(_drillingsConfiguratorVm))]
    [MemberNotNull(nameof(_toolShapeConfiguratorVm))]
    [MemberNotNull(nameof(_parentSnappingConfiguratorVm))]
    [MemberNotNull(nameof(_dxfConfiguratorVm))]
    private void SetupChildVms()
    {
        // The DXF configurator also receives the settings. The Add order below fixes the order in
        // which DoSave commits the children.
        _insertionPointConfiguratorVm = new InsertionPointConfiguratorViewModel(_designerService, _componentManager);
        _toolShapeConfiguratorVm = new ToolShapeConfiguratorViewModel(_designerService, _componentManager);
        _drillingsConfiguratorVm = new DrillingsConfiguratorViewModel(_designerService, _componentManager);
        _parentSnappingConfiguratorVm = new SplitSnapLineConfiguratorViewModel(_designerService, _componentManager);
        _dxfConfiguratorVm = new DxfConfiguratorViewModel(_designerService, _componentManager, _settings);

        ControlViewModels.Add(_insertionPointConfiguratorVm);
        ControlViewModels.Add(_drillingsConfiguratorVm);
        ControlViewModels.Add(_toolShapeConfiguratorVm);
        ControlViewModels.Add(_parentSnappingConfiguratorVm);
        ControlViewModels.Add(_dxfConfiguratorVm);
    }

    [MemberNotNull(nameof(_componentChangedEvent))]
    private void SetupEvents(IEventAggregator eventAggregator)
    {
        _componentChangedEvent = eventAggregator.GetEvent<ComponentSavedEvent>();
    }

    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Without the "ComponentDbId" parameter nothing is forwarded or loaded.
        var componentDbId = navigationContext.Parameters.GetValue<string?>("ComponentDbId");
        if (componentDbId is null)
        {
            return;
        }

        // Child view models that implement INavigationAware get the context before the component
        // loads.
        foreach(var childVm in ControlViewModels.OfType<INavigationAware>())
        {
            childVm.OnNavigatedTo(navigationContext);
        }

        // Lookup data loads without being awaited; the callback then loads the component and
        // forces the fastener list to rebuild.
        AsyncHelpers.RunAsyncMethodWithoutAwait(_componentManager.LoadLookupData,
            _ =>
            {
                LoadComponentCommandHandler(LoadComponentCommandEventArgs.Create(componentDbId));
                SetupFastenersLookups(forceReload:true);
            });
    }

    public async void HandleKeyboardShortcut(IKeyboardShortcutEvent keyboardShortcutEvent)
    {
        switch (keyboardShortcutEvent)
        {
            // Applies only when saving is allowed and this display context is active.
            // Administrators publish when publishing is allowed and save otherwise; other users
            // always save.
            case SaveShortcutEvent _ when (CanExecuteSaveComponent && IsDisplayContextCurrentlyActive):
                await (CurrentUserIsAdmin && CanExecutePublishComponent
                    ? DoSave(_componentManager.PublishComponent, true)
                    : DoSave(_componentManager.SaveComponent, false));

                break;
        }
    }
}
