/*
 * Drives the home screen by showing template previews, loaded once from the template data service,
 * next to the most-recently-used document list. It turns template clicks, recent-file clicks and
 * the save shortcut into calls on the document manager, and a successful new or open navigates to
 * the dimensions view. UpdateSelectedTemplate keeps the highlighted template in line with the
 * active document's template id and is called on navigation, on document changes and after
 * template saves. It also caches the tool palette width it is given.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Models;
using Prism.Commands;
using Prism.Logging;
using Prism.Regions;

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.ViewModels;

public class HomeScreenMainViewModel : ViewModelBase, IToolPaletteWidthAware, IKeyboardShortcutAware, ILoadingStateAware
{
    /// <summary>
    /// Stays at 100 until UpdateDefaultToolPaletteWidth stores a different value.
    /// </summary>
    private double _desiredToolPaletteWidth = 100; //tool menu width
    #region Fields
    private readonly ITemplateDataService _templateDataService;
    private readonly INavigationService _navigationService;
    private readonly IMruListService _mruListService;
    private readonly IPopupDialogService _popupDialogService;
    private readonly IDocumentManagerService _documentManagerService;
    /// <summary>
    /// Assigned once by LoadTemplatePreviews and then filled in place.
    /// </summary>
    private ObservableCollectionEx<TemplateDisplayItem> _templates;
    #endregion

    #region Constructor

    public HomeScreenMainViewModel(IDocumentManagerService documentManagerService,
        ITemplateDataService templateDataService,
        INavigationService navigationService,
        IMruListService mruListService,
        IPopupDialogService popupDialogService,
        ILogger logger)
    {

        _templateDataService = templateDataService;
        _navigationService = navigationService;
        _mruListService = mruListService;
        _popupDialogService = popupDialogService;
        _documentManagerService = documentManagerService;

        // Any change of active document, including to none, re-syncs the template highlight and
        // the revert command's availability.
        _documentManagerService.ActiveDocumentChanged += (_, _) =>
        {
            UpdateSelectedTemplate();
        };

        // The new and open commands both watch Loading, which the loading state brackets around
        // each load.
        NewFileCommand = new ExtendedDelegateCommand<int?>(ExecuteNewFileCommand)
             .ObservesCannotExecute(() => Loading);

        OpenFileCommand = new ExtendedDelegateCommand<string>(ExecuteOpenFileCommand)
             .ObservesCannotExecute(() => Loading);

        // This command is refreshed whenever CanExecuteRevertToSystemTemplateDefaults is
        // re-raised, which happens after selection updates and after a revert.
        RevertToSystemTemplateDefaults = new DelegateCommand(ExecuteRevertToSystemTemplateDefaultsCommand)
             .ObservesCanExecute(() => CanExecuteRevertToSystemTemplateDefaults);

        OverrideTemplateDefaultsCommand = new DelegateCommand(ExecuteOverrideTemplateDefaultsCommand);

        DeleteMruItemCommand = new DelegateCommand<MruPathItem>(ExecuteDeleteMruItemCommand);

        // The parameter is the bound MRU entry, and its file is shown in the system file explorer.
        OpenFolderCommand = new DelegateCommand<MruPathItem>(mru => PathHelper.ViewFileInExplorer(mru.FilePath));

        RecentDocuments = mruListService.Mru;

        //fire and forget initial template load
        try
        {
            // Starts the load without awaiting it, so the constructor returns before the previews
            // arrive.
            LoadTemplatePreviews().SafeFireAndForget();
        }
        catch (Exception ex)
        {
            logger.Log(ex, ("details", "Failed to load template previews."));
        }
    }

    /// <summary>
    /// Loads all available template previews for display on the home screen.
    /// </summary>
    private async Task LoadTemplatePreviews()
    {
        //only load them once
        if (Templates != null) return;

        // Assigning a new collection raises the Templates change first, so bindings attach to it
        // before AddRange fills it.
        Templates = new();
        Templates.Clear();
        var items = await _templateDataService.GetAllForDisplayAsync();
        Templates.AddRange(items);
    }

    #endregion

    #region Helpers

    /// <summary>
    /// The removal is not awaited, and SafeFireAndForget handles the returned task.
    /// </summary>
    private void ExecuteDeleteMruItemCommand(MruPathItem item)
    {
        _mruListService.Remove(item).SafeFireAndForget();
    }

    #endregion

    #region Properties
    public IReadOnlyCollection<MruPathItem> RecentDocuments { get; private set; }
    public ObservableCollectionEx<TemplateDisplayItem> Templates
    {
        get => _templates;
        private set => SetProperty(ref _templates, value);
    }

    /// <summary>
    /// False when there is no active document; otherwise the template service decides from the
    /// document's template id.
    /// </summary>
    public bool CanExecuteRevertToSystemTemplateDefaults => _documentManagerService.ActiveDocument is { } doc 
            && _templateDataService.HasTemplateOverride(doc.TemplateId);

    #endregion

    #region Commands
    public DelegateCommand<MruPathItem> DeleteMruItemCommand { get; }
    public DelegateCommand<MruPathItem> OpenFolderCommand { get; }
    public DelegateCommand OverrideTemplateDefaultsCommand { get; }
    public DelegateCommand RevertToSystemTemplateDefaults { get; }
    public DelegateCommand<string> OpenFileCommand { get; }
    public DelegateCommand<int?> NewFileCommand { get; }

    private async void ExecuteOpenFileCommand(string filePath)
    {
        EnableLoadingState();
        try
        {
            // Every template is un-highlighted while the file loads.
            UpdateSelectedTemplate(true);

            //navigate async
            var result = await _documentManagerService.OpenDocumentAsync(filePath);
            // Only Success and BackupRestored navigate; any other result leaves the home screen
            // showing once the loading state is cleared.
            switch (result)
            {
                case LoadDocumentResult.Success:
                case LoadDocumentResult.BackupRestored:
                    _navigationService.NavigateTo(NavigationIds.NavDimensions);
                    break;
                default:
                    break;
            }
        }
        finally
        {
            DisableLoadingState();
        }
    }

    private async void ExecuteNewFileCommand(int? templateId)
    {
        // A null template id returns before the loading state is entered.
        if (templateId is not { } id) return;

        EnableLoadingState();
        try
        {
            //clear visual selection
            UpdateSelectedTemplate(true);

            //attempt to load new template from provided id
            var result = await _documentManagerService.NewDocumentAsync(id);
            // Unlike opening a file, only Success navigates here, so a BackupRestored result stays
            // on the home screen.
            if(result is LoadDocumentResult.Success)
            {
                _navigationService.NavigateTo(NavigationIds.NavDimensions);
            }

            //update visual selection
            UpdateSelectedTemplate();
        }
        finally
        {
            DisableLoadingState();
        }
    }

    private async void ExecuteRevertToSystemTemplateDefaultsCommand()
    {
        // The popup appears only when the revert reports success; re-raising the property lets the
        // revert command disable itself once no override remains.
        if(await _documentManagerService.RevertToDefaultTemplate())
        {
            RaisePropertyChanged(nameof(CanExecuteRevertToSystemTemplateDefaults));
            _popupDialogService.PopupSuccessMessage("Template reverted to system defaults.");
        }
    }

    private async void ExecuteOverrideTemplateDefaultsCommand()
    {
        // After the active document is saved as a new template, reselecting updates both the
        // highlight and the revert availability.
        if (await _documentManagerService.SaveAsNewTemplateAsync())
        {
            UpdateSelectedTemplate();
            _popupDialogService.PopupSuccessMessage("New template defaults saved successfully.");
        }
    }

    /// <summary>
    /// With resetAll true every template is deselected; otherwise only templates whose Id equals
    /// the active document's TemplateId are selected, and none are when there is no document. For
    /// example, with templates 1, 2 and 3 and a document on template 2, only template 2 ends up
    /// selected.
    /// </summary>
    private void UpdateSelectedTemplate(bool resetAll = false)
    {
        //if any active document selcact the correct template
        foreach (var template in _templates)
            template.SetSelected(!resetAll && template.Id == _documentManagerService.ActiveDocument?.TemplateId);

        RaisePropertyChanged(nameof(CanExecuteRevertToSystemTemplateDefaults));
    }

    /// <summary>
    /// Admins see every template, and other users see only those not marked AdminOnly.
    /// </summary>
    protected override void CurrentUserAdminStateChanged(bool isAdmin)
    {
        //display admin templates if applicable
        foreach (var template in _templates)
            template.SetVisible(CurrentUserIsAdmin || !template.AdminOnly);
    }
    #endregion

    #region Overrides
    /// <summary>
    /// The MRU reload is not awaited, so the list may fill in after the selection update below.
    /// </summary>
    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        //load the MRU list when the HomescreenMainView is navigated to
        _mruListService.LoadMruListAsync().SafeFireAndForget();
        UpdateSelectedTemplate();
    }

    #endregion

    #region IKeyboardShortcutAware implementation
    /// <summary>
    /// Reacts only to the save shortcut and only while this display context is active, and passing
    /// false requests a plain save rather than Save As.
    /// </summary>
    public void HandleKeyboardShortcut(IKeyboardShortcutEvent e)
    {
        if (e is SaveShortcutEvent && IsDisplayContextCurrentlyActive)
        {
            _documentManagerService.SaveActiveDocument(false);
        }
    }

    #endregion

    #region IToolPaletteWidthAware implementation

    public void UpdateDefaultToolPaletteWidth(double newWidth)
    {
        //caching the desired tool menu width
        _desiredToolPaletteWidth = newWidth;
    }
    
    /// <summary>
    /// Returns the width cached by UpdateDefaultToolPaletteWidth, or 100 if none was given.
    /// </summary>
    public double GetDesiredToolPaletteWidth()
    {
        return _desiredToolPaletteWidth;
    }

    #endregion
}
