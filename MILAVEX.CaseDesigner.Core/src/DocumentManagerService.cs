/*
 * Manages the one case-design document being worked on: it opens documents from file, creates them
 * from templates, saves them and stores template overrides, and keeps the document's parameters,
 * altered template components and case components in step. Parameter changes go through
 * SetParameterValueAsync, which evaluates them with the parameter manager and merges the result.
 * When needed it then calls AssembleAsync, which evaluates the template's component source against
 * the parameters and rebuilds the case components. Two semaphores serialize assembly and parameter
 * changes, and each new assembly cancels one still waiting. _initializing mutes parameter-changed
 * events and component removal while a document is being opened or created, and events plus the
 * render callback tell views what to redraw.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Derives from BindableBase so bindings on ActiveDocument get a property-change notification
/// whenever the active wrapper is switched.
/// </summary>
internal sealed class DocumentManagerService : BindableBase, IDocumentManagerService
{
    /// <summary>
    /// Factory delegate, invoked at each evaluation rather than held as a single evaluator
    /// instance.
    /// </summary>
    private readonly Func<IExpressionEvaluator> _expressionEvaluator;
    private readonly ICaseComponentService _caseComponentService;
    private readonly IDocumentLoader _documentLoader;
    private readonly IEventAggregator _eventAggregator;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IApplicationCommands _applicationCommands;
    private readonly ITemplateDataService _templateService;
    private readonly ISystemDialogService _systemDialogService;
    private readonly IPopupDialogService _popupDialogService;
    private readonly IEnumerable<ISettings> _settings;
    private readonly IParameterManagerService _parameterManagerService;
    private readonly IComponentDataService _componentDataService;
    private readonly ILogger _logger;
    /// <summary>
    /// Lets one assembly run at a time; it is paired with _assemblyCts so that a newer assembly
    /// request cancels one that is still waiting here.
    /// </summary>
    private readonly SemaphoreSlim _assemblySemaphore = new(1);
    /// <summary>
    /// Serializes SetParameterValueAsync so each change is evaluated against the parameters left by
    /// the previous change.
    /// </summary>
    private readonly SemaphoreSlim _paramChangeSemaphore = new(1);
    /// <summary>
    /// Opening and creating clear this list before adding, so it holds at most the active document;
    /// TrySetActiveDocument refuses any wrapper not in it.
    /// </summary>
    private readonly List<DocumentWrapper> Documents = [];
    /// <summary>
    /// True while OpenDocumentAsync or NewDocumentAsync runs; RaiseActiveDocumentParametersChanged
    /// and RemoveCaseComponents do nothing while it is set.
    /// </summary>
    private bool _initializing;
    /// <summary>
    /// Cancelled and replaced at the start of every AssembleAsync call.
    /// </summary>
    private CancellationTokenSource _assemblyCts = new();
    /// <summary>
    /// Snapshot of non-assembling parameters taken on the first such change after an assembly; a
    /// non-empty snapshot means there are uncommitted changes, and it is emptied after an assembly
    /// with parameters and after a restore.
    /// </summary>
    private TemplateParameters _backupParameters = new();
    private Func<IDocument, Task>? _renderModelCallbackFunc;
    private DocumentWrapper? _activeDocumentWrapper;

    public DocumentManagerService(
        IDocumentLoader documentLoader,
        ICaseComponentService caseComponentsSvc,
        ITemplateDataService templateService,
        IEventAggregator eventAggregator,
        Func<IExpressionEvaluator> expressionEvaluator,
        IMessageDialogService messageDialogService,
        IApplicationCommands applicationCommands,
        ILogger logger,
        ISystemDialogService systemDialogService,
        IPopupDialogService popupDialogService,
        IEnumerable<ISettings> settings,
        ISettingsManager settingsManager,
        IParameterManagerService parameterManagerService,
        IComponentDataService componentDataService
    )
    {
        _documentLoader = documentLoader;
        _caseComponentService = caseComponentsSvc;
        _templateService = templateService;
        _eventAggregator = eventAggregator;
        _expressionEvaluator = expressionEvaluator;
        _messageDialogService = messageDialogService;
        _applicationCommands = applicationCommands;
        _logger = logger;
        _systemDialogService = systemDialogService;
        _popupDialogService = popupDialogService;
        _settings = settings;
        _parameterManagerService = parameterManagerService;
        _componentDataService = componentDataService;

        // Construction settings saved elsewhere are pushed into the active document's parameters
        // through this handler.
        settingsManager.SettingsSaved += SettingsManagerSettingsSavedHandler;
    }

    public IDocument? ActiveDocument => _activeDocumentWrapper;
    public Func<IDocument, Task>? RenderModelCallback
    {
        get => _renderModelCallbackFunc;
        // The first non-null assignment sticks and any later one throws; assigning null first
        // leaves the slot empty, so a real callback can still be set afterwards.
        set => _renderModelCallbackFunc = _renderModelCallbackFunc == null ? value : throw new InvalidOperationException("RenderModelCallback can only be set once.");
    }

    /// <summary>
    /// Each changed settings key is copied into the parameter of the same name, awaiting one before
    /// the next, so the changes queue on the parameter semaphore in a fixed order.
    /// </summary>
    private async void SettingsManagerSettingsSavedHandler(object? sender, SettingsSavedEventArgs e)
    {
        if (_activeDocumentWrapper == null)
        {
            return;
        }

        // Values are read from the registered ConstructionSettings, while the keys checked below
        // are the names as they appear in ChangedSettings.
        var settings = SettingsSetup.GetByTypeOrDefault<ConstructionSettings>(_settings);
        if (e.ChangedSettings.ContainsKey("Default19InchWidth"))
        {
            await SetParameterValueAsync("Default19InchWidth", settings.Default19InchWidth);
        }

        if (e.ChangedSettings.ContainsKey("RackExtrusionPanelOffset"))
        {
            await SetParameterValueAsync("RackExtrusionPanelOffset", settings.RackExtrusionPanelOffset);
        }

        if (e.ChangedSettings.ContainsKey("CorrectEdgeExtrusionGap"))
        {
            await SetParameterValueAsync("CorrectEdgeExtrusionGap", settings.CorrectEdgeExtrusionGap);
        }

        if (e.ChangedSettings.ContainsKey("AdjustInsideDimensionsForEdgeExtrusions"))
        {
            await SetParameterValueAsync("AdjustInsideDimensionsForEdgeExtrusions", settings.AdjustInsideDimensionsForEdgeExtrusions);
        }

        if (e.ChangedSettings.ContainsKey("AdjustInsideDimensionsForDoubleAngleExtrusion"))
        {
            await SetParameterValueAsync("AdjustInsideDimensionsForDoubleAngleExtrusion", settings.AdjustInsideDimensionsForDoubleAngleExtrusions);
        }

        // A change to the price conversion rate touches no parameter; it reloads the component
        // cache and reprices the components instead.
        if (e.ChangedSettings.ContainsKey("UserPriceConversionRate"))
        {
            await UpdateLocalPrices();
        }
    }

    /// <summary>
    /// Example: calls A, B and C arrive in quick succession. A holds the semaphore, B waits, and C
    /// cancels B's token, so B's wait throws and is only logged. C then runs after A. A running
    /// assembly is never interrupted, because the token is only passed to WaitAsync.
    /// </summary>
    private async Task AssembleAsync(DocumentWrapper? documentWrapper)
    {
        if (documentWrapper is null) { return; }
        await _assemblyCts.CancelAsync();
        _assemblyCts = new CancellationTokenSource();
        var acquired = false;
        try
        {
            // If this wait is cancelled, the semaphore was never acquired and is not released.
            await _assemblySemaphore.WaitAsync(_assemblyCts.Token);
            acquired = true;
            // With no parameters the component source cannot be evaluated, so the existing case
            // components are left as they are.
            if (documentWrapper.Parameters is { } parameters && parameters.Any())
            {
                var template = documentWrapper.Template;
                var templateComponents = _expressionEvaluator().EvaluateString(template?.ComponentSource, parameters).ToTemplateComponentList();
                // Exchanged component codes are applied before the components are built, so swaps
                // the user made survive a re-assembly.
                documentWrapper.ApplyExchangedTemplateComponentCodes(templateComponents);
                var result = await _caseComponentService.CreateFromTemplateComponents(templateComponents);
                documentWrapper.UpdateCaseComponents(result);
                // A finished assembly commits any pending non-assembling parameter changes, so the
                // snapshot kept for undoing them is dropped.
                _backupParameters = new TemplateParameters();
            }
        }
        catch (Exception e)
        {
            // Failures, including a cancelled wait, are only logged; callers go on and raise their
            // events with the components the document already had.
            _logger.Log(e);
        }
        finally
        {
            if (acquired)
            {
                _assemblySemaphore.Release();
            }
        }
    }

    private bool DocumentInList(IDocument document)
    {
        // Uses LINQ Contains on the IDocument sequence, which compares with the default equality
        // for IDocument.
        return Documents.Contains<IDocument>(document);
    }

    /// <summary>
    /// Only subscribed on the active wrapper, and only changes to its dirty flag are forwarded as
    /// state changes.
    /// </summary>
    private void OnActiveDocumentPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DocumentWrapper.HasUnsavedChanges))
        {
            RaiseDocumentStateChanged(DocumentStateChangedReason.DocumentDirtyStateChanged);
        }
    }

    private void RaiseActiveDocumentChanged()
    {
        RaisePropertyChanged(nameof(ActiveDocument));

        ActiveDocumentChanged?.Invoke(this, _activeDocumentWrapper);
    }

    /// <summary>
    /// Does nothing when no render callback was set; otherwise it passes the active wrapper to the
    /// callback.
    /// </summary>
    private async Task RaiseActiveDocumentModelChanged()
    {
        if(_initializing)
        {
            await Task.CompletedTask;
        }

        if (RenderModelCallback != null)
        {
            await RenderModelCallback(_activeDocumentWrapper);
        }
    }

    /// <summary>
    /// The same component list goes both to the C# event and, through the Prism event aggregator,
    /// to a hardware-count event built from it.
    /// </summary>
    private void RaiseActiveDocumentHardwareChanged()
    {
        if (_activeDocumentWrapper is null) { return; }

        ActiveDocumentHardwareChanged?.Invoke(this, _activeDocumentWrapper.CaseComponents);
        _eventAggregator.GetEvent<ActiveDocumentHardwareCountChangedEvent>()
            .Publish(ActiveDocumentHardwareCountChangedEvent.Create(_activeDocumentWrapper.CaseComponents));
    }

    /// <summary>
    /// An empty reference list raises nothing.
    /// </summary>
    private void RaiseActiveDocumentMaterialChanged(List<string> uniqueReferences, string? newComponentId)
    {
        if (uniqueReferences.Count == 0) { return; }

        ActiveDocumentMaterialChanged?.Invoke(this, new DocumentMaterialChangedEventArgs(uniqueReferences, newComponentId));
    }

    private void RaiseActiveDocumentParametersChanged(ITemplateParameters e)
    {
        if (_initializing)
        {
            return;
        }

        ActiveDocumentParametersChanged?.Invoke(this, e);
    }

    /// <summary>
    /// The event is raised through the UI-thread dispatcher helper, since this can run after
    /// awaited work.
    /// </summary>
    private void RaiseDocumentStateChanged(DocumentStateChangedReason reason)
    {
        var e = new DocumentStateChangedEventArgs(reason, ActiveDocument);

        if (ActiveDocumentStateChanged != null)
        {
            DispatcherHelper.InvokeOnUIThread(() => { ActiveDocumentStateChanged(this, e); });
        }

        // Any reason other than a dirty-state change (open, activation, save, close) clears the
        // dirty flag, so a freshly loaded or saved document starts clean. The handler reporting a
        // dirty change never resets the flag it is reporting. After a close the wrapper is null,
        // so nothing is cleared.
        if (reason != DocumentStateChangedReason.DocumentDirtyStateChanged)
        {
            _activeDocumentWrapper?.SetDocumentDirty(false);
        }
    }

    /// <summary>
    /// Always returns true, and does nothing without an active document; the steps run as assemble,
    /// then render, then hardware notification.
    /// </summary>
    public async Task<bool> ForceAssemble()
    {
        if (_activeDocumentWrapper is null)
        {
            return true;
        }

        await AssembleAsync(_activeDocumentWrapper);
        await RaiseActiveDocumentModelChanged();
        RaiseActiveDocumentHardwareChanged();
        return true;
    }

    /// <summary>
    /// Moves the PropertyChanged subscription from the old wrapper to the new one. Activating the
    /// same wrapper again unsubscribes it and then subscribes it again, so it never ends up with
    /// two handlers.
    /// </summary>
    private void TrySetActiveDocument(DocumentWrapper? document)
    {
        if (document is null) { return; }
        if (!DocumentInList(document)) { return; }

        if (_activeDocumentWrapper != null)
        {
            _activeDocumentWrapper.PropertyChanged -= OnActiveDocumentPropertyChanged;
        }

        _activeDocumentWrapper = document;
        _activeDocumentWrapper.PropertyChanged += OnActiveDocumentPropertyChanged;

        RaiseActiveDocumentChanged();
    }

    public event EventHandler<IDocument?>? ActiveDocumentChanged;
    public event EventHandler<DocumentMaterialChangedEventArgs>? ActiveDocumentMaterialChanged;
    public event EventHandler<ITemplateParameters>? ActiveDocumentParametersChanged;
    public event EventHandler<IEnumerable<CaseComponent>>? ActiveDocumentHardwareChanged;
    public event EventHandler<DocumentStateChangedEventArgs>? ActiveDocumentStateChanged;

    /// <summary>
    /// True while a snapshot from SetParameterValueAsync is pending, that is, while non-assembling
    /// changes have been made since the last assembly.
    /// </summary>
    public bool HasUncommitedParameters()
    {
        return _backupParameters.Count != 0;
    }

    /// <summary>
    /// Re-evaluates the parameters with the snapshot values, undoing the non-assembling changes
    /// made since the last assembly, then drops the snapshot; no assembly is run.
    /// </summary>
    public async Task RestoreParametersFromBackup()
    {
        await RunParameterEvaluation(_backupParameters);
        _backupParameters = new TemplateParameters();
    }
    /// <summary>
    /// Returns quietly when there is no active document, the name is unknown, or the value is
    /// unchanged and force is false; errors inside are logged rather than thrown.
    /// </summary>
    public async Task SetParameterValueAsync<T>(string parameterName, T value, bool force = false)
    {
        if (_activeDocumentWrapper is null) return;
        // Waits without a token, so parameter changes queued behind the semaphore are still
        // applied when a new assembly starts.
        await _paramChangeSemaphore.WaitAsync();
        try
        {
            //find param with name parameterName
            var changedParameter = _activeDocumentWrapper.Parameters.Find(parameterName);
            if (changedParameter is null)
            {
                return;
            }

            // Compares the new value with the current evaluated value of type T; passing force
            // skips this check so the same value can be applied again.
            var currentValue = GetParameterValue<T>(parameterName);
            //if the value is the same, return
            if (EqualityComparer<T>.Default.Equals(currentValue, value) && !force)
            {
                return;
            }

            // Template parameter-change expressions for this parameter run against the current
            // parameters before the new value is evaluated.
            PreProcessParameterChange(parameterName, value); //This is for user modals that are applied on component-level

            // The snapshot is taken only when none is pending and the changed parameter does not
            // trigger assembly. Example: change Color and then Finish, neither of which assembles.
            // The snapshot is collected once, at Color, from all non-assembling parameters, and
            // the Finish change leaves it alone.
            if (_backupParameters.IsNullOrEmpty() && !changedParameter.AssembleModelOnChange)
            {
                var nextBackupParameters = new TemplateParameters();

                foreach (var param in _activeDocumentWrapper.Parameters.Where(p => p.AssembleModelOnChange == false))
                {
                    nextBackupParameters.Add(param);
                }
                _backupParameters = nextBackupParameters;
            }

            // Evaluation starts from the unevaluated parameters with the new value set and
            // resolves against the current evaluated set; merging keeps the values of parameters
            // the result does not cover.
            var result = await _parameterManagerService
                .Initialize(_activeDocumentWrapper.GetUnevaluatedParameters())
                .SetParameterValue(parameterName, value)
                .Evaluate(_activeDocumentWrapper.Parameters);
            _activeDocumentWrapper.SetParameters(result.MergeInto(_activeDocumentWrapper.Parameters));
            var evaluatedParameters = result.EvaluatedParameters;
            // Raised before any assembly, so parameter views update even when no remodel follows.
            RaiseActiveDocumentParametersChanged(evaluatedParameters);
            // A non-assembling parameter stops here, and its change stays pending in the snapshot
            // until the next assembly or restore.
            if (!changedParameter.AssembleModelOnChange)
            {
                return;
            }

            // When none of the evaluated parameters appear in the component source, assembly would
            // rebuild the same components, so it is skipped.
            if (!_activeDocumentWrapper.AnyParametersExistInComponentSource(evaluatedParameters))
            {
                return;
            }
            // The current navigation item id is the display context. Altered components recorded
            // for that view and this parameter are removed so assembly regenerates them from the
            // template. A non-string id makes the cast throw, which is caught and logged below.
            var navigationService = Prism.Ioc.ContainerLocator.Container.Resolve<INavigationService>();
            string currentViewName = (string)navigationService.CurrentNavigationItemId;

            _activeDocumentWrapper.RemoveAlteredTemplateComponentsByParameterAndDisplayContext(currentViewName, parameterName);

            await AssembleAsync(_activeDocumentWrapper);
            // Without a full model refresh, only a material change is announced for the affected
            // unique references. The new value serves as the component id when it is a string, so
            // an int value gives null.
            if (!changedParameter.RefreshModelOnChange)
            {
                var refTemplateComponents = _activeDocumentWrapper.GetComponentUniqueReferencesByParameters(parameterName);
                if (refTemplateComponents is not null)
                {
                    RaiseActiveDocumentMaterialChanged(refTemplateComponents, value as string);
                }
                return;
            }
            await RaiseActiveDocumentModelChanged();
        }
        catch (Exception e)
        {
            // The semaphore is released in finally, so a failed change does not block the changes
            // queued behind it.
            _logger.Log(e);
        }
        finally
        {
            _paramChangeSemaphore.Release();
        }
    }

    /// <summary>
    /// Gives default(T) when the name is null or no document is active.
    /// </summary>
    public T? GetParameterValue<T>(string? parameterName)
    {
        if (parameterName is not null && _activeDocumentWrapper is not null)
        {
            return _activeDocumentWrapper.Parameters.GetValueOrDefault<T>(parameterName);
        }
        return default;
    }

    /// <summary>
    /// Only a positive template id reloads. The reload goes through NewDocumentAsync, which prompts
    /// about unsaved changes and replaces the document.
    /// </summary>
    public async Task ReloadTemplate()
    {
        if (_activeDocumentWrapper?.TemplateId > 0)
        {
            await NewDocumentAsync(_activeDocumentWrapper.TemplateId);
        }
    }

    /// <summary>
    /// The preview command writes its image into the args object, and that image becomes the
    /// thumbnail. A failure is logged and does not stop the caller.
    /// </summary>
    private void SetDocumentThumbnail()
    {
        try
        {
            var args = new DocumentThumbnailCommandArgs();
            _applicationCommands.CreateFilePreviewImage.Execute(args);

            if(_activeDocumentWrapper != null)
            {
                _activeDocumentWrapper.Thumbnail = args.Image;    
            }
        }
        catch(Exception e)
        {
            _logger.Log(e);
        }
    }

    public void ResetDirtyFlag()
    {
        _activeDocumentWrapper?.SetDocumentDirty(false);
    }

    /// <summary>
    /// Used by RestoreParametersFromBackup; it sets several values in one evaluation and does not
    /// assemble.
    /// </summary>
    private async Task RunParameterEvaluation(TemplateParameters parameters)
    {
        if (_activeDocumentWrapper is null) return;
        var result = await _parameterManagerService.Initialize(_activeDocumentWrapper.GetUnevaluatedParameters()).SetParameterValues(parameters).Evaluate(_activeDocumentWrapper.Parameters);
        _activeDocumentWrapper.SetParameters(result.MergeInto(_activeDocumentWrapper.Parameters));
        RaiseActiveDocumentParametersChanged(result.EvaluatedParameters);
    }

    /// <summary>
    /// The template's expressions are parsed on every call. Names are compared with string
    /// inequality, which is ordinal and case-sensitive, so only exact matches are evaluated.
    /// </summary>
    private void PreProcessParameterChange<T>(string parameterName, T value)
    {
        var parameterChangeExpressions = _activeDocumentWrapper?.Template?.ParameterChangeExpressions;
        if (parameterChangeExpressions is null)
        {
            return;
        }

        var parameterChangeExpressionsList = parameterChangeExpressions.ToParameterChangeExpressionList();

        foreach (var expression in parameterChangeExpressionsList)
        {
            if (expression.ChangedParameterName != parameterName) continue;

            _expressionEvaluator().EvaluateParameterChangeExpression(expression, value, _activeDocumentWrapper.Parameters);

        }
    }

    /// <summary>
    /// Returns true when the caller may go on: there is no document, the document is clean, the
    /// user chose No, or the user chose Yes and the save worked. Cancel or any other result gives
    /// false. hideCancel offers only Yes and No.
    /// </summary>
    private bool HandleUnsavedChangesFeedback(DocumentWrapper? document, bool hideCancel = false)
    {
        if (document == null)
        {
            return true;
        }

        if (!document.HasUnsavedChanges)
        {
            return true;
        }

        var hasUncommitedParameters = HasUncommitedParameters();
        var unsavedChangesMessage =
            "There are unsaved changes in the current document. Do you want to save them?";
        if (hasUncommitedParameters)
        {
            unsavedChangesMessage += "\n\nNote: Some parameter changes have not been applied. To keep them, please refresh the model first.";
        }

        var result = hideCancel
            ? _messageDialogService.ShowYesNo(unsavedChangesMessage,
                    "Unsaved Changes", MessageBoxIcon.Warning)
            : _messageDialogService.ShowYesNoCancel(unsavedChangesMessage,
                "Unsaved Changes", MessageBoxIcon.Warning);
        switch (result)
        {
            case MessageDialogResult.Yes:
                // Pending non-assembling changes are undone before saving, so the file does not
                // hold parameter values whose model was never assembled; the async restore is
                // waited on synchronously.
                if (hasUncommitedParameters)
                {
                    RestoreParametersFromBackup().GetAwaiter().GetResult();
                }
                return SaveActiveDocument();
            case MessageDialogResult.No:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// True only when the user answers Yes.
    /// </summary>
    private bool ConfirmOverwriteTemplateDefaults()
    {
        bool result;

        const string message =
            "This template already has been customized. If you continue, the current design will be used as the new default template. Continue?";
        const string caption = "Overwrite current template?";

        result =
            _messageDialogService.ShowYesNo(message, caption, MessageBoxIcon.Warning) == MessageDialogResult.Yes;

        return result;
    }

    /// <summary>
    /// True only when the user answers Yes.
    /// </summary>
    private bool ConfirmRevertingSytemTemplateDefaults()
    {
        bool result;

        const string message =
            "This template has been customized. If you continue, this template will be reverted to the system default template. Continue?";
        const string caption = "Revert to system template?";

        result =
            _messageDialogService.ShowYesNo(message, caption, MessageBoxIcon.Warning) == MessageDialogResult.Yes;
        return result;
    }

    /// <summary>
    /// Starts in the configured default folder with the document's name as the file name. It throws
    /// without an active document and returns null unless the dialog ends with OK.
    /// </summary>
    private string? ShowFileSaveDialog()
    {
        var defaultPath = SettingsSetup.GetByTypeOrDefault<GeneralSettings>(_settings).DefaultDocumentSaveFolder;

        if (ActiveDocument is null)
        {
            throw new InvalidOperationException($"{nameof(ShowFileSaveDialog)} called with no active document.");
        }

        var result = _systemDialogService.ShowSaveFileDialog(defaultPath, ActiveDocument.Name,
            new[] {FileFilters.CaseDesignerDocuments});

        return result.ButtonResult != ButtonResult.OK ? null : result.FileName;
    }

    /// <summary>
    /// Offers case designer documents and PDF files, starting in the configured default folder; it
    /// returns null unless OK is chosen.
    /// </summary>
    private string? ShowFileOpenDialog()
    {
        var defaultPath = SettingsSetup.GetByTypeOrDefault<GeneralSettings>(_settings).DefaultDocumentSaveFolder;

        var result = _systemDialogService.ShowOpenFileDialog(defaultPath, 
            new[] { FileFilters.CaseDesignerDocuments, FileFilters.PdfFiles });
        return result.ButtonResult != ButtonResult.OK ? null : result.FileName;
    }

    /// <summary>
    /// A document counts as current only when it is clean, has a path, and the file's last write
    /// time matches the time it was last saved.
    /// </summary>
    private static bool DocumentDoesNotNeedToBeReloaded(DocumentWrapper? document) => 
        document is not null &&
        document is not null &&
        !document.HasUnsavedChanges &&
        document.FilePath is not null &&
        File.GetLastWriteTimeUtc(document.FilePath) == document.LastSavedTimeUtc;

    /// <summary>
    /// _initializing is raised first so that parameter events and component removal stay quiet
    /// while loading; every path out of the method lowers it again.
    /// </summary>
    public async Task<LoadDocumentResult> OpenDocumentAsync(string? fileName = null)
    {
        _initializing = true;
        // Both a null and an empty name open the file dialog.
        if (fileName.IsNullOrEmpty())
        {
            fileName = ShowFileOpenDialog();
        }

        if (fileName == null)
        {
            _initializing = false;
            return LoadDocumentResult.Cancelled;
        }

        // File paths are compared as exact strings, so the same file written with different casing
        // is treated as another document.
        var existingDoc = Documents.FirstOrDefault(d => d.FilePath == fileName);

        // A clean copy whose file is unchanged on disk is only activated again, not read anew.
        if (DocumentDoesNotNeedToBeReloaded(existingDoc))
        {
            _initializing = false;
            TrySetActiveDocument(existingDoc);
            return LoadDocumentResult.DocumentAlreadyOpen;
        }

        try
        {
            // If the user cancels the unsaved-changes prompt, the current document stays active
            // and the method returns Cancelled.
            if (!HandleUnsavedChangesFeedback(_activeDocumentWrapper))
            {
                return LoadDocumentResult.Cancelled;
            }
            var document = await _documentLoader.ReadFileAsync(fileName);

            var template = await _templateService.GetAsync(document.Document.TemplateId);
            var newDoc = DocumentWrapper.CreateFromFile(template, document.Document, fileName);

            // Component ids of altered components are resolved before the component data is
            // refreshed and parameters are evaluated.
            await EnsureAlteredTemplateComponentId(newDoc);
            await _caseComponentService.UpdateComponentDataFromDb(newDoc.CaseComponents);
            _componentDataService.AddExternalComponentAndBinaries(newDoc.CaseComponents, document.UserBinaries);
            // Evaluate gets no current parameters here, so every value comes from the document's
            // unevaluated parameters.
            var result = await _parameterManagerService.Initialize(newDoc.GetUnevaluatedParameters()).Evaluate();
            newDoc.SetParameters(result.EvaluatedParameters);
            // The previous document is dropped from the list; TrySetActiveDocument then moves the
            // PropertyChanged subscription off it.
            Documents.Clear();
            Documents.Add(newDoc);
            await AssembleAsync(newDoc);
            TrySetActiveDocument(newDoc);

            // Raising Open clears the dirty flag after assembly has changed the components.
            RaiseDocumentStateChanged(DocumentStateChangedReason.Open);
        }
        catch (FileLoadException e)
        {
            _messageDialogService.Show("This document seems to be invalid.", "Error",
                MessageBoxIcon.Error);
            _logger.Log(e);
            return LoadDocumentResult.InvalidFile;
        }
        catch (FileNotFoundException e)
        {
            _messageDialogService.Show("The file could not be found.", "Error",
                MessageBoxIcon.Error);
            _logger.Log(e);
            return LoadDocumentResult.FileNotFound;
        }
        catch(Exception e)
        {
            _messageDialogService.Show("Something went wrong when opening this document.", "Error",
                MessageBoxIcon.Error);
            _logger.Log(e);
            return LoadDocumentResult.Failed;
        }
        finally
        {
            _initializing = false;
        }

        _activeDocumentWrapper?.SetFileSaved(null);
        return LoadDocumentResult.Success;
    }

    /// <summary>
    /// noCancelAllowed limits the prompt to Yes and No. The result is false when the user cancels
    /// or the requested save fails.
    /// </summary>
    public bool CloseActiveDocument(bool noCancelAllowed = false)
    {
        if (_activeDocumentWrapper == null)
        {
            return true;
        }

        var result = HandleUnsavedChangesFeedback(_activeDocumentWrapper, noCancelAllowed);
        if (!result)
        {
            return false;
        }

        Documents.Remove(_activeDocumentWrapper);

        _activeDocumentWrapper = null;
        // Only one document is held, so closing it closes the last one; the event carries no document.
        RaiseDocumentStateChanged(DocumentStateChangedReason.LastDocumentClosed);
        return true;
    }

    /// <summary>
    /// _initializing is set inside the try block so the finally block lowers it on every path,
    /// including the cancelled prompt.
    /// </summary>
    public async Task<LoadDocumentResult> NewDocumentAsync(int templateId)
    {
        try
        {
            _initializing = true;
            var result = HandleUnsavedChangesFeedback(_activeDocumentWrapper);
            if (!result)
            {
                return LoadDocumentResult.Cancelled;
            }
            
            // External component caches are cleared before the new document is built.
            _componentDataService.ClearExternalCaches();
            var template = await _templateService.GetAsync(templateId);
            var templateOverride = await _templateService.GetTemplateOverrideAsync(templateId);
            DocumentWrapper document;
            // A stored template override, when present, supplies the starting design, which then
            // needs its component ids resolved and its component data refreshed; otherwise the
            // plain template is used.
            if (templateOverride is not null)
            {
                document = DocumentWrapper.CreateDocumentAsNew(template, templateOverride);
                await EnsureAlteredTemplateComponentId(document);
                await _caseComponentService.UpdateComponentDataFromDb(document.CaseComponents);
            }
            else
            {
                document = new DocumentWrapper(template);
            }
            // Parameters start from the template defaults, evaluated with no prior values.
            var defaultParametersResult = await _parameterManagerService.Initialize(document.GetUnevaluatedParameters()).Evaluate();
            document.SetParameters(defaultParametersResult.EvaluatedParameters);
            Documents.Clear();
            Documents.Add(document);
            await AssembleAsync(document);

            TrySetActiveDocument(document);
            // Raising Activation clears the dirty flag that building and assembling the document
            // may have set.
            RaiseDocumentStateChanged(DocumentStateChangedReason.Activation);
        }
        catch (Exception e)
        {
            _logger.Log(e);
            return LoadDocumentResult.Failed;
        }
        finally
        {
            _initializing = false;
        }

        return LoadDocumentResult.Success;
    }

    /// <summary>
    /// Returns false when there is no document, the save dialog is cancelled or the write fails.
    /// saveAs or a missing path asks for a new file name.
    /// </summary>
    public bool SaveActiveDocument(bool saveAs = false)
    {
        if (_activeDocumentWrapper == null)
        {
            return false;
        }

        var filePath = _activeDocumentWrapper.FilePath;

        if (string.IsNullOrEmpty(_activeDocumentWrapper.FilePath) | saveAs)
        {
            filePath = ShowFileSaveDialog();
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }
        }

            // The thumbnail is captured before writing, so the file carries the current preview.
            SetDocumentThumbnail();
            try
            {
                _activeDocumentWrapper.UpdateFileVersion();
                // Binaries of user components are collected synchronously and written with the
                // document and settings.
                var userComponentBinaries = GetUserComponentBinariesContent().GetAwaiter().GetResult();
                _documentLoader.WriteFile(_activeDocumentWrapper, filePath, userComponentBinaries, _settings);
                _activeDocumentWrapper.SetFileSaved(filePath);
                // Raising DocumentSaved clears the dirty flag.
                RaiseDocumentStateChanged(DocumentStateChangedReason.DocumentSaved);
                _popupDialogService.PopupSuccessMessage("Case Design saved successfully.");
            }
            catch (Exception e)
            {
                _messageDialogService.Show("An error occurred while saving the document.", "Error", MessageBoxIcon.Information);
                _logger.Log(e);
                return false;
            }

            return true;
    }

    /// <summary>
    /// Each user component id appears once, even when the component is placed several times.
    /// Components without a 3D asset are skipped, and no active document gives an empty list.
    /// </summary>
    private async Task<List<BinaryContent>> GetUserComponentBinariesContent()
    {
        var userComponents = _activeDocumentWrapper?.CaseComponents
            .Where(x => x.IsUserComponent)
            .DistinctBy(x => x.ComponentId)
            .ToList();
        if (userComponents == null)
        {
            return [];
        }
        var binaryContents = new List<BinaryContent>();
        foreach (var caseComponent in userComponents)
        {
            var binary = await _componentDataService.GetAsset3DAsync(caseComponent.ComponentId);
            if(binary is null)
            {
                continue;
            }

            binaryContents.Add(new BinaryContent(caseComponent.ComponentId, binary.Content));
        }

        return binaryContents;
    }

    /// <summary>
    /// An existing override is only replaced after confirmation. Success requires the stored
    /// override to come back with a positive id; errors are logged and give false.
    /// </summary>
    public async Task<bool> SaveAsNewTemplateAsync()
    {
        if (_activeDocumentWrapper == null)
        {
            return false;
        }

        var hasTemplateOverride = _templateService.HasTemplateOverride(_activeDocumentWrapper.TemplateId);
        if (hasTemplateOverride && !ConfirmOverwriteTemplateDefaults())
        {
            return false;
        }

        SetDocumentThumbnail();
        // The thumbnail is set first so the template built from the document includes the preview.
        var doc = CaseDesignerFile.CreateAsTemplate(_activeDocumentWrapper);

        try
        {
            var result = await _templateService.SaveTemplateOverrideAsync(doc);
            
            if(result.Id > 0)
            {
                return true;
            }
        }
        catch (Exception e)
        {
            _logger.Log(e);
        }
        return false;
    }

    /// <summary>
    /// Removes the stored override after confirmation and returns true only if removal is reported.
    /// The open document itself is not changed.
    /// </summary>
    public async Task<bool> RevertToDefaultTemplate()
    {
        if (_activeDocumentWrapper == null)
        {
            return false;
        }

        var confirm = ConfirmRevertingSytemTemplateDefaults();
        if (!confirm)
        {
            return false;
        }
       
        try
        {
            var removed = await _templateService.RemoveTemplateOverrideAsync(_activeDocumentWrapper.TemplateId);
            if (removed)
            {
                return true;
            }
        }
        catch (Exception e)
        {
            _logger.Log(e);
        }

        return false;
    }

    public async Task ApplyPreset(Preset preset)
    {
        if (_activeDocumentWrapper == null) { return; }
        
        // Altered components for the preset's display context are cleared before the preset's own
        // are applied, so the preset replaces the user's changes in that view instead of merging
        // with them.
        ClearUserChangedTemplateComponentsByDisplayContext(preset.DisplayContext);
        ApplyPresetChangedTemplateComponents(preset);
        
        // Without usable parameters the method stops here, and the altered components take effect
        // at the next assembly.
        if (preset.Parameters.IsNotUsable())
        {
            return;
        }

        var result = await _parameterManagerService.Initialize(_activeDocumentWrapper.GetUnevaluatedParameters())
            .SetParameterValues(preset.Parameters).Evaluate(_activeDocumentWrapper.Parameters);

        _activeDocumentWrapper.SetParameters(result.MergeInto(_activeDocumentWrapper.Parameters));
        var evaluatedParameters = result.EvaluatedParameters;
        
        // Assembly, render and hardware notification run only when an evaluated parameter is used
        // by the component source; the parameter event is raised last either way.
        if (_activeDocumentWrapper.AnyParametersExistInComponentSource(evaluatedParameters))
        {
            await AssembleAsync(_activeDocumentWrapper);
            await RaiseActiveDocumentModelChanged();
            RaiseActiveDocumentHardwareChanged();
        }

        RaiseActiveDocumentParametersChanged(evaluatedParameters);
    }

    private void ApplyPresetChangedTemplateComponents(Preset preset)
    {
        foreach (var part in preset.AlteredTemplateComponents)
        {
            UpdateAlteredTemplateComponent(part);
        }
    }

    /// <summary>
    /// Each altered component's stored id is looked up and replaced with the found component's id;
    /// entries with no match keep their value.
    /// </summary>
    private async Task EnsureAlteredTemplateComponentId(DocumentWrapper document)
    {
        foreach (var atc in document.AlteredTemplateComponents)
        {
            var component = await _caseComponentService.GetAsync(atc.ComponentId);
            if (component is not null)
            {
                atc.ComponentId = component.ComponentId; //Will have ComponentId from value ComponentCode
            }
        }
    }

    /// <summary>
    /// Only template components are recorded. The record keeps the unique reference, component id,
    /// rotation, display context and action, with Create as the default action.
    /// </summary>
    public void UpdateAlteredTemplateComponent(CaseComponent caseComponent, string displayContext,
        AlteredTemplateComponentAction action = AlteredTemplateComponentAction.Create)
    {
        if (!caseComponent.IsTemplateComponent) { return; }
        if (_activeDocumentWrapper is null) { return; }

        var alteredTemplateComponent = new AlteredTemplateComponent(caseComponent.UniqueReference, caseComponent.ComponentId, caseComponent.VectorRotation,
            displayContext, action);

        _activeDocumentWrapper.UpdateAlteredTemplateComponent(alteredTemplateComponent);
    }

    public void UpdateAlteredTemplateComponent(AlteredTemplateComponent uctc)
    {
        _activeDocumentWrapper?.UpdateAlteredTemplateComponent(uctc);
    }

    public void RemoveAlteredTemplateComponent(string templateComponentId)
    {
        _activeDocumentWrapper?.RemoveAlteredTemplateComponent(templateComponentId);
    }

    private void ClearUserChangedTemplateComponentsByDisplayContext(string displayContext)
    {
        _activeDocumentWrapper?.RemoveAllAlteredTemplateComponentsByDisplayContext(displayContext);
    }

    /// <summary>
    /// Hardware listeners are notified even without a document, though that notification itself
    /// returns early on null.
    /// </summary>
    public void SetAdditionalComponents(IEnumerable<AdditionalComponent> additionalComponents)
    {
        _activeDocumentWrapper?.SetAdditionalComponents(additionalComponents);
        RaiseActiveDocumentHardwareChanged();
    }

    /// <summary>
    /// Each component replaces any component with the same unique reference, so when the input
    /// holds duplicate references the last one wins. The document is then marked dirty.
    /// </summary>
    public void AddOrUpdateUserAddedComponents(List<CaseComponent> components)
    {
        if (_activeDocumentWrapper is null || components.Count == 0)
        {
            return;
        }

        foreach (var component in components)
        {
            _activeDocumentWrapper.CaseComponents.Reduce(x => x.UniqueReference == component.UniqueReference);
            _activeDocumentWrapper.CaseComponents.Add(component);
        }

        _activeDocumentWrapper.SetDocumentDirty(true);
        RaiseActiveDocumentHardwareChanged();
    }
    
    /// <summary>
    /// Every component whose ComponentId matches receives all the overrides, with a missing
    /// ExecuteDrillings value treated as true. It always returns true.
    /// </summary>
    public async Task<bool> UpdateComponentPropertyOverridesAsync(ComponentPropertyOverrides overrides)
    {
        if (ActiveDocument is null)
        {
            return await Task.FromResult(true);
        }
        var componentHardwares = ActiveDocument.CaseComponents.Where(x => x.ComponentId.Equals(overrides.ComponentId));
        if (componentHardwares is not null)
        {
            foreach (var componentHardware in componentHardwares)
            {
                componentHardware.CustomBasePrice = overrides.BasePrice;
                componentHardware.CustomBasePriceSurcharge = overrides.BasePriceSurcharge;
                componentHardware.CustomMachiningTime = overrides.MachiningTime;
                componentHardware.CustomAssemblyTime = overrides.AssemblyTime;
                componentHardware.CustomShowInSelectionLists = overrides.ShowInSelectionLists;
                componentHardware.CustomToolShape = overrides.ToolShape;
                componentHardware.CustomDrillings = overrides.Drillings;
                componentHardware.CustomParentSnapping = overrides.ParentSnapping;
                componentHardware.CustomExecuteDrillings = overrides.ExecuteDrillings ?? true;
                componentHardware.CustomDrillingLayer = overrides.DrillingLayer;
                componentHardware.CustomToolShapeLayer = overrides.ToolShapeLayer;
                componentHardware.CustomRoutingLayer = overrides.RoutingLayer;
            }
        }

        RaiseActiveDocumentHardwareChanged();
        return await Task.FromResult(true);
    }
    
    /// <summary>
    /// Passing true to the cache initializer reloads the component cache before prices are updated
    /// from the database.
    /// </summary>
    private async Task UpdateLocalPrices()
    {
        if (ActiveDocument is null)
        {
            return;
        }
        await _componentDataService.InitilizeComponentCache(true);
        await _caseComponentService.UpdateCaseComponentPricesFromDb(ActiveDocument.CaseComponents);
        RaiseActiveDocumentHardwareChanged();
    }

    /// <summary>
    /// Ignored while a document is loading or when no reference is given. Every component matching
    /// a reference is removed, and hardware listeners hear about it only if the count changed. The
    /// document is marked dirty whether or not anything matched.
    /// </summary>
    public void RemoveCaseComponents(string[] uniqueReferences)
    {
        if (_activeDocumentWrapper is null || _initializing) { return; }
        if (uniqueReferences.Length == 0) { return; }

        var initialCount = _activeDocumentWrapper.CaseComponents.Count;

        foreach (var uniqueReference in uniqueReferences)
        {
            _activeDocumentWrapper.CaseComponents.Reduce(x => x.UniqueReference == uniqueReference);
        }

        if (_activeDocumentWrapper.CaseComponents.Count != initialCount)
        {
            RaiseActiveDocumentHardwareChanged();
        }

        _activeDocumentWrapper.SetDocumentDirty(true);
    }

    private void LogParameters()
    {
        if (_activeDocumentWrapper is null || _activeDocumentWrapper?.Parameters == null) { return; }

        foreach (var parameter in _activeDocumentWrapper.Parameters.OrderBy(x => x.Name))
        {
        }
    }

    private List<TemplateComponent> FilterTemplatecomponentsForDebug(List<TemplateComponent> input)
    {
        string[] whiteListedViews = [CaseView.Panel.ToString().ToUpper()];
        return input;
    }
}
