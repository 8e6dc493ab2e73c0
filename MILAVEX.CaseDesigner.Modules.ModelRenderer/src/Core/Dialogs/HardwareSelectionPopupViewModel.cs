/*
 * Backs a Prism dialog that offers replacement components for one component of a case design.
 * OnDialogOpened reads the component, view context and template-referenced codes from the dialog
 * parameters, starts loading candidates in the background and fetches the entity's mirror options.
 * LoadDisplayItems maps the component's category and subcategory to the set it may be exchanged
 * with, queries the data service, keeps only panels with a matching Size.Z, and fills LookupItems
 * without the current component. OK writes the chosen id into the stored parameters and returns
 * them as the dialog result. The internal Show and Hide methods publish hover-preview events for
 * mirror, center and rotate actions.
 */
using AsyncAwaitBestPractices;
using DynamicExpresso;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.EyeShot;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;
using Prism.Commands;
using Prism.Regions;
using Prism.Services.Dialogs;
using System.Collections.ObjectModel;


namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Dialogs;

public class HardwareSelectionPopupViewModel : ViewModelBase, IDialogAware
{
    private readonly IComponentDataService _componentDataService;
    private readonly INavigationService _navigationService;
    private readonly IMirrorService _mirrorService;
    /// <summary>
    /// Filled on each accepted OnDialogOpened, so GetMirrorOption and ShowMirrorResult need the
    /// dialog to have been opened first.
    /// </summary>
    private List<MirrorOption> _mirrorOptions;

    public static bool HideOptionsCode => false;
    public static bool UsePickState => false;

    /// <summary>
    /// Parameters of the last accepted open; compared against incoming ones to skip repeats,
    /// updated by OK and handed back in every dialog result.
    /// </summary>
    private IDialogParameters _parameters;
    private CaseComponent _selectedComponent;

    private List<string> _templateReferencedComponentCodes { get; set; } = new();

    public HardwareSelectionPopupViewModel(IComponentDataService componentDataService,
        INavigationService navigationService, IMirrorService mirrorService)
    {
        _componentDataService = componentDataService;
        _navigationService = navigationService;
        _mirrorService = mirrorService;
        LookupItems = new ObservableCollection<ExtendedLookupOption>();
    }

    /// <summary>
    /// Raised in OnDialogOpened right after the component is read, since the component only arrives
    /// with the parameters.
    /// </summary>
    public bool CanNavigateComponentManager => _selectedComponent != null &&
                                               !_selectedComponent.IsExternalComponent;

    /// <summary>
    /// LoadDisplayItems raises this only after a successful fill; its early returns leave both the
    /// items and this value as they were.
    /// </summary>
    public bool SelectionPossible => LookupItems.Any();
    /// <summary>
    /// The item load started by OnDialogOpened; the view waits for it before it decides to close.
    /// </summary>
    public Task DisplayItemsLoading { get; private set; } = Task.CompletedTask;
    public string EntityId { get; private set; }

    public StringId CurrentViewContext { get; private set; }

    /// <summary>
    /// Named after the dialog parameter keys they read.
    /// </summary>
    public string SelectedComponentId => _parameters.GetValue<string>(nameof(SelectedComponentId));
    public string SelectedEntityName => _parameters.GetValue<string>(nameof(SelectedEntityName));
    public CaseComponent CaseComponent => _selectedComponent;
    public List<string> TemplateReferencedComponentCodes => _templateReferencedComponentCodes;

    public ObservableCollection<ExtendedLookupOption> LookupItems { get; }

    /// <summary>
    /// These getters build a new DelegateCommand on each read rather than caching one instance.
    /// </summary>
    public DelegateCommand<string> OkCommand => new(OkCommandHandler);
    public DelegateCommand CancelCommand => new(CancelCommandHandler);

    public DelegateCommand NavigateControlCommand => new(NavigateControlCommandExecute);

    private void NavigateControlCommandExecute()
    {
        // Assumes OnDialogOpened has set a component; the catalog receives its ComponentId under
        // the key "ComponentDbId".
        var navigationParameters = new NavigationParameters
        {
            { "ComponentDbId", _selectedComponent.ComponentId }
        };

        _navigationService.NavigateTo(
            NavigationIds.NavCatalog, navigationParameters);
    }

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed()
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // Null parameters, or parameters whose string form matches the last accepted set, are
        // ignored, so a repeated open keeps the current items and state.
        if (parameters is null || parameters.ToString() == _parameters?.ToString())
        {
            return;
        }

        _parameters = parameters;

        CurrentViewContext = _parameters.GetValue<StringId>(
            "CurrentViewContext");
        _selectedComponent = _parameters.GetValue<CaseComponent>(
            "CaseComponent");
        RaisePropertyChanged(nameof(CanNavigateComponentManager));

        _templateReferencedComponentCodes = _parameters.GetValue<List<string>>(
            "TemplateReferencedComponentCodes");

        // The component must be present in the parameters, or reading its reference and code here
        // throws.
        EntityId = _selectedComponent.UniqueReference;
        Title = _selectedComponent.Code;

        // The task is kept for the view to await while SafeFireAndForget observes its exceptions,
        // so the open returns without waiting for the data service.
        DisplayItemsLoading = LoadDisplayItems(_selectedComponent);
        DisplayItemsLoading.SafeFireAndForget();

        // Runs after the load has started, so mirror options are fetched while the candidate query
        // may still be pending.
        _mirrorOptions = _mirrorService.GetEntityMirrorOptions(EntityId);
    }

    /// <summary>
    /// Default caption, replaced by the component code on each accepted open.
    /// </summary>
    private string _title = "Select Hardware";

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    /// <summary>
    /// Raised by CloseDialog for both OK and Cancel.
    /// </summary>
    public event Action<IDialogResult> RequestClose;

    private async Task LoadDisplayItems(CaseComponent caseComponent)
    {
        GetExchangeCategories(caseComponent.CategoryType,
            caseComponent.SubCategoryType, out var categories, out var subCategories);
        // Both lists are empty only for Hardware and Template components; LookupItems is then left
        // untouched.
        if (categories.Any() == false && subCategories.Any() == false)
        {
            return;
        }

        IList<Component> allComponents = await _componentDataService.GetByCategoriesAsync(
            categories, subCategories, _templateReferencedComponentCodes);
        // An unusable result, as judged by IsNotUsable, also leaves the previous items in place.
        if (allComponents.IsNotUsable())
        {
            return;
        }

        allComponents = ApplyCaseComponentFilter(allComponents, caseComponent);

        // Clearing first replaces any earlier list; the component currently in the case is dropped
        // by ComponentId, so it is never offered as its own replacement.
        LookupItems.Clear();
        LookupItems.AddRange(
            allComponents.Where(c => c.ComponentId != caseComponent.ComponentId)
                .Select(c => c.ToExtendedLookupOption()));
        RaisePropertyChanged(nameof(SelectionPossible));
    }

    private void OkCommandHandler(string componentId)
    {
        // Stores the choice under the same key the SelectedComponentId property reads, so the
        // caller finds it in the returned parameters.
        _parameters = _parameters.Replace(
            "SelectedComponentId", componentId);
        CloseDialog(ButtonResult.OK);
    }

    private void CancelCommandHandler()
    {
        CloseDialog(ButtonResult.Cancel);
    }

    public void CloseDialog(ButtonResult result)
    {
        // The result always carries _parameters as last stored; Cancel returns them without a new
        // selection.
        var dialogResult = new DialogResult(result, _parameters);
        RequestClose?.Invoke(dialogResult);
    }

    /// <summary>
    /// Fills both out lists fresh on every call. Hardware and Template give two empty lists.
    /// Subcategories in a known family give the whole family with categories empty: for example,
    /// Touchpad yields Keyboard, Laptop, Barcodereader, Touchpad and Pointingstick. Any other
    /// subcategory gives exactly its own category and subcategory.
    /// </summary>
    private static void GetExchangeCategories(ComponentCategory category,
        ComponentSubCategory subCategory,
        out IList<ComponentCategory> categories,
        out IList<ComponentSubCategory> subCategories)
    {
        categories = new List<ComponentCategory>();
        subCategories = new List<ComponentSubCategory>();

        if (category == ComponentCategory.Hardware ||
            category == ComponentCategory.Template)
        {
            return;
        }


        // Each family case returns at once, leaving categories as the empty list created above.
        switch (subCategory)
        {
            case ComponentSubCategory.Laptop:
            case ComponentSubCategory.Keyboard:
            case ComponentSubCategory.Touchpad:
            case ComponentSubCategory.Pointingstick:
            case ComponentSubCategory.Barcodereader:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.Keyboard,
                    ComponentSubCategory.Laptop,
                    ComponentSubCategory.Barcodereader,
                    ComponentSubCategory.Touchpad,
                    ComponentSubCategory.Pointingstick
                };
                return;
            case ComponentSubCategory.LiftArms:
            case ComponentSubCategory.QuadLiftArms:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.LiftArms,
                    ComponentSubCategory.QuadLiftArms
                };
                return;
            case ComponentSubCategory.Notch:
            case ComponentSubCategory.QuadNotch:
            case ComponentSubCategory.LeftQuadNotch:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.Notch,
                    ComponentSubCategory.QuadNotch,
                    ComponentSubCategory.LeftQuadNotch
                };
                return;
            case ComponentSubCategory.Ruggedhinge:
            case ComponentSubCategory.Universalhinge:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.Ruggedhinge,
                    ComponentSubCategory.Universalhinge
                };
                return;
            case ComponentSubCategory.Bumperedlarge:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.Bumperedlarge
                };
                return;
            case ComponentSubCategory.MMU:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.MMU
                };
                return;
            // These subcategories are exchangeable only within themselves, so the list holds the
            // incoming value alone.
            case ComponentSubCategory.TouchScreenButton:
            case ComponentSubCategory.FpvBatterySlide:
            case ComponentSubCategory.FpvBatterySlideLatch:
            case ComponentSubCategory.FpvAcwakeSw:
            case ComponentSubCategory.FpvPowerbuttonSw:
            case ComponentSubCategory.FpvBatterySw:
            case ComponentSubCategory.FpvCable:
                subCategories = new List<ComponentSubCategory>
                {
                    subCategory
                };
                return;
            case ComponentSubCategory.Lid:
            case ComponentSubCategory.Base:
                subCategories = new List<ComponentSubCategory>
                {
                    ComponentSubCategory.Base,
                    ComponentSubCategory.Lid
                };
                return;
            // Only this branch sets a category, pairing it with the exact subcategory.
            default:
                categories = new List<ComponentCategory>
                {
                    category
                };

                subCategories = new List<ComponentSubCategory>
                {
                    subCategory
                };

                break;
        }
    }

    /// <summary>
    /// Only Panel components get a filter; other inputs are returned as the same list object. For a
    /// panel with Size.Z 3.5 the expression becomes "component.Size.Z == 3.5", keeping only
    /// candidates whose Z is exactly equal.
    /// </summary>
    private static IList<Component> ApplyCaseComponentFilter(
        IList<Component> input,
        CaseComponent caseComponent)
    {
        string filter = null;
        if (caseComponent.CategoryType == ComponentCategory.Panel)
        {
            // InvariantCulture keeps '.' as the decimal separator, so the expression parses the
            // same under any UI culture.
            filter = "component.Size.Z == " +
                   caseComponent.Size.Z.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        if (filter is null)
        {
            return input;
        }

        var interpreter =
            new Interpreter(InterpreterOptions
                    .DefaultCaseInsensitive);
        // Makes numeric literals in the expression parse as double rather than int.
        interpreter.SetDefaultNumberType(DefaultNumberType.Double);

        // The lambda parameter is named "component" from the lowercased type name, matching the
        // identifier written into the filter text.
        var del = interpreter.ParseAsDelegate<Func<Component, bool>>(
            filter,
            nameof(Component).ToLower());

        // Materialised into a new list so the caller receives a concrete IList.
        input = input.Where(del).ToList();

        return input;
    }

    #region MirrorMethods

    /// <summary>
    /// When no option matches the action, nothing is published and any shown preview stays as it
    /// was.
    /// </summary>
    internal void ShowMirrorResult(EditEntityAction mirrorAction)
    {
        var mirrorOption = GetMirrorOption(mirrorAction);
        if (mirrorOption is not null)
        {
            var context = new OnHoverMirrorButtonContext
            {
                MirrorOption = mirrorOption, Visible = true
            };
            _eventAggregator.GetEvent<OnHoverMirrorButtonEvent>().Publish(context);
        }
    }

    internal void ShowCenterResult(EditEntityAction editAction)
    {
        // CenterHorizontal maps to Width; every other action, not only CenterVertical, maps to
        // Length.
        var context = new OnHoverCenterButtonContext
        {
            Orientation = editAction == EditEntityAction.CenterHorizontal
                ? Orientation.Width
                : Orientation.Length, Visible = true
        };
        _eventAggregator.GetEvent<OnHoverCenterButtonEvent>().Publish(context);
    }

    internal void ShowRotateResult(EditEntityAction editAction)
    {
        var context = new OnHoverRotateButtonContext
        {
            RotationAngle = editAction == EditEntityAction.RotateCCW
                ? 90
                : 270, Visible = true
        };
        _eventAggregator.GetEvent<OnHoverRotateButtonEvent>().Publish(context);
    }


    internal void HideMirrorResult()
    {
        // Publishes an invisible context with no option, which takes down the mirror preview.
        var context = new OnHoverMirrorButtonContext
        {
            Visible = false
        };
        _eventAggregator.GetEvent<OnHoverMirrorButtonEvent>().Publish(context);
    }


    public List<MirrorOption> MirrorOptions => _mirrorOptions;
    
    /// <summary>
    /// Returns the first option whose MirrorType equals the action, or null when none matches.
    /// </summary>
    public MirrorOption GetMirrorOption(EditEntityAction mirrorType) =>
        MirrorOptions.FirstOrDefault(x => x.MirrorType == mirrorType);
    
    #endregion
} // class HardwareSelectionPopupViewModel
