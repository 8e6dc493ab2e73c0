/*
 * Backs the grid of additional components attached to the active document. Rows are loaded from
 * the document, each is refreshed against the component catalog service, and each is wrapped in
 * AdditionalComponentViewModel, which converts stored metric quantities and prices to the current
 * unit system. After the first load, each collection or row edit is written back to the document
 * through UpdateDocument, and rows that fail validation are skipped. A version counter and a
 * loading flag keep reloads from overlapping or echoing back into the document.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using DevExpress.Mvvm.Xpf;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.ViewModels;

public class AdditionalComponentsMainViewModel : ViewModelBase, IKeyboardShortcutAware
{
    readonly IDocumentManagerService _documentManagerService;
    private readonly ICaseComponentService _caseComponentService;
    private readonly IAdditionalComponentsCommands _additionalComponentsCommands;
    private readonly INavigationService _navigationService;

    readonly GeneralSettings _generalSettings;

    /// <summary>
    /// Each load increments this value; a load whose number is no longer current when its await
    /// returns drops its result.
    /// </summary>
    private int _loadVersion;
    /// <summary>
    /// True only while a load replaces the rows, so UpdateDocument does not write the just-loaded
    /// rows back to the document.
    /// </summary>
    private bool _isLoading;

    public ObservableCollectionEx<AdditionalComponentViewModel> AdditionalComponents { get; private set; }

    /// <summary>
    /// Expression-bodied, so each read builds a new command around the same handler; the instance
    /// registered in the constructor is the one the shared palette command reaches.
    /// </summary>
    public DelegateCommand<string> AddComponentCommand => new(ExecuteAddComponentCommand);

    public DevExpress.Mvvm.DelegateCommand<NewRowArgs> AddingNewRowCommand => new(ExecuteAddingNewRowCommand);

    public DevExpress.Mvvm.DelegateCommand<RowValidationArgs> ValidateRowCommand => new(ExecuteValidateRowCommand);
    public DevExpress.Mvvm.DelegateCommand<InvalidRowExceptionArgs> InvalidRowExceptionCommand => new(ExecuteInvalidRowExceptionCommand);

    public DelegateCommand<AdditionalComponentViewModel> DeleteRowCommand => new(ExecuteDeleteRowCommand);

    public DelegateCommand<AdditionalComponentViewModel> NavigateControlCommand => new(ExecuteNavigateControlCommand);


    public AdditionalComponentsMainViewModel(IDocumentManagerService documentManagerService
        , ICaseComponentService caseComponentService
        , IAdditionalComponentsCommands additionalComponentsCommands
        , INavigationService navigationService
        , IEnumerable<ISettings> settings)
    {
        _documentManagerService = documentManagerService;
        _caseComponentService = caseComponentService;
        _additionalComponentsCommands = additionalComponentsCommands;
        _navigationService = navigationService;
        _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();

        InitializeComponentsCollection();

        // Lets the palette's shared add command, executed with a component id, reach
        // ExecuteAddComponentCommand.
        _additionalComponentsCommands.AddComponentCommand.RegisterCommand(AddComponentCommand);

        // Rows for a component that was saved elsewhere are rebuilt from the catalog.
        _eventAggregator.GetEvent<ComponentSavedEvent>().Subscribe(UpdateComponentData);
    }

    [MemberNotNull(nameof(AdditionalComponents))]
    private void InitializeComponentsCollection()
    {
        AdditionalComponents = [];

        // The collection starts empty and the first load runs without being awaited; the
        // write-back and reload handlers are attached only in the callback passed alongside it.
        AsyncHelpers.RunAsyncMethodWithoutAwait(LoadFromActiveDocument, s =>
        {
            AdditionalComponents.CollectionChanged += (_, _) => UpdateDocument(nameof(AdditionalComponents.CollectionChanged));
            AdditionalComponents.ItemPropertyChanged += (_, e) =>
            {
                // TotalPrice is derived from Amount and Price, whose own notifications already
                // trigger a write-back, so a TotalPrice change alone would only repeat it.
                if (e.PropertyName != nameof(AdditionalComponentViewModel.TotalPrice))
                    UpdateDocument(nameof(AdditionalComponents.ItemPropertyChanged));
            };

            // Switching documents reloads the rows; the version check in LoadFromActiveDocument
            // discards any slower earlier load.
            _documentManagerService.ActiveDocumentChanged += async (o, e) => await LoadFromActiveDocument();
        });
    }

    private void ExecuteNavigateControlCommand(AdditionalComponentViewModel? component)
    {
        // Rows without a catalog id have nothing to open in the catalog.
        if (component == null || component.ComponentId.IsNullOrEmpty())
            return;

        NavigationParameters navigationParameters = new()
        {
            { "ComponentDbId", component.ComponentId }
        };

        _navigationService.NavigateTo(NavigationIds.NavCatalog, navigationParameters);
    }

    private void ExecuteAddingNewRowCommand(NewRowArgs args)
    {
        // The grid's new-item row gets an empty component with the pricing icon instead of a
        // default-constructed item.
        var newAdditionalComponent = AdditionalComponent.CreateEmpty(IconResources.PricingBytes);
        args.Item = new AdditionalComponentViewModel(newAdditionalComponent, _generalSettings.UnitSystem);
    }

    private void ExecuteValidateRowCommand(RowValidationArgs args)
    {
        if (args.Item is not AdditionalComponentViewModel item)
            return;

        // Only the first validation message is shown; the fallback covers a failure that carries
        // no message.
        if (!item.TryValidate(out string? errorMessage))
        {
            args.Result = new ValidationErrorInfo(errorMessage ?? "The row contains invalid values.",
            ValidationErrorType.Default);
        }
    }

    private void ExecuteInvalidRowExceptionCommand(InvalidRowExceptionArgs args)
    {
        args.ExceptionMode = ExceptionMode.NoAction;
    }

    private async void ExecuteAddComponentCommand(string? componentId)
    {
        // No id means a blank manual row, appended at the end.
        if (componentId.IsNullOrEmpty())
        {
            var newAdditionalComponent = AdditionalComponent.CreateEmpty(IconResources.PricingBytes);
            AdditionalComponents.Add(new AdditionalComponentViewModel(newAdditionalComponent, _generalSettings.UnitSystem));
            return;
        }

        var existingComponent = AdditionalComponents.FirstOrDefault(ac => ac.HasComponentId(componentId));
        if (existingComponent != null)
        {
            // Picking a listed component again raises its Amount by one display unit instead of
            // adding a duplicate row; the setter converts the new value back to metric.
            existingComponent.Amount++;
            return;
        }

        // If the catalog lookup returns null, nothing is added; otherwise the new row starts with
        // quantity 1 and the missing-image thumbnail.
        var caseComponent = await _caseComponentService.GetAsync(componentId);
        if (caseComponent != null)
        {
            byte[] thumbnail = IconResources.MissingImageBytes;
            var newAdditionalComponent = AdditionalComponent.FromCaseComponent(caseComponent, 1, thumbnail);
            AdditionalComponents.Add(new AdditionalComponentViewModel(newAdditionalComponent, _generalSettings.UnitSystem));
        }
    }

    private void ExecuteDeleteRowCommand(AdditionalComponentViewModel? component)
    {
        if (component == null) return;
        AdditionalComponents.Remove(component);
    }

    private async Task LoadFromActiveDocument()
    {
        // Example: load 1 takes version 1, a document switch starts load 2 with version 2, and
        // when load 1 resumes, 1 != 2, so it returns and only load 2 fills the grid.
        var version = ++_loadVersion;
        // Copied to a list before the await, so the document's collection is read once, when the
        // load starts.
        var additionalComponentModels = _documentManagerService.ActiveDocument.AdditionalComponents.ToList();
        var loadedComponents = await ToAdditionalComponentAsync(additionalComponentModels);
        if (version != _loadVersion)
            return;
        // Any CollectionChanged raised by ReplaceAll reaches UpdateDocument while this flag is
        // set, so nothing is written back.
        _isLoading = true;
        try
        {
            AdditionalComponents.ReplaceAll(loadedComponents);
        }
        finally
        {
            // Reset in finally so a throwing ReplaceAll cannot leave write-back disabled.
            _isLoading = false;
        }
        RaisePropertyChanged(nameof(GrandTotal));
    }

    private async void UpdateComponentData(ComponentSavedEventArgs optionData)
    {
        var existingAdditionalComponent = AdditionalComponents.FirstOrDefault(x => x.ComponentId.Equals(optionData.ComponentId));
        if (existingAdditionalComponent != null)
        {
            // The old row is removed first and a rebuilt row with the same quantity is appended,
            // so the refreshed row moves to the end; if the lookup returns null, the row stays
            // removed.
            AdditionalComponents.Remove(existingAdditionalComponent);

            var updatedCaseComponent = await _caseComponentService.GetAsync(optionData.ComponentId);
            if (updatedCaseComponent != null)
            {
                // The quantity comes from the stored model, in metric, not from the displayed
                // Amount.
                var updatedAdditionalComponent = AdditionalComponent.FromCaseComponent(updatedCaseComponent, existingAdditionalComponent.GetModel().Quantity);
                AdditionalComponents.Add(new AdditionalComponentViewModel(updatedAdditionalComponent, _generalSettings.UnitSystem));
            }
        }
    }

    public async Task<List<AdditionalComponentViewModel>> ToAdditionalComponentAsync(IEnumerable<AdditionalComponent> additionalComponentModels)
    {
        var result = new List<AdditionalComponentViewModel>();
        // Lookups run one after another, with one awaited service call per stored row.
        foreach (var model in additionalComponentModels)
        {
            var caseComponent = await _caseComponentService.GetAsync(model.ComponentId);
            if (caseComponent != null)
            {
                // A catalog hit rebuilds the row from current catalog data and keeps only the
                // stored quantity; read-only then follows the id rule in the row constructor.
                var updatedAdditionalComponent = AdditionalComponent.FromCaseComponent(caseComponent, model.Quantity);
                result.Add(new AdditionalComponentViewModel(updatedAdditionalComponent, _generalSettings.UnitSystem));
            }
            else
            {
                // A stored row with no catalog match is kept as saved and stays editable.
                result.Add(new AdditionalComponentViewModel(model, _generalSettings.UnitSystem, isReadonly: false));
            }
        }

        return result;
    }

    private static bool IsValidForSync(AdditionalComponentViewModel component)
    {
        // Rows that fail validation, such as one with an empty Description, are left out of the
        // document but stay in the grid.
        return component.TryValidate(out _);
    }

    /// <summary>
    /// Sum of the row totals in display units; it is re-announced after loads, edits and unit
    /// changes.
    /// </summary>
    public double GrandTotal => AdditionalComponents.Sum(ac => ac.TotalPrice);

    /// <summary>
    /// Standard .NET number formats: two decimals for SI, three otherwise.
    /// </summary>
    public string AmountDisplayFormat => _generalSettings.UnitSystem == UnitSystem.SI ? "N2" : "N3";

    public void HandleKeyboardShortcut(IKeyboardShortcutEvent e)
    {
        // Saves only on the save shortcut, and only while this view's display context is active.
        if (e is not SaveShortcutEvent || !IsDisplayContextCurrentlyActive)
            return;
        _documentManagerService.SaveActiveDocument(false);
    }

    protected override void SettingsSaved(object sender, SettingsSavedEventArgs e)
    {
        // Only a unit-system change matters here; each row re-announces its converted values, then
        // the grid-level format and total follow.
        if (e.ChangedSettings.ContainsKey(nameof(GeneralSettings.UnitSystem)))
        {
            foreach (var component in AdditionalComponents)
            {
                component.UpdateUnitSystem(_generalSettings.UnitSystem);
            }

            RaisePropertyChanged(nameof(AmountDisplayFormat));
            RaisePropertyChanged(nameof(GrandTotal));
        }
    }

    private void UpdateDocument(string updateType)
    {
        // Write-back is skipped during a load, but GrandTotal is refreshed either way.
        if (!_isLoading)
            _documentManagerService.SetAdditionalComponents(AdditionalComponents
                .Where(IsValidForSync)
                .Select(am => am.GetModel())
            );
        RaisePropertyChanged(nameof(GrandTotal));
    }
}

/// <summary>
/// Wraps one AdditionalComponent for the grid. The quantity stays in the model in metric and is
/// converted on each read and write; price, code and description are held in fields and reach a
/// model only through GetModel.
/// </summary>
public class AdditionalComponentViewModel : BindableBase
{
    private AdditionalComponent _additionalComponent;
    /// <summary>
    /// Price per metric unit; the Price property converts it for display.
    /// </summary>
    private double _price;
    private string _description;
    private string _code;
    private UnitSystem _unitSystem;
    /// <summary>
    /// Picks the pricing unit family: per length, per area, or a plain unit price.
    /// </summary>
    private RelativeUnitType RelativeUnitType => CalculationUnit switch
    {
        ComponentCalculationUnit.Length => RelativeUnitType.LengthBased,
        ComponentCalculationUnit.Area => RelativeUnitType.AreaBased,
        _ => RelativeUnitType.None
    };

    public AdditionalComponentViewModel(AdditionalComponent additionalComponent, UnitSystem unitSystem, bool? isReadonly = null)
    {
        _additionalComponent = additionalComponent;
        _price = _additionalComponent.Price;
        _description = _additionalComponent.Description;
        _code = _additionalComponent.Code;
        _unitSystem = unitSystem;

        CalculationUnit = _additionalComponent.CalculationUnit;

        // With no explicit flag, a row is read-only when its component id contains an underscore.
        IsReadonly = isReadonly ?? _additionalComponent.ComponentId.Contains('_');
    }

    public string ComponentId => _additionalComponent.ComponentId;

    public ComponentCalculationUnit CalculationUnit { get; }

    public UnitSystem UnitSystem
    {
        get => _unitSystem;
        private set => SetProperty(ref _unitSystem, value);
    }

    public void UpdateUnitSystem(UnitSystem unitSystem)
    {
        // If the system is unchanged there is nothing to convert, so no notifications are raised.
        if (UnitSystem == unitSystem)
            return;

        UnitSystem = unitSystem;

        // Amount, UnitLabel, TotalPrice and Price are all computed from UnitSystem, so each must
        // be re-announced for the grid to redraw it.
        RaisePropertyChanged(nameof(Amount));
        RaisePropertyChanged(nameof(UnitLabel));

        RaisePropertyChanged(nameof(TotalPrice));
        RaisePropertyChanged(nameof(Price));
    }

    /// <summary>
    /// Length- and area-based components measure Amount in relative length units; all others use a
    /// plain amount unit.
    /// </summary>
    private IUnit TargetUnit => CalculationUnit switch
    {
        ComponentCalculationUnit.Length => UnitSets.RelativeLength.LengthBased,
        ComponentCalculationUnit.Area => UnitSets.RelativeLength.AreaBased,
        _ => UnitSets.Amount
    };

    public string UnitLabel => TargetUnit.GetAbbreviation(UnitSystem);

    public bool IsReadonly { get; }

    /// <summary>
    /// Both factors are in display units; for example, Amount 2 at Price 5 gives 10.
    /// </summary>
    public double TotalPrice => Amount * Price;

    public byte[] Thumbnail => _additionalComponent.Thumbnail;

    public string Code
    {
        get => _code;
        set => SetProperty(ref _code, value);
    }

    [Required]
    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public double Amount
    {
        get => TargetUnit.FromMetric(_additionalComponent.Quantity, UnitSystem);
        // Compared in metric, so a value that converts to the stored quantity raises no change and
        // no document write-back.
        set
        {
            var quantityInMetric = TargetUnit.AsMetric(value, UnitSystem);
            if (_additionalComponent.Quantity == quantityInMetric)
                return;

            _additionalComponent.Quantity = quantityInMetric;

            RaisePropertyChanged(nameof(Amount));
            RaisePropertyChanged(nameof(TotalPrice));
        }
    }

    public double Price
    {
        // Stored per metric unit and converted with the pricing unit that matches the calculation
        // unit, so the displayed price follows the displayed Amount.
        get => UnitSets.RelativePricing.GetByRelativeUnitType(RelativeUnitType).FromMetric(_price, UnitSystem);
        set => SetProperty(ref _price, UnitSets.RelativePricing.GetByRelativeUnitType(RelativeUnitType).AsMetric(value, UnitSystem),
            onChanged: () => RaisePropertyChanged(nameof(TotalPrice)));
    }

    /// <summary>
    /// Builds a new model on each call, combining the edited code, description and price fields
    /// with the wrapped model's quantity, id, thumbnail, weight and calculation unit.
    /// </summary>
    public AdditionalComponent GetModel()
    {
        return new AdditionalComponent
        {
            Code = Code,
            Description = Description,
            Quantity = _additionalComponent.Quantity,
            Price = _price,
            ComponentId = _additionalComponent.ComponentId,
            Thumbnail = _additionalComponent.Thumbnail,
            Weight = _additionalComponent.Weight,
            CalculationUnit = _additionalComponent.CalculationUnit
        };
    }

    internal bool TryValidate(out string? errorMessage)
    {
        var validationResults = new List<ValidationResult>();
        var validationContext = new ValidationContext(this); 
        // validateAllProperties: true checks every validation attribute, not only Required; here
        // Description is the annotated property.
        bool isValid = Validator.TryValidateObject(this, validationContext, validationResults, validateAllProperties: true);
        errorMessage = validationResults.Count > 0 ? validationResults[0].ErrorMessage : null;
       return isValid; 
    }

    internal bool HasComponentId(string componentId)
    {
        // Exact, case-sensitive string comparison.
        return _additionalComponent.ComponentId == componentId;
    }
}
