/*
 * Drives the design surface that shows the case model: it connects the renderer, the modeler and
 * the document manager to the services that place, align and cut components, and turns mouse,
 * keyboard and command input into calls on those services. Opening or activating a document, or
 * the document manager's render callback, runs RebuildModelAsync, a fixed pipeline from rendering
 * through cutting, fasteners and padding to a zoom fit. Modeler change events flow back into the
 * active document's component list and rivet counts. Switching between 2D editing and 3D viewing
 * reapplies depth offsets, projection and which entities can be selected.
 */
using AsyncAwaitBestPractices;

using devDept.Eyeshot;
using devDept.Eyeshot.Control.Workspace;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Commands;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Dxf;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Snapshot;

using Prism.Commands;
using Prism.Logging;
using Prism.Regions;
using Prism.Services.Dialogs;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using CommonExtensions = MILAVEX.CaseDesigner.CommonExtensions;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.ViewModels;

public partial class DesignSurfaceViewModel : ViewModelBase, IPickStateAware, IDisplayToolBarAware, IKeyboardShortcutAware
{
	private readonly ICaseAssemblyRenderService _caseAssemblyRenderService;
	/// <summary>
	/// The constructor receives two IPopupDialogService instances; this one serves snapshots,
	/// exports, the hardware popup and label editing, while _popupDialogService is used only for
	/// the save-shortcut error.
	/// </summary>
	private readonly IPopupDialogService _dialogService;
	private readonly ICastorBoardService _castorBoardService;
	private readonly ICastorService _castorService;
	/// <summary>
	/// Adds and removes the distance lines and value labels shown around a selected entity; mouse
	/// up, arrow nudges and label edits add them, mouse down, Escape and the switch to 2D remove
	/// them.
	/// </summary>
	private readonly ILayoutAnnotationService _dimensioningService;
	private readonly IExtrusionService _extrusionService;
	private readonly IEyeShotModeler _eyeShotModeler;
	private readonly IHardwareService _hardwareService;
	private readonly IPaddingService _paddingService;
	private readonly IPanelService _panelService;
	private readonly ISnappingService _snappingService;
	private readonly GeneralSettings _generalSettings;
	private readonly DialogSettings _dialogSettings;
	private readonly IDocumentManagerService _documentManagerService;
	private readonly IDxfGenerationService _dxfGenerationService;
	private readonly IEnumerable<IEntityInteractable> _entityInteractables;
	private readonly ILocalAppDataUpdateService _localAppDataUpdateService;
	private readonly INavigationService _navigationService;
	private readonly ILogger _logger;
	private readonly IPickStateService _pickStateService;
	private readonly IDisplayGroupService _displayGroupService;
	private readonly IMessageDialogService _messageDialogService;
	private readonly IPopupDialogService _popupDialogService;
	private readonly IRequestAggregator _requestAggregator;
	private readonly IEyeShotModelerService _eyeshotModelerService;
	private readonly EyeShotRendererService _eyeShotRendererService;
	private readonly IObjectManipulatorService _objectManipulatorService;	
	private readonly ISnapshotService _snapshotService;
	/// <summary>
	/// Last view orientation for which padding panels were hidden, so ViewChanged does that work
	/// only when the orientation actually changes.
	/// </summary>
	private CaseView _lastSetView;
	/// <summary>
	/// Replaced by a fresh source at the start of every rebuild after the previous one has been
	/// cancelled, so chamfering from an older build can be stopped.
	/// </summary>
	private CancellationTokenSource _cts = new();
	/// <summary>
	/// Flipped or forced by SetComponentsVisibility; AreComponentsVisibleImage and
	/// AreComponentsVisibleToolTip read it.
	/// </summary>
	private bool _areComponentsVisible = false;
	/// <summary>
	/// Holds the default token until the first rebuild; a default token reports CanBeCanceled as
	/// false, so the first rebuild cancels nothing.
	/// </summary>
	private CancellationToken _cancelBackgroundActionsToken;
	/// <summary>
	/// Assigned in ConfigurePartInfoToolTip, which the constructor always calls.
	/// </summary>
	private PartInfoTooltipViewModel _partInfoTooltipVm = null!;
	private projectionType _projectionMode;
	private actionType _actionMode;
	private bool _toggleRendererScreenModeBusy;
	private bool _isPickStateActive;
	/// <summary>
	/// True only while RebuildModelAsync runs; OnNavigatedTo reads it to decide whether every
	/// entity stays selectable.
	/// </summary>
	private bool _isBuildingModel = false;
	private bool _isToolbarVisible = true;
	private ReadOnlyObservableCollection<DisplayGroupItem> _displayGroups;

	/// <summary>
	/// Order matters here: commands are created first, then global commands, event handlers,
	/// pick-state and display-group subscriptions are wired, and only afterwards are the settings
	/// read and the tooltip created. Handlers that read _generalSettings therefore must not be
	/// raised during construction.
	/// </summary>
	public DesignSurfaceViewModel(
		ISnappingService snappingService,
		IPanelService panelService,
		ILayoutAnnotationService dimensioningService,
		ICastorBoardService castorBoardService,
		ICastorService castorService,
		IPaddingService paddingService,
		IHardwareService hardwareService,
		IEyeShotModeler eyeShotModeler,
		IExtrusionService extrusionService,
		ICaseAssemblyRenderService caseAssemblyRenderService,
		EyeShotRendererService eyeShotRendererService,
		IEnumerable<IEntityInteractable> entityInteractables,
		IPopupDialogService dialogService,
		IDocumentManagerService documentManagerService,
		IEyeShotModelerService entityInteractionService,
		IObjectManipulatorService objectManipulatorService,
		IApplicationCommands applicationCommands,
		ISnapshotService snapshotService,
		IDxfGenerationService dxfGenerationService,
		ILocalAppDataUpdateService localAppDataUpdateService,
		INavigationService navigationService,
		ILogger logger,
		IPickStateService pickStateService,
		IDisplayGroupService displayGroupService,
		ISettingsManager settingsManager,
		List<ISettings> settings,
		IMessageDialogService messageDialogService,
		IPopupDialogService popupDialogService,
		IRequestAggregator requestAggregator)
	{
		_panelService = panelService;
		_snappingService = snappingService;
		_hardwareService = hardwareService;
		_castorBoardService = castorBoardService;
		_castorService = castorService;
		_paddingService = paddingService;
		_eyeShotModeler = eyeShotModeler;
		_extrusionService = extrusionService;
		_dimensioningService = dimensioningService;
		_logger = logger;
		_caseAssemblyRenderService = caseAssemblyRenderService;
		_eyeShotRendererService = eyeShotRendererService;
		_dialogService = dialogService;
		_documentManagerService = documentManagerService;
		_entityInteractables = entityInteractables;
		_eyeshotModelerService = entityInteractionService;
		_objectManipulatorService = objectManipulatorService;
		_snapshotService = snapshotService;
		_dxfGenerationService = dxfGenerationService;
		_localAppDataUpdateService = localAppDataUpdateService;
		_navigationService = navigationService;
		_pickStateService = pickStateService;
		_displayGroupService = displayGroupService;
		_messageDialogService = messageDialogService;
		_popupDialogService = popupDialogService;
		_requestAggregator = requestAggregator;

		CreateSnapShotCommand = new DelegateCommand(ExecuteCreateSingleSnapshot);
		MirrorViewCommand = new DelegateCommand(ExecuteMirrorView);
		ToggleComponentsVisibilityCommand = new DelegateCommand(ExecuteComponentsVisibilityCommand);
		ResetUserHiddenEntitiesCommand = new DelegateCommand(ExecuteResetHiddenEntitiesCommand);
		// The command is tied to IsToggleScreenModeBusy, which ExecuteToggleRendererScreenMode
		// raises for the length of a toggle.
		ToggleRendererScreenModeCommand = new ExtendedDelegateCommand(ExecuteToggleRendererScreenMode).ObservesCannotExecute(() => IsToggleScreenModeBusy);
		RotateViewCommand = new DelegateCommand<string>(ExecuteRotateView);
		// Exiting goes straight to the pick-state service; the view model reacts through
		// OnExitPickState, subscribed in ConfigurePickstate.
		ExitPickStateCommand = new DelegateCommand(_pickStateService.ExitPickState);

		RegisterGlobalCommands(applicationCommands);
		ConfigureEventHandlers();
		ConfigurePickstate();
		ConfigureDisplayGroups();

		// A saved settings change may alter the default fastener; SettingsManagerSettingsSaved
		// reassembles the document when it does.
		settingsManager.SettingsSaved += SettingsManagerSettingsSaved;

		// Falls back to default settings objects when the injected list holds none of that type.
		_generalSettings = SettingsSetup.GetByTypeOrDefault<GeneralSettings>(settings);
		_dialogSettings = SettingsSetup.GetByTypeOrDefault<DialogSettings>(settings);

		ConfigurePartInfoToolTip();
		// Starts with no action mode; mouse-down sets SelectVisibleByPick only around a single
		// SelectEntity call.
		ActionMode = actionType.None;
	}

	public DelegateCommand CreateSnapShotCommand { get; private set; } = null!;
	public DelegateCommand MirrorViewCommand { get; private set; } = null!;
	public DelegateCommand ToggleComponentsVisibilityCommand { get; private set; } = null!;
	public DelegateCommand ResetUserHiddenEntitiesCommand { get; private set; } = null!;
	public DelegateCommand ExitPickStateCommand { get; private set; } = null!;
	public DelegateCommand ToggleRendererScreenModeCommand { get; private set; } = null!;
	public DelegateCommand<string> RotateViewCommand { get; private set; } = null!;

	public bool IsToolbarVisible
	{
		get => _isToolbarVisible;
		set => SetProperty(ref _isToolbarVisible, value);
	}

	public ReadOnlyObservableCollection<DisplayGroupItem> DisplayGroups
	{
		get => _displayGroups;
		set => SetProperty(ref _displayGroups, value);
	}

	/// <summary>
	/// MemberNotNull lets the constructor's nullable analysis treat _displayGroups as set; the
	/// collection starts empty and this class never fills it, while group changes reach the
	/// renderer only through OnDisplayGroupsChanged.
	/// </summary>
	[MemberNotNull(nameof(_displayGroups))]
	private void ConfigureDisplayGroups()
	{
		_displayGroupService.SubScribeVm(this);
		_displayGroupService.ShowToolbar();
		_displayGroupService.AttachVM(OnDisplayGroupsChanged);
		_displayGroups = new ReadOnlyObservableCollection<DisplayGroupItem>(new ObservableCollection<DisplayGroupItem>());
	}

	private void OnDisplayGroupsChanged(DisplayGroupEventArgs args)
	{
		// Event arguments are ignored; the renderer reapplies visibility for all groups.
		_eyeShotRendererService.ApplyDisplayGroupVisibility();
	}

	/// <summary>
	/// Saving through the shortcut is refused while the regenerate command can still execute, so a
	/// document is only saved through this path once the model has been refreshed. Shortcuts other
	/// than save, and saves while another display context is active, do nothing.
	/// </summary>
	public void HandleKeyboardShortcut(IKeyboardShortcutEvent e)
	{
		if (e is SaveShortcutEvent && IsDisplayContextCurrentlyActive)
		{
			if (DesignCommands.RegenerateModelCommand.CanExecute(null))
			{
				_popupDialogService.PopupErrorMessage("Please refresh model before saving.");
				return;
			}
			_documentManagerService.SaveActiveDocument(false);
		}
	}
	
	private void ConfigurePickstate()
	{
		_pickStateService.SubscribeEnterPickState(OnEnterPickState);
		_pickStateService.SubscribeExitPickState(OnExitPickState);
	}

	/// <summary>
	/// With all set (while and right after a build) every entity can be picked. Otherwise the page's service decides:
	/// hardware and materials, wheels, padding; on other pages nothing can be picked.
	/// </summary>
	private void SetSelectableEntities(bool all)
	{
		if (all)
			_eyeshotModelerService.SetSelectable(_eyeshotModelerService.ModelerEntities.Ids());
		else if (CurrentAppNavigationContext == NavigationIds.NavHardware || CurrentAppNavigationContext == NavigationIds.NavMaterials)
			_hardwareService.SetSelectables(CurrentAppNavigationContext);
		else if (CurrentAppNavigationContext == NavigationIds.NavWheels)
			_castorBoardService.SetSelectables();
		else if (CurrentAppNavigationContext == NavigationIds.NavPadding)
			_paddingService.SetSelectables();
		else
			_eyeshotModelerService.SetSelectable([]);
	}

	/// <summary>
	/// The pick-state flag is set for every pick action, but only InsertComponent clears the
	/// selection, narrows selectability to the current page and forces components visible so the
	/// user can click a parent.
	/// </summary>
	public void OnEnterPickState(PickStateContext e)
	{
		IsPickStateActive = true;

		if (_pickStateService.CurrentState.Action != PickStateAction.InsertComponent)
		{
			return;
		}

		_eyeShotRendererService.ClearSelection();
		SetSelectableEntities(false);
		SetComponentsVisibility(true);
	}

	/// <summary>
	/// Leaving any pick state restores the page-specific selectable set.
	/// </summary>
	public void OnExitPickState()
	{
		IsPickStateActive = false;
		SetSelectableEntities(false);
	}

	/// <summary>
	/// Turns a click during component insertion into an insertion point relative to the clicked
	/// parent. Ids of the form "A|2" are treated as copies of "A", and the copy's offset is added.
	/// Example: click at (120,50), copy "A|2" inserted at (100,40) gives (20,10); with "A" inserted
	/// at (60,40) the offset (40,0) makes it (60,10), which is the click relative to "A".
	/// </summary>
	private async Task PickStateClickHandler(MouseEventArgs e)
	{
		if (_eyeShotRendererService.SelectedEntity is not { } selectedEntity)
		{
			return;
		}

		var clickPoint = _eyeShotRendererService.GetClickPoint2D(e, selectedEntity.ViewOrientation());
		var insertionPointOnParent = clickPoint - selectedEntity.InsertionPoint2D();
		var selectedPickStateCode = _pickStateService.CurrentState.ComponentId;
		var originalId = selectedEntity.Id().Split("|").First();

		if (selectedEntity.Id() != originalId)
		{
			var originalEntity = _eyeShotModeler.ModelEntities.ById(originalId);
			var relativePoint = selectedEntity.InsertionPoint2D() - originalEntity.InsertionPoint2D();
			insertionPointOnParent += relativePoint;
		}

		// Interactables are tried in order; the first that returns an entity ends the search. The
		// selection is cleared whether or not any of them accepted the insert.
		foreach (var entityInteractable in _entityInteractables)
		{
			if (await entityInteractable.AddAsync(selectedPickStateCode, originalId, insertionPointOnParent) is not null)
			{
				_eyeshotModelerService.RefreshRenderer();
				break;
			}
		}

		_eyeShotRendererService.ClearSelection();
	}

	/// <summary>
	/// Uses the renderer's current selection, not an id argument, and does nothing when it is
	/// missing or not deletable. The selection is cleared before removal, and the first
	/// interactable reporting success stops the loop.
	/// </summary>
	private async Task RemoveEntity()
	{
		var entityRemoved = false;
		var selectedEntity = _eyeShotRendererService.SelectedEntity;
		if (selectedEntity is null || !selectedEntity.Deletable())
		{
			return;
		}

		_eyeShotRendererService.ClearSelection();

		foreach (var entityInteractable in _entityInteractables)
		{
			if (await entityInteractable.RemoveAsync(selectedEntity.Id()))
			{
				entityRemoved = true;
				break;
			}
		}

		// Distance lines are dropped only on the hardware page and only when something was
		// actually removed.
		if (entityRemoved && CurrentAppNavigationContext == NavigationIds.NavHardware)
		{
			await _dimensioningService.RemoveDistanceLinesAsync();
		}
	}

	/// <summary>
	/// Hooks this view model's handlers into shared composite commands. The snapshot,
	/// extrusion-cutting and thumbnail handlers return their results by writing into the argument
	/// object, so the caller reads them back from the same instance after execution.
	/// </summary>
	private void RegisterGlobalCommands(IApplicationCommands applicationCommands)
	{
		// Register command to create snapshots
		var createSnapshotsCommand = new DelegateCommand<SnapshotCommandArgs>(ExecuteCreateSnapshots);
		applicationCommands.CreateSnapshots.RegisterCommand(createSnapshotsCommand);
		
		var createExtrusionSnapshotCommand = new DelegateCommand<ExtrusionsCuttingSnapshotCommandArgs>(ExecuteCreateExtrusionsSnapshots);
		applicationCommands.CreateExtrusionCuttingSnapshots.RegisterCommand(createExtrusionSnapshotCommand);
		
		// Register command to create document file preview
		var createFilePreviewImageCommand = new DelegateCommand<DocumentThumbnailCommandArgs>(ExecuteCreateFilePreviewImage);
		applicationCommands.CreateFilePreviewImage.RegisterCommand(createFilePreviewImageCommand);

		var createDxfSnapshotsCommand = new DelegateCommand<DxfReportSnapshotCommandArgs>(ExecuteCreateDxfSnapshots);
		applicationCommands.CreateDxfSnapshots.RegisterCommand(createDxfSnapshotsCommand);

		var exportStepFileCommand = new DelegateCommand<string>(ExportToStepFile);
		applicationCommands.ExportToStepFile.RegisterCommand(exportStepFileCommand);
		
		var exportDxfFileCommand = new DelegateCommand<string>(ExportToDxfFile);
		applicationCommands.ExportToDxfFiles.RegisterCommand(exportDxfFileCommand);
		
		// Edit commands are gated by CanExecuteEditEntityCommandHandler before
		// ExecuteEntityInteractable runs.
		var exchangeCommand = new DelegateCommand<EditEntityArgs>(ExecuteEntityInteractable, CanExecuteEditEntityCommandHandler);
		DesignCommands.EditEntityCommand.RegisterCommand(exchangeCommand);

		var toggleDimensionsVisibilityCommand = new DelegateCommand(ExecuteToggleDimensionsVisibility);
		DesignCommands.ToggleDimensionsVisibility.RegisterCommand(toggleDimensionsVisibilityCommand);

		var reloadTemplateCommand = new DelegateCommand(ExecuteReloadTemplate);
		DebugCommands.ReloadTemplateCommand.RegisterCommand(reloadTemplateCommand);
	}

	/// <summary>
	/// The document is reassembled only when the fastener service reports that the default fastener
	/// changed.
	/// </summary>
	private async void SettingsManagerSettingsSaved(object sender, SettingsSavedEventArgs e)
	{
		if (await _eyeshotModelerService.UpdateDefaultFastener())
		{
			await _documentManagerService.ForceAssemble();
		}
	}

	/// <summary>
	/// Builds the file name from the active document's name: invalid file-name characters are
	/// dropped, the extension is replaced by .png, the name is placed in the default snapshot
	/// folder and made unique. Example: "Case:A" becomes "CaseA.png"; note that "v1.2" becomes
	/// "v1.png", since ChangeExtension treats ".2" as the extension.
	/// </summary>
	private async void ExecuteCreateSingleSnapshot()
	{
		EnableLoadingState();
		try
		{
			await Task.Delay(10); // Slight delay for PopupLoadingView activation

			var filename = _documentManagerService.ActiveDocument.Name;
			filename = String.Concat(filename.Split(Path.GetInvalidFileNameChars()));
			filename = Path.ChangeExtension(filename, ".png");

			filename = Path.Combine(_generalSettings.DefaultSnapshotExportFolder, filename);
			filename = FileHelper.MakeFileNameUnique(filename);

			// The camera rotation is read on the calling thread before the work moves to the
			// thread pool.
			var cameraRotation = _eyeShotRendererService.ActiveViewport.Camera.Rotation;
			var snapshotImage = Array.Empty<byte>();

			// Writes the clipboard image, the file and the extrusion cutting details in that
			// order; the clipboard bytes are kept for the success popup.
			await Task.Run(() =>
			{
				snapshotImage = _snapshotService.CreateCameraSnapshotToClipboard(cameraRotation);

				_snapshotService.CreateCameraSnapshotToFile(cameraRotation, filename);

				_snapshotService.CreateExtrusionCuttingDetails();
			});

			_dialogService.PopupSuccessMessage("Snapshot '{1}' copied to clipboard", filename, snapshotImage);
		}
		finally
		{
			// Loading state is cleared even when a step throws.
			DisableLoadingState();
		}
	}

	/// <summary>
	/// The export runs on the thread pool and reports success or failure from its boolean result;
	/// loading state is cleared either way.
	/// </summary>
	private async void ExportToStepFile(string fileLocation)
	{
		EnableLoadingState();

		try
		{
			var result = await Task.Run(() => _eyeShotRendererService.ExportToStepFile(fileLocation));

			if (result)
			{
				_dialogService.PopupSuccessMessage("Export to '{1}' succeeded", fileLocation);
			}
			else
			{
				_dialogService.PopupErrorMessage($"Export to '{fileLocation}' failed");
			}
		}
		finally
		{
			DisableLoadingState();
		}
	}

	/// <summary>
	/// Any exception from the export is logged and reported with a hint that the target file may be
	/// open elsewhere.
	/// </summary>
	private async void ExportToDxfFile(string fileLocation)
	{
		 EnableLoadingState();
		 
		 try
		 {
			 await Task.Run(() =>
			 {
				 _dxfGenerationService.ExportToDxfFile(fileLocation);
			 });
			 
			 _dialogService.PopupSuccessMessage("Export to '{1}' succeeded", fileLocation);

		 }
		 catch (Exception e)
		 {
			 _logger.Log(e);
			 _dialogService.PopupErrorMessage($"Export to '{fileLocation}' failed.\n\n Please verify that the file is not in use.");
		 }
		 finally
		 {
			 DisableLoadingState();
		 }
	 }

	/// <summary>
	/// Asks whoever handles CanNavigateRequest whether leaving is allowed. Uncommitted parameters
	/// open a Yes/No/Cancel dialog: Cancel starts restoring parameters from backup without waiting
	/// and allows navigation; No blocks this navigation, reassembles, and then navigates to the
	/// "Id" target once assembly finishes; Yes reaches the final return and blocks. Validation
	/// errors and any other response also block.
	/// </summary>
	protected override bool CanNavigate(NavigationContext navigationContext)
	{
		var navigationResult = _requestAggregator.Send<CanNavigateRequest, ICanNavigateRequestResponse>(new CanNavigateRequest());
		switch (navigationResult)
		{
			case NavigationAllowedResponse:
				{
					return true;
				}
			case UncommitedParametersResponse uncommitedParametersResponse:
				{
					var result = _messageDialogService.ShowYesNoCancel(uncommitedParametersResponse.ErrorMessage, "Unsaved changes");
					if (result == MessageDialogResult.Cancel)
					{
						_documentManagerService.RestoreParametersFromBackup().SafeFireAndForget();
						return true;
					}
					if (result == MessageDialogResult.No)
					{
						navigationContext.Parameters.TryGetValue("Id", out string displayContext);
						AsyncHelpers.RunAsyncMethodWithoutAwait(() => _documentManagerService.ForceAssemble(), _ => _navigationService.NavigateTo(displayContext));
						return false;
					}
					break;
				}
			case ValidationErrorsResponse:
				{
					return false;
				}
		}

		return false;
	}

	/// <summary>
	/// Leaving the view ends any active pick state, so its selectability and click handling do not
	/// carry over.
	/// </summary>
	protected override void OnNavigatedFrom(NavigationContext navigationContext)
	{
		if (_pickStateService.CurrentState.Action != PickStateAction.None)
		{
			_pickStateService.ExitPickState();
		}
	}

	/// <summary>
	/// Selectability depends on whether a build is still running. The 3D-toggle button visibility
	/// depends on the navigation context, so it is re-announced here. On the padding page that
	/// button is hidden, so a surface left in 2D is toggled back to 3D.
	/// </summary>
	protected override void OnNavigatedTo(NavigationContext navigationContext)
	{
		SetSelectableEntities(_isBuildingModel);
		_eyeShotRendererService.ClearSelection();
		RaisePropertyChanged(nameof(ToggleScreenMode3DButtonVisible));

		if (CurrentScreenMode == ScreenMode.ScreenMode2D && !ToggleScreenMode3DButtonVisible)
		{
			ExecuteToggleRendererScreenMode();
		}
	}

	/// <summary>
	/// Only the padding page reacts to view changes, and only when the orientation differs from the
	/// one last handled; panels are hidden for the new view according to the document's template.
	/// </summary>
	private void ViewChanged(object sender, ViewChangedEventArgs e)
	{
		if (CurrentAppNavigationContext != NavigationIds.NavPadding || _eyeShotRendererService.CurrentViewOrientation == _lastSetView)
		{
			return;
		}
		var templateId = _documentManagerService.ActiveDocument.TemplateId;
		_paddingService.HidePanelsForView(_eyeShotRendererService.CurrentViewOrientation, templateId);
		_lastSetView = _eyeShotRendererService.CurrentViewOrientation;
	}

	private void ExecuteToggleDimensionsVisibility()
	{
		_eyeShotRendererService.SetModelDimensionLinesVisibility();
	}

	public string AreComponentsVisibleImage => _areComponentsVisible ? "ComponentsVisibleDrawingImage" : "ComponentsHiddenDrawingImage";
	public string AreComponentsVisibleToolTip => _areComponentsVisible ? "Hide Extrusions and Components." : "Show Extrusions and Components.";

	private void ExecuteComponentsVisibilityCommand()
	{
		SetComponentsVisibility();
	}

	private void ExecuteResetHiddenEntitiesCommand()
	{
		_eyeShotRendererService.RestoreHiddenEntitiesByUser();
		RaisePropertyChanged(nameof(AnyUserHiddenEntities));
	}

	/// <summary>
	/// Passing null flips the flag, passing a value forces it: with the flag false, null makes it
	/// true, and true keeps it true. The renderer's panels-only mode and both bound toolbar
	/// properties follow.
	/// </summary>
	private void SetComponentsVisibility(bool? value = null)
	{
		_areComponentsVisible = value ?? !_areComponentsVisible;
		_eyeShotRendererService.ToggleShowOnlyPanelsVisibility(_areComponentsVisible);
		RaisePropertyChanged(nameof(AreComponentsVisibleImage));
		RaisePropertyChanged(nameof(AreComponentsVisibleToolTip));
	}

	/// <summary>
	/// The mirror is requested for the current view; the success message and the switch to 3D
	/// screen mode follow without waiting for the switch.
	/// </summary>
	private void ExecuteMirrorView()
	{
		_hardwareService.MirrorViewAsync(_eyeShotRendererService.CurrentViewOrientation);
		_dialogService.PopupSuccessMessage("Current View mirrored to the opposite side");
		SetRendererScreenMode(ScreenMode.ScreenMode3D).SafeFireAndForget();
	}

	/// <summary>
	/// Local app data is updated before the template is reloaded, and the template menus are
	/// rebuilt last.
	/// </summary>
	private async void ExecuteReloadTemplate()
	{
		await _localAppDataUpdateService.UpdateLocalAppData();
		await _documentManagerService.ReloadTemplate();
		DebugCommands.ReloadTemplateMenusCommand.Execute();
	}

	/// <summary>
	/// Keeps the active document in step with the modeler. The renderer is updated first; entities
	/// on the temporary rendering layer are removed from the document by name, and every other
	/// entity carrying a case component whose unique reference is not among those names is added or
	/// updated. Rivet counts and dimension lines are refreshed afterwards.
	/// </summary>
	private void OnModelerEntitiesChanged(object sender, IReadOnlyList<Entity> entities)
	{
		_eyeShotRendererService.UpdateEntities(entities);
		var tempEntityNames = entities
			.Where(x => x.LayerName == "TEMP_ENTITY_FOR_RENDERING")
			.Select(x => x.Name())
			.ToArray();

		_documentManagerService.RemoveCaseComponents(tempEntityNames);

		var userAddedCaseComponents = entities.Select(x => x.CaseComponent())
			.Where(cc => cc is not null && !tempEntityNames.Contains(cc!.UniqueReference))
			.ToList();

		_documentManagerService.AddOrUpdateUserAddedComponents(userAddedCaseComponents!);
		UpdateUsedRivets();
		_eyeShotRendererService.UpdateModelDimensionlines();
	}

	/// <summary>
	/// Compares each document component's fastener count with the count on the modeler entity of
	/// the same id and pushes only the components that differ. Example: document holds R1 with 4,
	/// modeler entity R1 now has 6, so R1 is updated. ToDictionary throws on duplicate keys, so
	/// unique references must be distinct.
	/// </summary>
	private void UpdateUsedRivets()
	{
		var currentCaseComponentRivets = _documentManagerService.ActiveDocument.CaseComponents.ToDictionary(x => x.UniqueReference, x => x.NumberOfFasteners);

		var updatedComponentRivetsInformation = _eyeShotModeler.ModelEntities.Where(x => currentCaseComponentRivets.ContainsKey(x.Id()) && x.CaseComponent().NumberOfFasteners != currentCaseComponentRivets[x.Id()])
			.Select(x => x.CaseComponent())
			.ToList();

		if (updatedComponentRivetsInformation.Count != 0) _documentManagerService.AddOrUpdateUserAddedComponents(updatedComponentRivetsInformation);
	}

	private void OnEntitiesRemoved(object sender, IEnumerable<string> entityNames)
	{
		// An array is reused as is; any other sequence is enumerated once into an array, so the
		// renderer and the document see the same names.
		var entityNamesToRemove = entityNames as string[] ?? entityNames.ToList().ToArray();

		_eyeShotRendererService.RemoveEntities(entityNamesToRemove);

		_documentManagerService.RemoveCaseComponents(entityNamesToRemove);

		UpdateUsedRivets();
		_eyeShotRendererService.UpdateModelDimensionlines();
	}

	/// <summary>
	/// Block names are also removed from the document's case components, treating them as component
	/// references.
	/// </summary>
	private void OnBlocksRemoved(object sender, IEnumerable<string> blockNames)
	{
		var blockNamesToRemove = blockNames as string[] ?? blockNames.ToList().ToArray();
		_eyeShotRendererService.RemoveBlocks(blockNamesToRemove);
		_documentManagerService.RemoveCaseComponents(blockNamesToRemove);
	}

	private void OnBlocksUpdated(object sender, BlockKeyedCollection blocks)
	{
		_eyeShotRendererService.UpdateBlocks(blocks);
	}

	private void ExecuteCreateSnapshots(SnapshotCommandArgs commandParams)
	{
		commandParams.Snapshots = _snapshotService.CreateSnapshots();
	}
	
	private void ExecuteCreateExtrusionsSnapshots(ExtrusionsCuttingSnapshotCommandArgs commandParams)
	{
		commandParams.ExtrusionCuttingDetails = _snapshotService.CreateExtrusionCuttingDetails();
	}
	
	private void ExecuteCreateFilePreviewImage(DocumentThumbnailCommandArgs commandParams)
	{
		commandParams.Image = _snapshotService.CreateTrimetricSnapshot();
	}

	/// <summary>
	/// The renderer is refreshed before the DXF service fills the report snapshots into the
	/// argument object.
	/// </summary>
	private void ExecuteCreateDxfSnapshots(DxfReportSnapshotCommandArgs commandParams)
	{
		_eyeshotModelerService.RefreshRenderer();
		_dxfGenerationService.SetDxfReportSnapshots(commandParams);
	}

	/// <summary>
	/// Handles a saved component definition. Any operation other than Skip drops the component's
	/// cached block and reassembles the whole document. With Skip, blocks are updated in place, and
	/// only when at least one block changed are extrusions recut, panels recomputed and the
	/// renderer refreshed.
	/// </summary>
	private async void HandleComponentDataChangedEvent(ComponentSavedEventArgs? args)
	{
		if(args is null) return;

		if (args.Operation3D != Operation3D.Skip)
		{
			_eyeshotModelerService.ClearBlockCacheEntry(args.ComponentId);
			await _documentManagerService.ForceAssemble();
			return;
		}
		
		if (await _eyeshotModelerService.UpdateComponentBlocksAsync(args.ComponentId) <= 0)
		{
			return;
		}
		_extrusionService.CutExtrusions();
		_panelService.BooleanPanels(false);
		_eyeshotModelerService.RefreshRenderer();
	}

	/// <summary>
	/// Wires renderer, modeler, manipulator and aggregated events to this view model.
	/// RenderModelCallback is assigned rather than subscribed, so it replaces any previous
	/// callback. Hover events from the mirror, center and rotate buttons drive the ghost previews.
	/// </summary>
	private void ConfigureEventHandlers()
	{
		_eyeShotRendererService.ModelLoadFinished += EyeShotRendererService_ModelLoadFinished;

		_documentManagerService.ActiveDocumentStateChanged += ActiveDocumentStateChangedHandler;

		_documentManagerService.ActiveDocumentMaterialChanged += ActiveDocumentMaterialChangedHandler;

		_documentManagerService.RenderModelCallback = ActiveDocumentModelChangedHandler;

		_eyeShotRendererService.MouseDown += MouseButtonDownHandler;

		_eyeShotRendererService.MouseUp += MouseButtonUpHandler;

		// Clicks and keys change the selection the quick action toolbar follows.
		_eyeShotRendererService.MouseUp += (_, _) => RaisePropertyChanged(nameof(SelectedEntity));
		_eyeShotRendererService.KeyDown += (_, _) => RaisePropertyChanged(nameof(SelectedEntity));

		_eyeShotRendererService.MouseMove += MouseMoveHandler;

		_eyeShotRendererService.MouseDoubleClick += MouseDoubleClickHandler;

		_eyeShotRendererService.KeyDown += KeyDownHandler;

		_eyeShotRendererService.KeyUp += KeyUpHandler;

		_eyeShotRendererService.ViewChanged += ViewChanged;

		_eyeShotRendererService.ObjectManipulatorStartDragging += ObjectManipulatorStartDraggingHandler;

		_eyeShotRendererService.ObjectManipulatorOnDrag += ObjectManipulatorOnDragHandler;

		_eyeShotModeler.EntitiesChanged += OnModelerEntitiesChanged;

		_eyeShotModeler.EntitiesRemoved += OnEntitiesRemoved;

		_eyeShotModeler.BlocksUpdated += OnBlocksUpdated;

		_eyeShotModeler.BlocksRemoved += OnBlocksRemoved;

		_objectManipulatorService.EndDragging += ObjectManipulatorEndDraggingHandler;

		_eventAggregator.GetEvent<ComponentSavedEvent>().Subscribe(HandleComponentDataChangedEvent);

		_eventAggregator.GetEvent<OnHoverMirrorButtonEvent>().Subscribe(OnMirrorGhostResultVisibilityHandler);

		_eventAggregator.GetEvent<OnHoverCenterButtonEvent>().Subscribe(OnCenterGhostResultVisibilityHandler);
		
		_eventAggregator.GetEvent<OnHoverRotateButtonEvent>().Subscribe(OnRotateGhostResultVisibilityHandler);
	}

	/// <summary>
	/// Applies a material change on the materials page only. Missing modeler entities are rendered
	/// from the document's component unless it is an extrusion; existing ones have their hardware
	/// exchanged for the new component. If any referenced modeler entity is an extrusion, the
	/// handler returns at once, skipping the remaining references and the corner alignment that
	/// follows the loop.
	/// </summary>
	private async void ActiveDocumentMaterialChangedHandler(object sender, DocumentMaterialChangedEventArgs e)
	{
		if (_navigationService.CurrentNavigationItemId != NavigationIds.NavMaterials)
		{
			return;
		}

		foreach (var uniqueReference in e.ComponentUniqueReferences)
		{
			var modelerEntity = _eyeshotModelerService.ModelerEntities.ById(uniqueReference);
			if (modelerEntity.Category() == ComponentCategory.Extrusion)
			{
				return;
			}

			if (modelerEntity is null)
			{
				var templateComponent = _documentManagerService.ActiveDocument.CaseComponents.FirstOrDefault(x => x.UniqueReference == uniqueReference);
				if (templateComponent is not null && templateComponent.CategoryType != ComponentCategory.Extrusion)
				{
					await _caseAssemblyRenderService.RenderCaseComponent(templateComponent);
				}
			}
			else
			{
				await _hardwareService.ExchangeHardware(uniqueReference, e.NewComponentId);
			}
		}

		// After exchanges, corners are realigned on angle extrusions, stackable corners rotated
		// and the hardware selectable set restored.
		_hardwareService.AlignAllCornersOnAngleExtrusions();
		_hardwareService.AutoRotateStackableCorners();
		_hardwareService.SetSelectables();
	}

	/// <summary>
	/// A visible hover shows the mirror ghost together with its mirror plane; hiding removes all
	/// ghost entities.
	/// </summary>
	private void OnMirrorGhostResultVisibilityHandler(OnHoverMirrorButtonContext context)
	{
		if (context.Visible)
		{
			_eyeShotRendererService.ShowMirrorGhostEntity(context.MirrorOption);
			_eyeShotRendererService.ShowMirrorPlane(context.MirrorOption.MirrorPlane);
			return;
		}
		_eyeShotRendererService.HideGhostEntities();
	}

	/// <summary>
	/// Shows a ghost of the entity centered in the given orientation, or removes all ghosts.
	/// </summary>
	private void OnCenterGhostResultVisibilityHandler(OnHoverCenterButtonContext context)
	{
		if (context.Visible)
		{
			_eyeShotRendererService.ShowCenterGhostEntity(context.Orientation);
		}
		else
		{
			_eyeShotRendererService.HideGhostEntities();
		}
	}
	
	/// <summary>
	/// Shows a ghost rotated by the hovered angle, or removes all ghosts.
	/// </summary>
	private void OnRotateGhostResultVisibilityHandler(OnHoverRotateButtonContext context)
	{
		if (context.Visible)
		{
			_eyeShotRendererService.ShowRotateGhostEntity(context.RotationAngle);
		}
		else
		{
			_eyeShotRendererService.HideGhostEntities();
		}
	}
	/// <summary>
	/// Rebuilds the whole model from a document in a fixed order: render, chamfer, parent and
	/// anchor, align hardware, hide overlapping braces, boolean panels, cut extrusions, add and
	/// show fasteners, align to parents and angle extrusions, castor boards, piano hinges, padding,
	/// selectability, rack offsets, refresh and zoom fit. Each stage is timed, and all steps run
	/// with loading state on.
	/// </summary>
	private async Task RebuildModelAsync(IDocument document)
	{
		var tl = TimingLogger.Start();
		EnableLoadingState();
		try
		{
			//Cancel background tasks
			if (_cancelBackgroundActionsToken.CanBeCanceled)
			{
				await _cts.CancelAsync();
			}
			// Setting the flag before any stage lets OnNavigatedTo, if it runs mid-build, keep
			// every entity selectable.
			_isBuildingModel = true;
			_cts = new CancellationTokenSource();
			_cancelBackgroundActionsToken = _cts.Token;

			await _caseAssemblyRenderService.RenderModel(document);
			TimingLogger.Log(tl, "Render Model");

			// Only the two chamfer stages receive the cancellation token.
			await _extrusionService.ChamferFlatExtrusions(_cancelBackgroundActionsToken);
			await _extrusionService.ChamferStandingExtrusions(_cancelBackgroundActionsToken);
			TimingLogger.Log(tl, "Chamfer Extrusions");

			// Orphans get parents before anchors are applied, so anchoring can work from those
			// parents.
			_eyeshotModelerService.SetParentsForOrphans();
			_eyeshotModelerService.ApplyAnchors();
			TimingLogger.Log(tl, "Apply Anchors");

			await _hardwareService.AutoAlignAllHardwareOnSplit();
			TimingLogger.Log(tl, "AlignFastenersOnParent Hardware on Splits");

			_hardwareService.HideOverlappingBracesForHingedBraces();
			TimingLogger.Log(tl, "Hide overlapping Braces for Hinged Braces");

			_hardwareService.HideOverlappingBraceForBracedCorners();
			TimingLogger.Log(tl, "Hide overlapping Braces for Braced Corners");

			_panelService.BooleanPanels(false);
			TimingLogger.Log(tl, "Boolean all Panels");

			_extrusionService.CutExtrusions();
			TimingLogger.Log(tl, "Cut all Extrusions");

			await _eyeshotModelerService.UpdateModelFasteners();
			TimingLogger.Log(tl, "Add Model Fasteners");

			_extrusionService.SetExtrusionFastenersVisibility();
			TimingLogger.Log(tl, "Set Extrusion Fastener visibility");

			_eyeshotModelerService.AlignEntitiesToClosestParent();
			TimingLogger.Log(tl, "AlignFastenersOnParent all Entities on their Closest Parent");

			_hardwareService.AlignAllCornersOnAngleExtrusions();
			TimingLogger.Log(tl, "AlignFastenersOnParent all Corners on their intersecting Angle Extrusions");

			await _castorBoardService.RecreateCastorBoardsAfterSizeChangeAsync();
			TimingLogger.Log(tl, "Create CastorBoards");

			_hardwareService.ResizePianoHingesByEntity();

			await _paddingService.RecalculatePaddings();
			TimingLogger.Log(tl, "Re-Calculate Padding");

			// Every entity becomes selectable at the end of a build; this lasts until a later call
			// narrows selectability, such as a screen mode switch or leaving a pick state.
			SetSelectableEntities(true);

			TimingLogger.Log(tl, "Set selectable Entities");
			_extrusionService.ApplyRackExtrusionPanelOffset();

			TimingLogger.Log(tl, "Set Selectable Entities");

			_eyeshotModelerService.RefreshRenderer();
			TimingLogger.Log(tl, "Refresh renderer");

			// Zoom fit is sent through the dispatcher onto the UI thread.
			DispatcherHelper.InvokeOnUIThread(() =>
			{
				_eyeShotRendererService.ZoomFit(40);
			});

			TimingLogger.Log(tl, "Zoom-Fit Window");
		}
		catch (Exception e)
		{
			_logger.Log(e);
		}
		finally
		{
			// The build flag and loading state are reset on every path.
			_isBuildingModel = false;
			DisableLoadingState();
		}
		// Timing stops after the finally block, also after a logged exception.
		TimingLogger.Stop(tl);
	}

	/// <summary>
	/// Only Activation and Open trigger a rebuild; other reasons are ignored. The surface is reset
	/// first: user-hidden entities restored, all modeler entities removed, display groups taken
	/// from the document, components forced visible and 3D mode set, before rebuilding and moving
	/// to the iso view.
	/// </summary>
	private async void ActiveDocumentStateChangedHandler(object sender, DocumentStateChangedEventArgs e)
	{
		switch (e.Reason)
		{
			case DocumentStateChangedReason.Activation:
			case DocumentStateChangedReason.Open:
				break;
			default:
				return;
		}
		EnableLoadingState();
		try
		{
			_eyeShotRendererService.RestoreHiddenEntitiesByUser();

			_eyeshotModelerService.RemoveEntities(_ => true);
			_eyeshotModelerService.RefreshRenderer();

			_displayGroupService.SetGroups(_documentManagerService.ActiveDocument.DisplayGroups);

			RaisePropertyChanged(nameof(AnyUserHiddenEntities));

			SetComponentsVisibility(true);
			await SetRendererScreenMode(ScreenMode.ScreenMode3D);
			await RebuildModelAsync(e.Document);
			_eyeShotRendererService.CurrentViewOrientation = CaseView.IsoView;
			_eyeShotRendererService.ZoomFit(0);
		}
		finally
		{
			DisableLoadingState();
			// The dirty flag is reset on every path, so the rebuild itself does not leave the
			// document marked as changed.
			_documentManagerService.ResetDirtyFlag();
		}
	}

	/// <summary>
	/// Assigned as the document manager's RenderModelCallback; the caller can await the full
	/// rebuild.
	/// </summary>
	private async Task ActiveDocumentModelChangedHandler(IDocument e)
	{
		await RebuildModelAsync(e);
	}

	/// <summary>
	/// Each finished model load resets the projection to orthographic.
	/// </summary>
	private void EyeShotRendererService_ModelLoadFinished(object? sender, EventArgs e)
	{
		ProjectionMode = projectionType.Orthographic;
	}

	private void ObjectManipulatorStartDraggingHandler(object sender, ObjectManipulatorEventArgs args)
	{
		_snappingService.StartSnappingForEntity(args.EntityId);
	}

	/// <summary>
	/// Snaplines follow the manipulator's current transformation during the drag.
	/// </summary>
	private void ObjectManipulatorOnDragHandler(object sender, ObjectManipulatorEventArgs args)
	{
		_snappingService.FindAndShowSnaplines(_eyeShotRendererService.Manipulator.Transformation);
	}

	/// <summary>
	/// The drag's transformation is applied first, then the snapping delta computed from the gizmo
	/// moves the entity onto the snap target. Parent assignment comes next, because parent snapping
	/// and piano-hinge resizing use the entity's parent.
	/// </summary>
	private void ObjectManipulatorEndDraggingHandler(object sender, ObjectManipulatorEventArgs args)
	{
		_eyeshotModelerService.TransformEntity(args.EntityId, args.Transformation);

		var gizmoTransform = _eyeShotRendererService.Manipulator.Transformation;
		var snappingDelta = _snappingService.GetSnappingOptionsDelta(gizmoTransform);

		_eyeshotModelerService.MoveEntity(args.EntityId, snappingDelta);

		_eyeshotModelerService.TrySetEntityParent(args.EntityId);

		_hardwareService.SnapEntityByParentSnapping(args.EntityId);

		_hardwareService.ResizePianoHingesByEntity(args.EntityId);
	}
	
	/// <summary>
	/// Left clicks only. During component insertion the click is handed to PickStateClickHandler.
	/// Otherwise only the hardware and wheels pages react: a value label under the cursor opens its
	/// editor; otherwise distance lines are removed, and a movable entity in 2D edit mode is
	/// selected and given the manipulator.
	/// </summary>
	private async void MouseButtonDownHandler(object? sender, MouseButtonEventArgs e)
	{
		if(e.ChangedButton != MouseButton.Left) return;

		if(_pickStateService.CurrentState.Action == PickStateAction.InsertComponent)
		{
			await PickStateClickHandler(e);
			return;
		}
		
		if (CurrentAppNavigationContext != NavigationIds.NavHardware && CurrentAppNavigationContext != NavigationIds.NavWheels) return;

		var label = _eyeShotRendererService.GetLabelUnderMouseCursor(e);
		if (label is not null)
		{
			RequestLabelValueChange(label);
			return;
		}

		await _dimensioningService.RemoveDistanceLinesAsync();

		var entity = _eyeShotRendererService.GetEntityUnderMouseCursor(e);
		
		if (entity is null || !entity.Movable() || !IsCurrentScreenModeEdit2D) return;

		HidePartInfoToolTip();

		// Picking a braced inside corner recuts its parent extrusion and recomputes the gusset
		// panels of the current view against the other braced corners; when it is the only one,
		// the original extrusion and panels are shown uncut instead.
		if (entity.SubCategory() == ComponentSubCategory.BracedInsideCorner)
		{
			var otherBracedCorners = _eyeShotRendererService.Entities.BySubCategory(ComponentSubCategory.BracedInsideCorner).Where(x => x.Id() != entity.Id()).Ids();
			var gussets = _eyeshotModelerService.ModelerEntities.ByCategory(ComponentCategory.Panel, false).ByView(_eyeShotRendererService.CurrentViewOrientation).Ids();
			if (otherBracedCorners.Count != 0)
			{
				_extrusionService.CutExtrusion(entity.ParentReference(), otherBracedCorners);
				_panelService.BooleanPanelsForEntities(gussets, otherBracedCorners);
			}
			else
			{
				_extrusionService.SetOriginalExtrusionVisibility(entity.ParentReference(), true);
				_panelService.SetOriginalPanelsVisibility(_eyeShotRendererService.CurrentViewOrientation, true);
			}
			_eyeshotModelerService.RefreshRenderer();
		}

		// Selection runs in pick mode only for this call, and the action mode returns to None
		// right afterwards.
		ActionMode = actionType.SelectVisibleByPick;
		_eyeShotRendererService.SelectEntity(entity);
		ActionMode = actionType.None;

		_objectManipulatorService.EnableManipulator(e);
	}

	/// <summary>
	/// Left release clears the selection in pick state and applies an active manipulator; a moved
	/// braced inside corner recomputes its intersecting panels and cuts its extrusions. Middle
	/// release clears the selection. Right release leaves an active pick state, or otherwise opens
	/// the hardware popup for the selection.
	/// </summary>
	private async void MouseButtonUpHandler(object? sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton == MouseButton.Left)
		{
			if (_isPickStateActive)
			{
				_eyeShotRendererService.ClearSelection();
			}

			if (_objectManipulatorService.IsActive)
			{
				_objectManipulatorService.Apply();
				if (_eyeShotRendererService.SelectedEntity.SubCategory() == ComponentSubCategory.BracedInsideCorner)
				{
					var selectedEntity = _eyeShotRendererService.SelectedEntity;
					var gussetIds = _panelService.GetIntersectingPanelIds(selectedEntity as BlockReference);
					_panelService.BooleanPanels(gussetIds, false);

					_extrusionService.CutExtrusionsForEntity(_eyeShotRendererService.SelectedEntity.Id());
				}
				_eyeshotModelerService.RefreshRenderer();
			}
		}

		if (e.ChangedButton == MouseButton.Middle)
		{
			_eyeShotRendererService.ClearSelection();
		}

		if (e.ChangedButton == MouseButton.Right)
		{
			if (_pickStateService.IsActive)
			{
				_pickStateService.ExitPickState();
				_eyeShotRendererService.ClearSelection();
				return;
			}
			HidePartInfoToolTip();
			ShowHardwarePopupDialog(_eyeShotRendererService.SelectedEntity);
		}

		// Dimension lines and labels are added after every release except a right release that
		// ends a pick state.
		await _dimensioningService.AddDimensionLineAndLabelsAsync();
	}

	private void MouseMoveHandler(object? sender, MouseEventArgs e)
	{
		// Tooltips are updated only while no manipulator drag is active.
		if (!_objectManipulatorService.IsActive)
		{
			HandleTooltipOnMouseMove(e);
		}
	}

	/// <summary>
	/// On the hardware and wheels pages, a left double-click on an entity turns the view to the
	/// entity's orientation and switches to 2D mode without waiting for the switch.
	/// </summary>
	private void MouseDoubleClickHandler(object? sender, MouseButtonEventArgs e)
	{
		if (e.ChangedButton != MouseButton.Left) return;

		if (CurrentAppNavigationContext == NavigationIds.NavHardware || CurrentAppNavigationContext == NavigationIds.NavWheels)
		{
			var doubleClickedEntity = _eyeShotRendererService.GetEntityUnderMouseCursor(e, false);
			if (doubleClickedEntity is null)
			{
				return;
			}
			_eyeShotRendererService.CurrentViewOrientation = doubleClickedEntity.ViewOrientation();
			SetRendererScreenMode(ScreenMode.ScreenMode2D).SafeFireAndForget();
		}
	}

	internal PartInfoTooltipViewModel PartInfoTooltipVm => _partInfoTooltipVm;

	/// <summary>
	/// The tooltip view model is created once and handed to the renderer inside a PartInfoTooltip.
	/// </summary>
	[MemberNotNull(nameof(_partInfoTooltipVm))]
	private void ConfigurePartInfoToolTip()
	{
		_partInfoTooltipVm = new PartInfoTooltipViewModel();
		_eyeShotRendererService.CreatePartInfoToolTip(new PartInfoTooltip(PartInfoTooltipVm));
	}

	private void HandleTooltipOnMouseMove(MouseEventArgs e)
	{
		var entity = _eyeShotRendererService.GetEntityUnderMouseCursor(e);

		if (entity is null)
		{
			HidePartInfoToolTip();
			return;
		}
		ShowPartInfoToolTip(entity);
	}

	/// <summary>
	/// No tooltip appears during a pick state or when the hardware specifications tooltip setting
	/// is off; values are shown in the configured unit system.
	/// </summary>
	private void ShowPartInfoToolTip(Entity entity)
	{
		if (_pickStateService.IsActive || !_generalSettings.ShowHardwareSpecificationsTooltip) return;
		_partInfoTooltipVm.SetTooltip(entity, _generalSettings.UnitSystem);
		_eyeShotRendererService.ShowPartInfoToolTip();
	}

	private void HidePartInfoToolTip()
	{
		_eyeShotRendererService.HidePartInfoToolTip();
	}

	/// <summary>
	/// Escape leaves any pick state, clears the selection and refreshes only if distance lines were
	/// actually removed. Delete marks the key handled for template components and for a missing or
	/// non-deletable selection; deletable non-template entities leave it unhandled.
	/// </summary>
	private async void KeyDownHandler(object? sender, KeyEventArgs e)
	{
		switch (e.Key)
		{
			case Key.Escape:
				_pickStateService.ExitPickState();
				_eyeShotRendererService.ClearSelection();
				if (await _dimensioningService.RemoveDistanceLinesAsync())
				{
					_eyeshotModelerService.RefreshRenderer();
				}

				break;

			case Key.Delete:
				var selectedEntity = _eyeShotRendererService.SelectedEntity;
				if (selectedEntity is not null && selectedEntity.Deletable())
				{
					if (selectedEntity.IsTemplateComponent())
					{
						e.Handled = true;
					}

					// Removal is started without awaiting it, so the refresh that follows runs
					// straight after the removal starts.
					RemoveEntity().SafeFireAndForget();

					_eyeshotModelerService.RefreshRenderer();
				}
				else
				{
					e.Handled = true;
				}

				break;
		}
	}

	/// <summary>
	/// Arrow keys are ignored in 2D mode. In 3D, with a selection on the hardware or wheels page,
	/// they nudge the entity and redraw its dimensions; otherwise the arrow's Direction name is
	/// passed to ExecuteRotateView, which parses it back.
	/// </summary>
	private async void KeyUpHandler(object? sender, KeyEventArgs e)
	{
		if (_eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode2D)
		{
			return;
		}

		var direction = Direction.Undefined;
		switch (e.Key)
		{
			case Key.Down:
				direction = Direction.Down;
				break;

			case Key.Up:
				direction = Direction.Up;
				break;

			case Key.Left:
				direction = Direction.Left;
				break;

			case Key.Right:
				direction = Direction.Right;
				break;
		}

		if (direction == Direction.Undefined)
		{
			return;
		}

		var selectedEntity = _eyeShotRendererService.SelectedEntity;
		if (selectedEntity is not null)
		{
			if (CurrentAppNavigationContext == NavigationIds.NavHardware || CurrentAppNavigationContext == NavigationIds.NavWheels)
			{
				_eyeshotModelerService.MoveEntity(selectedEntity.Id(), direction);
				_eyeshotModelerService.RefreshRenderer();
				await _dimensioningService.AddDimensionLineAndLabelsAsync();
				return;
			}
		}

		ExecuteRotateView(direction.ToString());
	}

	public projectionType ProjectionMode
	{
		get => _projectionMode;
		set => SetProperty(ref _projectionMode, value);
	}

	public actionType ActionMode
	{
		get => _actionMode;
		set => SetProperty(ref _actionMode, value);
	}

	/// <summary>
	/// Hands the selected entity to the hardware selection popup. Because | binds tighter than
	/// &amp;&amp;, the panel test reads "panel and (padding page or hardware page)"; such panels,
	/// extrusions on the hardware page and a missing entity only clear the selection. An entity
	/// without a case component returns without clearing it.
	/// </summary>
	private void ShowHardwarePopupDialog(Entity? entity)
	{
		if (entity is null ||
			(entity.Category() == ComponentCategory.Panel && CurrentAppNavigationContext == NavigationIds.NavPadding | CurrentAppNavigationContext == NavigationIds.NavHardware) ||
			(entity.Category() == ComponentCategory.Extrusion && CurrentAppNavigationContext == NavigationIds.NavHardware)
		   )
		{
			_eyeShotRendererService.ClearSelection();
			return;
		}

		var caseComponent = entity.CaseComponent();
		if (caseComponent is null)
		{
			return;
		}

		var templateReferencedComponentCodes = _documentManagerService.ActiveDocument.ComponentReferencedParameterCodes;

		var dialogParameters = new DialogParameters
		{
			{ "Category", caseComponent.CategoryType },
			{ "SubCategory", caseComponent.SubCategoryType },
			{ nameof(HardwareSelectionPopupViewModel.SelectedComponentId), caseComponent.ComponentId },
			{ nameof(HardwareSelectionPopupViewModel.SelectedEntityName), entity.Id() },
			{ nameof(HardwareSelectionPopupViewModel.CurrentViewContext), CurrentAppNavigationContext },
			{ nameof(HardwareSelectionPopupViewModel.CaseComponent), caseComponent },
			{ nameof(HardwareSelectionPopupViewModel.TemplateReferencedComponentCodes), templateReferencedComponentCodes }
		};

		// On OK, the exchange is passed to every interactable in turn, with no early stop, before
		// the renderer is refreshed and the selection cleared.
		_dialogService.PopupNonModalDialog("HardwareSelectionPopup", dialogParameters, _dialogSettings.RightClickHardwarePopupPosition, ContentAlignment.TopLeft, async dialogResult =>
		{
			if (dialogResult is not { Result: ButtonResult.OK })
			{
				return;
			}

			var selectedComponentId = dialogResult.Parameters.GetValue<string>(nameof(HardwareSelectionPopupViewModel.SelectedComponentId));
			var entityName = dialogResult.Parameters.GetValue<string>(nameof(HardwareSelectionPopupViewModel.SelectedEntityName));

			foreach (var entityInteractable in _entityInteractables)
			{
				await entityInteractable.ExchangeAsync(entityName, selectedComponentId);
			}

			_eyeshotModelerService.RefreshRenderer();
			_eyeShotRendererService.ClearSelection();
		});
	}

	/// <summary>
	/// Hide is allowed only in 3D mode. Other actions need the target entity's case component to be
	/// editable, and then follow that component's Deletable, Rotatable or Movable flag; mirrors and
	/// Add pass once it is editable. The center checks read the renderer's selected entity, not
	/// arg.EntityId.
	/// </summary>
	private bool CanExecuteEditEntityCommandHandler(EditEntityArgs arg)
	{

		if (arg.ActionType == EditEntityAction.Hide)
		{
			return _eyeShotRendererService.ScreenMode == ScreenMode.ScreenMode3D;
		}

		if (arg?.ActionType is not EditEntityAction action) return false;

		var templateComponent = _eyeshotModelerService.ModelerEntities.ById(arg.EntityId)?.CaseComponent();

		if (templateComponent is not { Editable: true }) return false;

		return action switch
		{
			EditEntityAction.Remove => templateComponent.Deletable,
			EditEntityAction.RotateCCW or EditEntityAction.RotateCW => templateComponent.Rotatable,
			EditEntityAction.Position => templateComponent.Movable,
			EditEntityAction.MirrorOriginYZ => templateComponent.Editable,
			EditEntityAction.MirrorParentYZ => templateComponent.Editable,
			EditEntityAction.MirrorOriginXY => templateComponent.Editable,
			EditEntityAction.MirrorParentXY => templateComponent.Editable,
			EditEntityAction.MirrorOriginXZ => templateComponent.Editable,
			EditEntityAction.MirrorParentXZ => templateComponent.Editable,
			EditEntityAction.Add => true,
			EditEntityAction.CenterHorizontal => Is2DCenterPossible(Orientation.Horizontal),
			EditEntityAction.CenterVertical => Is2DCenterPossible(Orientation.Vertical),
			_ => false
		};
	}

	/// <summary>
	/// Hide is handled before the interactables. The loop stops early only after a successful
	/// rotation or a removal; Add, mirror and center run on every interactable. Remove goes through
	/// RemoveEntity, which acts on the current selection. Afterwards the renderer is refreshed,
	/// dimensions redrawn only after a rotation, and selectability restored for the page.
	/// </summary>
	private async void ExecuteEntityInteractable(EditEntityArgs editCommand)
	{
		var refreshDimensionLines = false;
		var executed = false;

		if (editCommand.ActionType == EditEntityAction.Hide)
		{
			_eyeShotRendererService.HideEntity(editCommand.EntityId);
			RaisePropertyChanged(nameof(AnyUserHiddenEntities));
			return;
		}

		foreach (var entityInteractable in _entityInteractables)
		{
			switch (editCommand?.ActionType)
			{
				case EditEntityAction.Add:
					var entity = await entityInteractable.AddAsync(editCommand.Code!);
					_eyeshotModelerService.SetAnchors(entity.Id());
					_eyeShotRendererService.ClearSelection();
					break;

				case EditEntityAction.RotateCCW:
				case EditEntityAction.RotateCW:
					// Clockwise maps to 90 and counter-clockwise to -90.
					var rotateAngle = editCommand.ActionType == EditEntityAction.RotateCW ? 90 : -90;
					if (!await entityInteractable.RotateAsync(editCommand.EntityId, rotateAngle))
					{ 
						break; 
					}
					refreshDimensionLines = true;
					executed = true;

					break;

				case EditEntityAction.Remove:
					await RemoveEntity();
					executed = true;

					break;

				case EditEntityAction.MirrorOriginYZ:
				case EditEntityAction.MirrorParentYZ:
				case EditEntityAction.MirrorOriginXY:
				case EditEntityAction.MirrorParentXY:
				case EditEntityAction.MirrorOriginXZ:
				case EditEntityAction.MirrorParentXZ:
					await entityInteractable.MirrorAsync(editCommand.EntityId, (MirrorOption)editCommand.MetaData!);
					_eyeShotRendererService.ClearSelection();
					break;

				case EditEntityAction.CenterHorizontal:
					await entityInteractable.CenterOnParent(editCommand.EntityId, Orientation.Horizontal);
					_eyeShotRendererService.ClearSelection();
					break;

				case EditEntityAction.CenterVertical:
					await entityInteractable.CenterOnParent(editCommand.EntityId, Orientation.Vertical);
					_eyeShotRendererService.ClearSelection();
					break;
			}

			if(executed) break;
		}
		_eyeshotModelerService.RefreshRenderer();
		if (refreshDimensionLines)
		{  
			await _dimensioningService.AddDimensionLineAndLabelsAsync();
		}
		SetSelectableEntities(false);
	}

	private bool Is2DCentered(Orientation orientation)
	{
		var entityId = _eyeShotRendererService.SelectedEntity.Id();
		return _eyeshotModelerService.Is2DCenteredOnParent(entityId, orientation);
	}

	/// <summary>
	/// Centering is offered only when the selected entity is not already centered in that
	/// orientation and the modeler reports centering on its parent as possible.
	/// </summary>
	private bool Is2DCenterPossible(Orientation orientation)
	{
		var entityId = _eyeShotRendererService.SelectedEntity.Id();
		return !Is2DCentered(orientation) && _eyeshotModelerService.Is2DCenterOnParentPossible(entityId, orientation);
	}

	/// <summary>
	/// Opens the label editor with the old value and its limits. On OK, with a usable entity name,
	/// imperial values are converted to metric and rounded to one decimal (a converted 254.04
	/// becomes 254.0) for both old and new value. Length labels resize along the first size
	/// component and reset auto size and position; other labels move the entity by the label's
	/// translation vector and resnap it to its parent.
	/// </summary>
	private void RequestLabelValueChange(ValueLabel? label)
	{
		if (label is null) return;

		var dialogParameters = new DialogParameters()
		{
			{ "LabelValue", label.OldValue },
			{ nameof(label.MaxValue), label.MaxValue },
			{ nameof(label.MinValue), label.MinValue },
		};
		_dialogService.PopupNonModalDialog("EditLabelPopup", dialogParameters, PupupPosition.MouseClick, ContentAlignment.MiddleCenter, async dialogResult =>
		{
			if (dialogResult.Result != ButtonResult.OK || label.EntityName.IsNotUsable()) return;

			label.NewValue = dialogResult.Parameters.GetValue<double>("LabelValue");

			if (_generalSettings.UnitSystem == UnitSystem.Imperial)
			{
				label.NewValue = Math.Round(UnitSets.Length.ToMetric(label.NewValue), 1);
				label.OldValue = Math.Round(UnitSets.Length.ToMetric(label.OldValue), 1);
			}

			if (label.Type == ValueLabelType.Length)
			{
				_hardwareService.ResizeEntity(label.EntityName, new Size3D(label.NewValue, 0, 0));
				_eyeshotModelerService.ResetAutoSizeAndPosition(label.EntityName);
			}
			else
			{
				var translationVector = label.TranslationVector();
				_eyeshotModelerService.MoveEntity(label.EntityName, translationVector);
				_eyeshotModelerService.TrySetEntityParent(label.EntityName);
				_hardwareService.SnapEntityByParentSnapping(label.EntityName);
			}

			// Anchors are reset and dimension lines redrawn after the renderer shows the edited
			// entity.
			_eyeshotModelerService.RefreshRenderer();
			_eyeshotModelerService.SetAnchors(label.EntityName);
			await _dimensioningService.AddDimensionLineAndLabelsAsync();
		});
	}

	private ScreenMode CurrentScreenMode => _eyeShotRendererService.ScreenMode;
	public bool IsCurrentScreenModeEdit2D => CurrentScreenMode == ScreenMode.ScreenMode2D;
	public bool AnyUserHiddenEntities => _eyeShotRendererService.AnyUserHiddenEntities;
	public Entity? SelectedEntity => _eyeShotRendererService.SelectedEntity;
	public string CurrentScreenModeImage => IsCurrentScreenModeEdit2D ? "ScreenMode2DDrawingImage" : "ScreenMode3DDrawingImage";
	public string CurrentScreenModeImageToolTip => IsCurrentScreenModeEdit2D ? "Switch to 3D View Mode." : "Switch to 2D View Mode.";

	public bool IsPickStateActive
	{
		get => _isPickStateActive;
		set => SetProperty(ref _isPickStateActive, value);
	}

	/// <summary>
	/// The 3D toggle button is hidden only on the padding page.
	/// </summary>
	public bool ToggleScreenMode3DButtonVisible =>
		CurrentAppNavigationContext != NavigationIds.NavPadding;

	public bool RotateScreenMode2DButtonVisible =>
		IsCurrentScreenModeEdit2D && ToggleScreenMode3DButtonVisible;

	public bool IsToggleScreenModeBusy
	{
		get => _toggleRendererScreenModeBusy;
		set => SetProperty(ref _toggleRendererScreenModeBusy, value);
	}

	/// <summary>
	/// Flips between 2D and 3D, keeping the busy flag and the loading state on until the switch
	/// completes.
	/// </summary>
	private async void ExecuteToggleRendererScreenMode()
	{
		var screenModeToSet = CurrentScreenMode == ScreenMode.ScreenMode2D ? ScreenMode.ScreenMode3D : ScreenMode.ScreenMode2D;
		IsToggleScreenModeBusy = true;
		EnableLoadingState();
		await SetRendererScreenMode(screenModeToSet);
		DisableLoadingState();
		IsToggleScreenModeBusy = false;
	}

	/// <summary>
	/// Components are always made visible first. 2D uses orthographic projection, moves raised
	/// hardware and castors back onto their closest parents on the thread pool, drops distance
	/// lines and rotates the camera for the 2D view; 3D uses perspective, shows all extrusion
	/// fasteners and applies depth offsets for the current view. Selectability and the bound mode
	/// properties are refreshed afterwards.
	/// </summary>
	private async Task SetRendererScreenMode(ScreenMode screenMode)
	{
		SetComponentsVisibility(true);
		_eyeShotRendererService.ScreenMode = screenMode;

		if (screenMode == ScreenMode.ScreenMode2D)
		{
			ProjectionMode = projectionType.Orthographic;
			await Task.Run(async () =>
			{
				await _hardwareService.AlignRaisedEntitiesOnClosestParent();
				await _castorService.AlignRaisedEntitiesOnClosestParent();
			});
			await _dimensioningService.RemoveDistanceLinesAsync();

			_eyeShotRendererService.RotateIn3DFor2DView();
		}
		else
		{
			ProjectionMode = projectionType.Perspective;
			_extrusionService.ShowAllExtrusionFasteners();
			_hardwareService.ApplyEntityDepthOffsets(_eyeShotRendererService.CurrentViewOrientation);
			_castorService.ApplyCastorDepthOffsets(_eyeShotRendererService.CurrentViewOrientation);
		}

		SetSelectableEntities(false);

		RaisePropertyChanged(nameof(CurrentScreenModeImage));
		RaisePropertyChanged(nameof(CurrentScreenModeImageToolTip));
		RaisePropertyChanged(nameof(IsCurrentScreenModeEdit2D));
		RaisePropertyChanged(nameof(RotateScreenMode2DButtonVisible));
	}

	/// <summary>
	/// Names that do not parse as a Direction are ignored; a parsed value with no arrow mapping,
	/// such as Undefined, leads to IsoView. Depth offsets are removed before the zoom fit and
	/// reapplied for the new view afterwards.
	/// </summary>
	private async void ExecuteRotateView(string direction)
	{
		if (!Enum.TryParse<Direction>(direction, out var dir))
		{
			return;
		}

		var targetView = GetTargetViewForRotation(dir);

		//set panels and castors back, so they are taken into account when zoomfitting
		await _hardwareService.AlignRaisedEntitiesOnClosestParent();
		await _castorService.AlignRaisedEntitiesOnClosestParent();

		_eyeShotRendererService.CurrentViewOrientation = targetView;
		_eyeShotRendererService.ZoomFit(40);
		
		_hardwareService.ApplyEntityDepthOffsets(_eyeShotRendererService.CurrentViewOrientation);
		_castorService.ApplyCastorDepthOffsets(_eyeShotRendererService.CurrentViewOrientation);

		SetSelectableEntities(false);
	}

	/// <summary>
	/// Maps an arrow to the neighbouring view as seen from the current one. Example: from Front,
	/// Left gives Left, while from Back, Left gives Right because the sides swap when viewed from
	/// behind; from Top, Up gives Back, and from Bottom, Up gives Front. Any current view outside
	/// these six, such as IsoView, yields IsoView.
	/// </summary>
	private CaseView GetTargetViewForRotation(Direction direction)
	{
		switch (_eyeShotRendererService.CurrentViewOrientation)
		{
			case CaseView.Front:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Top;
					case Direction.Down:
						return CaseView.Bottom;
					case Direction.Left:
						return CaseView.Left;
					case Direction.Right:
						return CaseView.Right;
				}

				break;
			case CaseView.Back:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Top;
					case Direction.Down:
						return CaseView.Bottom;
					case Direction.Left:
						return CaseView.Right;
					case Direction.Right:
						return CaseView.Left;
				}

				break;
			case CaseView.Left:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Top;
					case Direction.Down:
						return CaseView.Bottom;
					case Direction.Left:
						return CaseView.Back;
					case Direction.Right:
						return CaseView.Front;
				}

				break;
			case CaseView.Right:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Top;
					case Direction.Down:
						return CaseView.Bottom;
					case Direction.Left:
						return CaseView.Front;
					case Direction.Right:
						return CaseView.Back;
				}
				break;
			case CaseView.Top:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Back;
					case Direction.Down:
						return CaseView.Front;
					case Direction.Left:
						return CaseView.Left;
					case Direction.Right:
						return CaseView.Right;
				}
				break;
			case CaseView.Bottom:
				switch (direction)
				{
					case Direction.Up:
						return CaseView.Front;
					case Direction.Down:
						return CaseView.Back;
					case Direction.Left:
						return CaseView.Left;
					case Direction.Right:
						return CaseView.Right;
				}
				break;
		}

		return CaseView.IsoView;
	}
}
