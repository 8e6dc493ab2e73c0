/*
 * A menu input that holds a string chosen from a list of lookup options copied from a
 * GridMenuItem, together with category filters and pick-state tracking. The constructor copies the
 * options and flags, then resolves IPickStateService and subscribes to its enter and exit events.
 * Those events set IsPickStateActive and CurrentPickStateContext. Setting Value writes the bound
 * document parameter through the base class. When UsePickState is on, setting a non-null Value
 * also asks the service to enter pick state for that value. SetSelectedOption marks exactly one
 * option as active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Menu;

public class GridInputViewModel : InputViewModelBase<string>, IPickStateAware
{
    private bool _hideOptionsCode;
    private bool _usePickState;
    private LookupListType _lookupListType;

    private bool _isPickStateActive;
    private IPickStateService _pickStateService;

    private ExtendedLookupOption _selectedOption;
    private bool _useSearch;

    public GridInputViewModel(GridMenuItem menuItem) : base(menuItem)
    {
        // A new observable collection is built, so later changes to menuItem.Options do not reach
        // LookupItems.
        var collection = new ObservableCollection<ExtendedLookupOption>();

        foreach (var item in menuItem.Options)
        {
            collection.Add(item);
        }

        LookupItems = collection;
        Enabled = menuItem.Enabled;
        HideOptionsCode = menuItem.HideOptionsCode;
        UsePickState = menuItem.UsePickState;
        Visible = menuItem.Visible;
        UseSearch = menuItem.UseSearch;
        LookupListType = menuItem.LookupListType;
        ComponentCategories = menuItem.ComponentCategories;
        ComponentSubCategories = menuItem.ComponentSubCategories;

        ConfigurePickState();
    }

    public IList<ComponentCategory> ComponentCategories { get; }
    public IList<ComponentSubCategory> ComponentSubCategories { get; }

    /// <summary>
    /// ComponentCategory.None never matches, and a null category list matches nothing.
    /// </summary>
    public bool IsForCategory(ComponentCategory category)
    {
        if (category == ComponentCategory.None) { return false; }
        if (ComponentCategories is null) { return false; }

        return ComponentCategories.Contains(category);
    }

    /// <summary>
    /// Same rules as IsForCategory: None and a null list both give false.
    /// </summary>
    public bool IsForSubCategory(ComponentSubCategory subCategory)
    {
        if (subCategory == ComponentSubCategory.None) { return false; }
        if (ComponentSubCategories is null) { return false; }

        return ComponentSubCategories.Contains(subCategory);
    }

    public bool UsePickState
    {
        get => _usePickState;
        set => SetProperty(ref _usePickState, value);
    }

    public bool UseSearch
    {
        get => _useSearch;
        private set => SetProperty(ref _useSearch, value);
    }

    public bool HideOptionsCode
    {
        get => _hideOptionsCode;
        set => SetProperty(ref _hideOptionsCode, value);
    }

    public LookupListType LookupListType 
    { 
        get => _lookupListType;
        set => SetProperty(ref _lookupListType, value);
    }

    public ObservableCollection<ExtendedLookupOption> LookupItems { get; }

    public override string Value
    {
        get => _value;
        set
        {
            UpdateParameterValue(ref _value, value);

            // The base constructor assigns Value before this constructor sets UsePickState and the
            // service, so at that point UsePickState is still false and the service is not called.
            // This call also runs when UpdateParameterValue found the value unchanged.
            if (UsePickState && value != null)
            {
                _pickStateService.EnterPickState(value);
            }
        }
    }

    public bool IsPickStateActive { get => _isPickStateActive; set => SetProperty(ref _isPickStateActive, value); }
    public string? CurrentPickStateContext { get => _currentPickStateContext;private set => SetProperty(ref _currentPickStateContext, value); }

    public ExtendedLookupOption? SelectedOption { get => _selectedOption; private set => SetProperty(ref _selectedOption, value); }

    /// <summary>
    /// Starts empty, the same value OnExitPickState restores.
    /// </summary>
    private string _currentPickStateContext = string.Empty;

    /// <summary>
    /// Declares to the compiler that _pickStateService is assigned once this method returns, which
    /// is why the constructor has to call it.
    /// </summary>
    [MemberNotNull(nameof(_pickStateService))]
    private void ConfigurePickState()
    {
        // Resolved from Prism's global container instead of being passed into the constructor.
        _pickStateService = ContainerLocator.Container.Resolve<IPickStateService>();
        _pickStateService.SubscribeEnterPickState(OnEnterPickState);
        _pickStateService.SubscribeExitPickState(OnExitPickState);
    }

    /// <summary>
    /// Called by the pick-state service. The component id becomes the context that views compare
    /// against their items.
    /// </summary>
    public void OnEnterPickState(PickStateContext context)
    {
        IsPickStateActive = true;
        CurrentPickStateContext = context.ComponentId;
    }

    public void OnExitPickState()
    {
        IsPickStateActive = false;
        CurrentPickStateContext = string.Empty;
    }

    /// <summary>
    /// Options are matched by ComponentId; with ids A, B and C, passing "B" makes B active and A
    /// and C inactive. When nothing matches, SelectedOption becomes null and every IsActive flag is
    /// left as it was.
    /// </summary>
    public void SetSelectedOption(string? componentId)
    {
        SelectedOption = LookupItems.FirstOrDefault(x => x.ComponentId == componentId);

        if (SelectedOption is null) { return; }

        foreach (var item in LookupItems)
        {
            item.IsActive = item == SelectedOption;
        }
    }
}
