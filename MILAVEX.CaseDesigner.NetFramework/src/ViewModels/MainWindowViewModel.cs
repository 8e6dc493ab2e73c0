/*
 * Main window view model. It builds the window title from document state events and mirrors price
 * and weight from price tag events. It also relays GeneralSettings changes so the read-through
 * settings properties notify bindings. It registers the two themes and sets up theme, debug and
 * keyboard shortcut commands. The shortcut commands only raise events on the shortcut service, and
 * MainWindow reacts to the focus event.
 */
namespace MILAVEX.CaseDesigner.NetFramework.ViewModels;

using System;
using System.Windows;
using MILAVEX.CaseDesigner.Core;
using Prism.Commands;
using Prism.Plugin.Logging.Abstractions;
using MILAVEX.CaseDesigner.Core.Settings;
using ControlzEx.Theming;
using Prism.Events;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows.Input;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Core.DataTransfer;
using Prism.Ioc;

public class MainWindowViewModel : ViewModelBase, IContainsToolPaletteContainer, ILoadingStateAware
{
    #region Fields

    private readonly IDocumentManagerService _documentManagerService;
    private readonly ILoadingStateService _loadingStateService;
    private readonly IKeyboardShortcutService _keyboardShortcutService;
    private readonly IPriceCalculationService _priceTagService;
    private readonly GeneralSettings _settings;
    /// <summary>
    /// Both theme commands are created on first access and then reused.
    /// </summary>
    private DelegateCommand? _toggleDarkThemeCommand;
    private DelegateCommand? _toggleLightThemeCommand;

    private double _casePrice;

    private double _caseWeight;

    private bool _hasActiveDocument;

    private string _title;

    /// <summary>
    /// Initial width of the tool palette until a binding sets it.
    /// </summary>
    private double _toolPaletteWidth = 150;

    #endregion

    #region Constructors

    /// <summary>
    /// The constructor subscribes to document events first and then runs the configure steps. These
    /// assign the command properties declared with MemberNotNull.
    /// </summary>
    public MainWindowViewModel(
        IPriceCalculationService priceTagService,
        IEnumerable<ISettings> settings,
        IDocumentManagerService documentManagerService,
        ILoadingStateService loadingStateService,
        IKeyboardShortcutService keyboardShortcutService)
    {
        this._title = ApplicationConstants.LongAppName;
        this._documentManagerService = documentManagerService;
        this._loadingStateService = loadingStateService;
        this._keyboardShortcutService = keyboardShortcutService;

        this._priceTagService = priceTagService;
        // This settings instance backs IsPriceHidden and UnitSystem, and ConfigurePriceTag relays
        // its change notifications.
        this._settings = settings.GetByTypeOrDefault<GeneralSettings>();

        this._documentManagerService.ActiveDocumentStateChanged += this.ActiveDocumentManagerServiceOnActiveDocumentStateChanged;

        ConfigureThemes();
        this.ConfigurePriceTag();
        this.ConfigureDebuggingHelpers();
        this.HookupKeyboardShortcuts();
    }

    private void ActiveDocumentManagerServiceOnActiveDocumentStateChanged(object? sender, DocumentStateChangedEventArgs e)
    {
        // Closing the last document resets the title to the bare application name and clears the
        // price tag.
        if (e.Reason == DocumentStateChangedReason.LastDocumentClosed)
        {
            this.Title = ApplicationConstants.LongAppName;
            this.HasActiveDocument = false;
            // A null argument makes both CasePrice and CaseWeight fall back to 0.
            this.PriceTagService_TagChangedHandler(this, null);
            return;
        }

        // For example, an unsaved document named "Box" gives the title LongAppName + " - Box*".
        var unsavedChangesIndicator = e.Document!.HasUnsavedChanges ? "*" : "";
        this.Title = ApplicationConstants.LongAppName + " - " + e.Document.Name + unsavedChangesIndicator;
        this.HasActiveDocument = e.Document is not null;
    }

    #endregion

    public string Title
    {
        get => this._title;
        private set => this.SetProperty(ref this._title, value);
    }

    /// <summary>
    /// Called by MainWindow when the loading overlay asks to close.
    /// </summary>
    public void ForceDisableLoadingState() => this._loadingStateService.ForceStopLoading();

    #region Properties

    public double ToolPaletteWidth
    {
        get => this._toolPaletteWidth;
        set => this.SetProperty(ref this._toolPaletteWidth, value);
    }

    #endregion

    /// <summary>
    /// Clears any registered themes before adding the light and dark theme dictionaries. The toggle
    /// commands then switch between them by base color.
    /// </summary>
    private static void ConfigureThemes()
    {
        ThemeManager.Current.ClearThemes();

        ThemeManager.Current.AddTheme(new Theme(
            new LibraryTheme(
                new Uri("pack://application:,,,/MILAVEX.CaseDesigner.Core;component/Theming/Styles/Themes/Light.Zendevel.xaml"), null)));
        ThemeManager.Current.AddTheme(new Theme(
            new LibraryTheme(
                new Uri("pack://application:,,,/MILAVEX.CaseDesigner.Core;component/Theming/Styles/Themes/Dark.Zendevel.xaml"), null)));
    }

    #region Commands

    public DelegateCommand ToggleDarkThemeCommand => this._toggleDarkThemeCommand ??= new DelegateCommand(ExecuteToggleDarkThemeCommand);

    public DelegateCommand ToggleLightThemeCommand => this._toggleLightThemeCommand ??= new DelegateCommand(ExecuteToggleLightThemeCommand);

    #endregion

    private static void ExecuteToggleDarkThemeCommand() => ThemeManager.Current.ChangeThemeBaseColor(Application.Current, "Dark");

    private static void ExecuteToggleLightThemeCommand() => ThemeManager.Current.ChangeThemeBaseColor(Application.Current, "Light");

    private void ConfigurePriceTag()
    {
        this._priceTagService.TagChanged += this.PriceTagService_TagChangedHandler;
        // Each settings property name is re-raised unchanged. IsPriceHidden and UnitSystem read
        // straight through to the settings, so they only notify when the names match.
        this._settings.PropertyChanged += (_, args) => this.RaisePropertyChanged(args.PropertyName);
    }

    private void PriceTagService_TagChangedHandler(object? sender, PriceTagChangedEventArgs? e)
    {
        // A null argument or a null value yields 0.
        this.CasePrice = e?.Price ?? 0;
        this.CaseWeight = e?.Weight ?? 0;
    }

    #region Properties

    public double CasePrice
    {
        get => this._casePrice;
        set => this.SetProperty(ref this._casePrice, value);
    }

    public double CaseWeight
    {
        get => this._caseWeight;
        set => this.SetProperty(ref this._caseWeight, value);
    }

    public bool HasActiveDocument
    {
        get => this._hasActiveDocument;
        set => this.SetProperty(ref this._hasActiveDocument, value);
    }

    public bool IsPriceHidden => this._settings.IsPriceHidden;

    public UnitSystem UnitSystem => this._settings.UnitSystem;

    #endregion

    #region Debug Commands

    public ICommand ToggleAdminState { get; private set; } = null!;
    public ICommand ExportImportCommand { get; private set; } = null!;

    /// <summary>
    /// The null! initializers satisfy the compiler until the constructor calls this method.
    /// </summary>
    [MemberNotNull(nameof(ToggleAdminState), nameof(ExportImportCommand))]
    private void ConfigureDebuggingHelpers()
    {
        this.ToggleAdminState = new DelegateCommand(this.ExecuteToggleAdminStateCommand);
        this.ExportImportCommand = new DelegateCommand(this.ExecuteExportImportCommand);
    }

    /// <summary>
    /// Round trip for debugging: exports to a new temporary file, then imports that same file, but
    /// only if the export succeeded. The service is resolved from the container each time the
    /// command runs.
    /// </summary>
    private async void ExecuteExportImportCommand()
    {
        var dataTransferSvc = IContainerProviderExtensions.Resolve<IDataTransferService>(ContainerLocator.Container);
        var filePath = Path.GetTempFileName();

        if (dataTransferSvc.ExportToFile(filePath))
        {
            MessageBox.Show("Export successful");
            if (await dataTransferSvc.ImportAllUserDataFromFile(filePath))
            {
                MessageBox.Show("Import successful");
            }
            else
            {
                MessageBox.Show("Import failed");
            }
        }
        else
        {
            MessageBox.Show("Export failed");
        }
    }

    /// <summary>
    /// Publishes the negation of CurrentUserIsAdmin, so each execution flips the admin state.
    /// </summary>
    private void ExecuteToggleAdminStateCommand()
        => this._eventAggregator.GetEvent<ChangeAdminStateEvent>().Publish(!this.CurrentUserIsAdmin);

    #endregion

    public ICommand SaveShortCutCommand { get; set; } = null!;
    public ICommand SetFocusCommand { get; set; } = null!;
    public ICommand ApplyDimensionChangesCommand { get; set; } = null!;

    [MemberNotNull(nameof(SaveShortCutCommand), nameof(SetFocusCommand), nameof(ApplyDimensionChangesCommand))]
    private void HookupKeyboardShortcuts()
    {
        this.SaveShortCutCommand = new DelegateCommand(
            () =>
            {
                this._keyboardShortcutService.RaiseShortcut(new SaveShortcutEvent());
            });

        // The command parameter must be a ControlId, because the cast throws for any other type.
        this.SetFocusCommand = new DelegateCommand<object>(
            o =>
            {
                this._keyboardShortcutService.RaiseShortcut(SetFocusShortCutEvent.WithControlId((ControlId)o));
            });

        this.ApplyDimensionChangesCommand = new DelegateCommand(
            () =>
            {
                this._keyboardShortcutService.RaiseShortcut(new ApplyDimensionsShortcutEvent());
            });
    }

    /// <summary>
    /// Template menus reload only when the saved changes include the sales region availability
    /// filter key.
    /// </summary>
    protected override void SettingsSaved(object? sender, SettingsSavedEventArgs e)
    {
        if (e.ChangedSettings.ContainsKey("FilterBySalesRegionAvailability"))
        {
            DebugCommands.ReloadTemplateMenusCommand.Execute(null);
        }
    }
}
