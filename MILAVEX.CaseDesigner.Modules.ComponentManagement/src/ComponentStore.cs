/*
 * Wraps a Component model so an editor can bind to it. Each public property reads from or writes
 * to the wrapped instance, raises change notifications and runs the per-property validation rules,
 * whose messages are reported through INotifyDataErrorInfo. Properties that have a default/custom
 * pair go through SetComponentPropertyWithOverride. For user components only the custom field is
 * written. For other components an admin writes the default and a non-admin writes the custom
 * field, and a value equal to the default clears the custom field. The sales-region flags are kept
 * in private fields and rebuilt into the component's list on each change, and the last methods
 * export the state as the component itself, an overrides record or event args.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using Prism.Mvvm;
using Component = MILAVEX.CaseDesigner.Models.Component;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

public partial class ComponentStore : BindableBase, INotifyDataErrorInfo
{
    /// <summary>
    /// Shared mutable state: every getter reads this instance and every setter writes it through
    /// SetPropertyValue, and GetUnderlyingComponent hands out this same object.
    /// </summary>
    private readonly Component _component;
    /// <summary>
    /// Chooses the write target in SetComponentPropertyWithOverride: true writes the default field,
    /// false writes the custom one; the Set* methods swap it only for one call.
    /// </summary>
    private bool _isCurrentInstanceAdmin;
    private bool _isEmptyComponentStore;
    private bool _isNew;
    /// <summary>
    /// Mirror of the component's SalesRegions list, seeded by InitSalesRegions; UpdateSalesRegions
    /// reads all five of these to rebuild that list.
    /// </summary>
    private bool _inSalesRegionCDRETAILUK;
    private bool _inSalesRegionCDRETAILEU;
    private bool _inSalesRegionCDRETAILUS;
    private bool _inSalesRegionCDRETAILAU;
    private bool _inSalesRegionCDRETAILCA;

    /// <summary>
    /// The object initializer runs after the constructor, so rules and region flags are already set
    /// up when the store is marked empty.
    /// </summary>
    public static ComponentStore CreateEmptyComponentStore() =>
        new(new Component(), isCurrentInstanceAdmin: false)
        {
            _isEmptyComponentStore = true,
        };

    public string ComponentId
    {
        get => _component.ComponentId;
        set => _component.ComponentId = value;
    }

    /// <summary>
    /// Each rule is called with null, which makes it fall back to the property's current value, so
    /// this checks the current state of every rule before the notification goes out. When all pass,
    /// _isNew is cleared. The IsNew getter still reads true while the component's Id is 0. If
    /// ClearValidationRules has run, All over an empty dictionary is true, so any change clears the
    /// flag.
    /// </summary>
    protected override void OnPropertyChanged(PropertyChangedEventArgs args)
    {
        if (_validationRules.All(rule => rule.Value.All(validator => validator(null).IsNullOrEmpty())))
        {
            IsNew = false;
        }

        base.OnPropertyChanged(args);
    }

    /// <summary>
    /// Holds only properties that currently fail, mapped to their messages; HasErrors is true
    /// whenever any entry exists.
    /// </summary>
    private readonly ConcurrentDictionary<string, List<string>> _errors = new ();

    /// <summary>
    /// Validators take the candidate value, or null to mean the current value, and return zero or
    /// more messages.
    /// </summary>
    private readonly Dictionary<string, List<Func<object?, string[]>>> _validationRules = [];

    /// <summary>
    /// InitSalesRegions must run before any region setter, because UpdateSalesRegions rebuilds the
    /// list from all five fields. Assigning Id writes nothing, since the value equals the current
    /// one, but it does set IsNew when the Id is 0.
    /// </summary>
    public ComponentStore(Component component, bool isCurrentInstanceAdmin)
    {
        _component = component;
        _isCurrentInstanceAdmin = isCurrentInstanceAdmin;
        SetupRules();
        InitSalesRegions();
        Id = component.Id;
    }

    /// <summary>
    /// Unlike SetToolShape and the other Set* methods, this change persists for all later writes.
    /// </summary>
    internal void ForceAdminStateChange(bool isEnabled) => _isCurrentInstanceAdmin = isEnabled;

    /// <summary>
    /// Lets errors appear before the user edits anything; the Url rule is not run here.
    /// </summary>
    public void EnforceValidate()
    {
        ValidatePropertyValue(Code, nameof(Code));
        ValidatePropertyValue(Description, nameof(Description));
    }

    /// <summary>
    /// A null or non-string argument falls back to the stored value. An empty string is still a
    /// string, so "" is checked as "" and reports "Code is required".
    /// </summary>
    private void SetupRules()
    {
        AddValidationRule(nameof(Code), value =>
        {
            var code = value as string ?? Code;

            return !code.IsUsable()
                ? ["Code is required"]
                : [];
        });
        AddValidationRule(nameof(Description), value =>
        {
            var description = value as string ?? Description;

            return !description.IsUsable()
                ? ["Description is required"]
                : [];
        });
        AddValidationRule(nameof(Url), value =>
        {
            var url = value as string ?? Url;

            return !url.IsValidUrlOrEmpty()
                ? ["Url should be a valid url or empty"]
                : [];
        });
    }

    public void ClearValidationRules() => _validationRules.Clear();

    /// <summary>
    /// Several validators on one property run in insertion order, and their messages are
    /// concatenated by ValidatePropertyValue.
    /// </summary>
    public void AddValidationRule(string propName, Func<object?, string[]> validator)
    {
        if (_validationRules.GetValueOrDefault(propName) is { } validators)
        {
            validators.Add(validator);
        }
        else
        {
            _validationRules.Add(propName, [validator]);
        }
    }

    public bool IsAdmin => _isCurrentInstanceAdmin;

    public bool IsEmptyComponentStore => _isEmptyComponentStore;

    /// <summary>
    /// True when either the private flag is set or the component has Id 0, so setting the flag
    /// false cannot make an unsaved component read as not new.
    /// </summary>
    public bool IsNew
    {
        get => _isNew || _component?.Id == 0;
        private set => SetProperty(ref _isNew, value);
    }

    public int Id
    {
        get => _component.Id;
        // IsNew is recomputed even when the Id is unchanged, because SetComponentProperty returns
        // early only after validation.
        set
        {
            SetComponentProperty(c => c.Id, value);
            IsNew = value == 0;
        }
    }


    public Operation3D Operation3D
    {
        get => _component.Operation3D;
        set => SetComponentProperty(c => c.Operation3D, value);
    }

    public ComponentCalculationUnit UnitType
    {
        get => _component.CalculationUnit;
        set => SetComponentProperty(c => c.CalculationUnit, value);
    }

    public double Weight
    {
        get => _component.Weight;
        set => SetComponentProperty(c => c.Weight, value);
    }

    public Binary? Thumb
    {
        get => _component.Thumb;
        set => SetComponentProperty(c => c.Thumb, value);
    }

    public int? MaxAllowed
    {
        get => _component.MaxAllowed;
        set => SetComponentProperty(c => c.MaxAllowed, value);
    }

    public string Tags
    {
        // A null tag string reads as "", while the setter stores whatever it is given, null
        // included.
        get => _component.Tags ?? "";
        set => SetComponentProperty(c => c.Tags, value);
    }

    public Binary? Asset3D
    {
        get => _component.Asset3D;
        set => SetComponentProperty(c => c.Asset3D, value);
    }

    public Size? Size
    {
        get => _component.Size;
        set => SetComponentProperty(c => c.Size, value);
    }

    public string? CustomerIds
    {
        get => _component.CustomerIds;
        // The value passes through NullIfEmpthyOrWhiteSpace before it is compared and stored.
        set => SetComponentProperty(c => c.CustomerIds, value.NullIfEmpthyOrWhiteSpace());
    }

    public string? Url
    {
        get => _component.Url;
        // If NullIfEmpthyOrWhiteSpace yields null, the Url rule's fallback checks the currently
        // stored Url, not the cleared input.
        set => SetComponentProperty(c => c.Url, value.NullIfEmpthyOrWhiteSpace());
    }

    /// <summary>
    /// The getter reads the component's list, not the private flag. The setter updates the flag,
    /// and the callback rebuilds the list only when the flag actually changed.
    /// </summary>
    public bool InSalesRegionCDRETAILUK
    {
        get => InSalesRegionAvailable(SalesRegion.CDRETAILUK);
        set => SetProperty(ref _inSalesRegionCDRETAILUK, value, UpdateSalesRegions);
    }

    public bool InSalesRegionCDRETAILEU
    {
        get => InSalesRegionAvailable(SalesRegion.CDRETAILEU);
        set => SetProperty(ref _inSalesRegionCDRETAILEU, value, UpdateSalesRegions);
    }

    public bool InSalesRegionCDRETAILUS
    {
        get => InSalesRegionAvailable(SalesRegion.CDRETAILUS);
        set => SetProperty(ref _inSalesRegionCDRETAILUS, value, UpdateSalesRegions);
    }

    public bool InSalesRegionCDRETAILAU
    {
        get => InSalesRegionAvailable(SalesRegion.CDRETAILAU);
        set => SetProperty(ref _inSalesRegionCDRETAILAU, value, UpdateSalesRegions);
    }

    public bool InSalesRegionCDRETAILCA
    {
        get => InSalesRegionAvailable(SalesRegion.CDRETAILCA);
        set => SetProperty(ref _inSalesRegionCDRETAILCA, value, UpdateSalesRegions);
    }

    /// <summary>
    /// Snapshot taken once at construction; later changes to _component.SalesRegions made elsewhere
    /// are not copied back into these flags.
    /// </summary>
    private void InitSalesRegions()
    {
        _inSalesRegionCDRETAILUK = InSalesRegionAvailable(SalesRegion.CDRETAILUK);
        _inSalesRegionCDRETAILEU = InSalesRegionAvailable(SalesRegion.CDRETAILEU);
        _inSalesRegionCDRETAILUS = InSalesRegionAvailable(SalesRegion.CDRETAILUS);
        _inSalesRegionCDRETAILAU = InSalesRegionAvailable(SalesRegion.CDRETAILAU);
        _inSalesRegionCDRETAILCA = InSalesRegionAvailable(SalesRegion.CDRETAILCA);
    }

    /// <summary>
    /// A null list means the component is in no region.
    /// </summary>
    private bool InSalesRegionAvailable(SalesRegion salesRegion) =>
        _component.SalesRegions?.Contains(salesRegion) ?? false;

    /// <summary>
    /// Builds a new list from the five flags in the fixed order UK, EU, US, AU, CA and replaces the
    /// component's list. With UK and CA on, the list becomes [UK, CA], and any other region value
    /// that was in the old list is dropped.
    /// </summary>
    private void UpdateSalesRegions()
    {
        var list = new List<SalesRegion>();
        if (_inSalesRegionCDRETAILUK)
        {
            list.Add(SalesRegion.CDRETAILUK);
        }

        if (_inSalesRegionCDRETAILEU)
        {
            list.Add(SalesRegion.CDRETAILEU);
        }

        if (_inSalesRegionCDRETAILUS)
        {
            list.Add(SalesRegion.CDRETAILUS);
        }

        if (_inSalesRegionCDRETAILAU)
        {
            list.Add(SalesRegion.CDRETAILAU);
        }

        if (_inSalesRegionCDRETAILCA)
        {
            list.Add(SalesRegion.CDRETAILCA);
        }

        _component.SalesRegions = list;
    }


    // properties that don't store value in the underlying component

    public string? DefaultDescriptionWatermark => DefaultAsWatermarkValue(nameof(Description));

    /// <summary>
    /// User components have no default to show, so this reads null for them.
    /// </summary>
    public string? DefaultDescription => IsUserComponent ? null : _component.DefaultDescription;

    public string? DefaultCodeWatermark => DefaultAsWatermarkValue(nameof(Code));

    public string? DefaultCode => IsUserComponent ? null : _component.DefaultCode;

    public string? DefaultBasePriceWatermark => DefaultAsWatermarkValue(nameof(BasePrice));

    public double DefaultBasePrice => _component.DefaultBasePrice;

    public string? DefaultFasternerCode => DefaultAsWatermarkValue("FastenerComponent");

    public string? DefaultMachiningTimeWatermark => DefaultAsWatermarkValue(nameof(MachiningTime));

    public double DefaultMachiningTime => _component.DefaultMachiningTime;

    public string? DefaultAssemblyTimeWatermark => DefaultAsWatermarkValue(nameof(AssemblyTime));

    public double DefaultAssemblyTime => _component.DefaultAssemblyTime;

    /// <summary>
    /// Returns the default as text only when an override differs from it, so the editor can show
    /// what a reset would restore. With CustomBasePrice 12.5 and DefaultBasePrice 10 the result is
    /// "10", while 10.004 against 10 falls inside the 0.01 tolerance and gives null. The
    /// machining-time case compares MachiningTime rather than the custom field, and assembly time
    /// uses exact equality.
    /// </summary>
    private string? DefaultAsWatermarkValue(string propertyName) =>
        propertyName switch
        {
            nameof(BasePrice) =>
                _component.CustomBasePrice is { } customPrice && NotEqualWithTolerance(customPrice, _component.DefaultBasePrice, 0.01) ? _component.DefaultBasePrice.ToString() : null,
            "FastenerComponent" =>
                _component.CustomFastenerComponent is { } customFastener && customFastener != _component.FastenerComponent ? _component.FastenerComponent?.Code : null,
            nameof(MachiningTime) =>
                !_component.IsUserComponent && NotEqualWithTolerance(_component.MachiningTime, _component.DefaultMachiningTime, 0.01) ? _component.DefaultMachiningTime.ToString() : null,
            nameof(AssemblyTime) =>
                !_component.IsUserComponent && _component.AssemblyTime != _component.DefaultAssemblyTime ? _component.DefaultAssemblyTime.ToString() : null,
            nameof(Code) =>
                _component.CustomCode != null && _component.CustomCode != _component.DefaultCode ? _component.DefaultCode : null,
            nameof(Description) =>
                _component.CustomDescription != null && _component.CustomDescription != _component.DefaultDescription ? _component.DefaultDescription : null,
            _ =>
                null
        };

    /// <summary>
    /// Also true when either value is NaN, since NaN &lt; tolerance is false. Example: 1.0 and
    /// 1.005 differ by 0.005, so the result is false.
    /// </summary>
    private static bool NotEqualWithTolerance(double value1, double value2, double tolerance = 0.01) =>
        !(Math.Abs(value1 - value2) < tolerance);

    /// <summary>
    /// Numeric overrides count only when greater than zero, so an override of 0 reads as no
    /// override. For ShowInSelectionLists the result is true when the custom flag is set, whether
    /// true or false, and false only when it is null.
    /// </summary>
    public bool HasUserOverridesFor(string propertyName) =>
        propertyName switch
        {
            nameof(Code) => _component.CustomCode != null,
            nameof(Description) => _component.CustomDescription != null,
            nameof(ToolShape) => _component.CustomToolShape != null,
            nameof(Drillings) => _component.CustomDrillings != null,
            nameof(ParentSnapping) => _component.CustomParentSnapping != null,
            nameof(MachiningTime) => _component.CustomMachiningTime is > 0,
            nameof(AssemblyTime) => _component.CustomAssemblyTime is > 0,
            nameof(BasePrice) => _component.CustomBasePrice is > 0,
            nameof(BasePriceSurcharge) => _component.CustomBasePriceSurcharge is > 0,
            nameof(ShowInSelectionLists) => _component.CustomShowInSelectionLists != null,
            nameof(FastenerComponent) => _component.CustomFastenerComponent != null,

            _ => false
        };

    public string Code
    {
        // The custom code wins; when it is absent the getter falls back to Code, while the setter
        // compares against DefaultCode.
        get => _component.CustomCode ?? _component.Code;
        // The value is uppercased and its spaces removed before comparison and validation, so "ab
        // 12" is stored and checked as "AB12".
        set => SetComponentPropertyWithOverride(c => c.DefaultCode, c => c.CustomCode, value.ToUpper().Replace(" ", ""));
    }

    public string? Description
    {
        get => _component.CustomDescription ?? _component.Description;
        set => SetComponentPropertyWithOverride(c => c.DefaultDescription, c => c.CustomDescription, value);
    }

    public ToolShape? ToolShape
    {
        get => _component.CustomToolShape ?? _component.ToolShape;
        // Private so that outside callers go through SetToolShape or RevertToolShape.
        private set => SetComponentPropertyWithOverride(c => c.ToolShape, c => c.CustomToolShape, value);
    }

    /// <summary>
    /// forceAdminState decides for this one write whether the default or the custom field is
    /// written; null keeps the current mode. Example: on a non-admin store, SetToolShape(shape,
    /// true) writes ToolShape itself.
    /// </summary>
    public void SetToolShape(ToolShape? toolShape, bool? forceAdminState = null)
    {
        var currentState = _isCurrentInstanceAdmin;
        _isCurrentInstanceAdmin = forceAdminState ?? _isCurrentInstanceAdmin;
        ToolShape = toolShape;
        _isCurrentInstanceAdmin = currentState;
    }

    public List<Drilling>? Drillings
    {
        // An empty default list reads as null, so the editor sees "no drillings" in both cases.
        get =>
            _component.CustomDrillings ?? (_component.Drillings?.Count == 0 ? null : _component.Drillings);
        // Two null lists count as equal. A non-null new list counts as equal only when the current
        // list passes IsUsable and SequenceEqual matches its elements in order; a null current
        // list against a non-null new one is a change.
        private set =>
            SetComponentPropertyWithOverride(c => c.Drillings, c => c.CustomDrillings, value, (currentValues, newValues) =>
                currentValues == null && newValues == null ||
                currentValues.IsUsable() && newValues != null && currentValues.SequenceEqual(newValues));
    }

    /// <summary>
    /// Same temporary admin swap as SetToolShape, applied to the drilling list.
    /// </summary>
    public void SetDrillings(List<Drilling>? drillings, bool? forceAdminState = null)
    {
        var currentState = _isCurrentInstanceAdmin;
        _isCurrentInstanceAdmin = forceAdminState ?? _isCurrentInstanceAdmin;
        Drillings = drillings;
        _isCurrentInstanceAdmin = currentState;
    }

    public ParentSnapping? ParentSnapping
    {
        get => _component.CustomParentSnapping ?? _component.ParentSnapping;
        private set => SetComponentPropertyWithOverride(c => c.ParentSnapping, c => c.CustomParentSnapping, value);
    }

    /// <summary>
    /// Same temporary admin swap as SetToolShape, applied to parent snapping.
    /// </summary>
    public void SetParentSnapping(ParentSnapping? parentSnapping, bool? forceAdminState = null)
    {
        var currentState = _isCurrentInstanceAdmin;
        _isCurrentInstanceAdmin = forceAdminState ?? _isCurrentInstanceAdmin;
        ParentSnapping = parentSnapping;
        _isCurrentInstanceAdmin = currentState;
    }

    public string? CustomCode
    {
        get => _component.CustomCode;
        // Writes the custom field directly, skipping the admin/default logic that the Code setter
        // applies.
        set => SetComponentProperty(c => c.CustomCode, value);
    }

    public string? CustomRoutingLayer
    {
        get => _component.CustomRoutingLayer;
        set => SetComponentProperty(c => c.CustomRoutingLayer, value);
    }

    public string? CustomToolShapeLayer
    {
        get => _component.CustomToolShapeLayer;
        set => SetComponentProperty(c => c.CustomToolShapeLayer, value);
    }

    public string? CustomDrillingLayer
    {
        get => _component.CustomDrillingLayer;
        set => SetComponentProperty(c => c.CustomDrillingLayer, value);
    }

    public string? Keywords
    {
        get => _component.CustomKeywords;
        // Collapses each run of two or more spaces to one space, so "a   b" becomes "a b"; single
        // leading and trailing spaces are kept here and trimmed only on export.
        set => SetComponentProperty(c => c.CustomKeywords, value != null ? RemoveMultipleSpacesRegex().Replace(value, " ") : null);
    }

    public bool ExecuteDrillings
    {
        // The getter reads ExecuteDrillings, while the setter writes DefaultExecuteDrillings or
        // CustomExecuteDrillings.
        get => _component.ExecuteDrillings;
        set => SetComponentPropertyWithOverride(c => c.DefaultExecuteDrillings, c => c.CustomExecuteDrillings, value);
    }

    /// <summary>
    /// Getter will return the overriden value, even if  it's the same as it's default value.
    /// CustomFastenerComponent will contain a reference value only if it's different from the FastenerComponent reference.
    /// </summary>
    public Component? FastenerComponent
    {
        get => _component.CustomFastenerComponent ?? _component.FastenerComponent;
        // Compares by ComponentId, so a different instance of the same fastener counts as no
        // change.
        set => SetComponentPropertyWithOverride(c => c.FastenerComponent, c => c.CustomFastenerComponent, value, (x, y) => x?.ComponentId == y?.ComponentId);
    }

    public double MachiningTime
    {
        // The setter compares doubles exactly, unlike the 0.01 tolerance used by the watermark.
        get => _component.CustomMachiningTime ?? _component.DefaultMachiningTime;
        set => SetComponentPropertyWithOverride(c => c.DefaultMachiningTime, c => c.CustomMachiningTime, value);
    }

    public double AssemblyTime
    {
        get => _component.CustomAssemblyTime ?? _component.DefaultAssemblyTime;
        set => SetComponentPropertyWithOverride(c => c.DefaultAssemblyTime, c => c.CustomAssemblyTime, value);
    }

    public double BasePrice
    {
        get => _component.CustomBasePrice ?? _component.DefaultBasePrice;
        set => SetComponentPropertyWithOverride(c => c.DefaultBasePrice, c => c.CustomBasePrice, value);
    }

    public double BasePriceSurcharge
    {
        // There is no default surcharge: an unset value reads 0, and it is exported only when
        // greater than 0.
        get => _component.CustomBasePriceSurcharge ?? 0;
        set => SetComponentProperty(c => c.CustomBasePriceSurcharge, value);
    }

    public bool ShowInSelectionLists
    {
        // The default for this flag is the component's IsTransactable value.
        get => _component.CustomShowInSelectionLists ?? _component.IsTransactable;
        set => SetComponentPropertyWithOverride(c => c.IsTransactable, c => c.CustomShowInSelectionLists, value);
    }

    public Category Category
    {
        get => _component.Category;
        set => SetComponentProperty(c => c.Category, value);
    }

    public Category? SubCategory
    {
        get => _component.SubCategory;
        set => SetComponentProperty(c => c.SubCategory, value);
    }

    public bool Deletable
    {
        get => _component.Deletable;
        set => SetComponentProperty(c => c.Deletable, value);
    }

    public bool Movable
    {
        get => _component.Movable;
        set => SetComponentProperty(c => c.Movable, value);
    }

    public bool Rotatable
    {
        get => _component.Rotatable;
        set => SetComponentProperty(c => c.Rotatable, value);
    }

    public string AdditionalPropertiesString
    {
        // Round-trips through JSON text: the getter serializes with indentation and the setter
        // parses with ToProps before storing.
        get => _component.AdditionalProperties.ToIndentedJsonString();
        set => SetComponentProperty(c => c.AdditionalProperties, value.ToProps());
    }

    public bool Active
    {
        get => _component.Active;
        set => SetComponentProperty(c => c.Active, value);
    }

    public bool IsUserComponent => _component.IsUserComponent;

    public bool IsFastener => _component.CategoryType == ComponentCategory.Fasteners;

    /// <summary>
    /// Validation runs before the equality check, so errors refresh even when the value is
    /// unchanged. CallerMemberName supplies the property name, so callers outside a setter must
    /// pass it, as the Revert methods do, or validation throws.
    /// </summary>
    private void SetComponentProperty<TValue>(Expression<Func<Component, TValue>> componentProperty, TValue value,
        Func<TValue, TValue, bool>? customValueComparer = null,
        [CallerMemberName] string? callerPropertyName = null)
    {
        ValidatePropertyValue(value, callerPropertyName);

        if (NewValueEqualsCurrentValue(componentProperty, value, customValueComparer))
        {
            return;
        }

        _component.SetPropertyValue(componentProperty, value);
        RaisePropertyChanged(callerPropertyName);
    }

    /// <summary>
    /// Example for a non-admin with DefaultBasePrice 10: setting 12 stores CustomBasePrice 12 and
    /// the watermark becomes "10". Setting 10 afterwards clears the custom field and raises only
    /// the watermark notification. An admin write changes the default field and leaves any existing
    /// custom value in place, which the getters still prefer.
    /// </summary>
    private void SetComponentPropertyWithOverride<TValue>(
        Expression<Func<Component, TValue>> defaultProperty,
        Expression<Func<Component, TValue>> overrideProperty,
        TValue value,
        Func<TValue, TValue, bool>? customValueComparer = null,
        [CallerMemberName] string? propertyName = null)
    {
        ValidatePropertyValue(value, propertyName);

        // prevent user to change the default value for a default component
        if (_component.IsUserComponent)
        {
            // For user components the comparison is against the override, and the default field
            // and watermark are never touched.
            if (NewValueEqualsCurrentValue(overrideProperty, value, customValueComparer))
            {
                return;
            }

            _component.SetPropertyValue(overrideProperty, value);

            RaisePropertyChanged(propertyName);
        }
        else
        {
            // clear the override prop value if the new value is equal to the default value.
            if (NewValueEqualsCurrentValue(defaultProperty, value, customValueComparer))
            {
                // Clears the override with default(TValue). Only the watermark is notified here,
                // not the property itself.
                _component.SetPropertyValue(overrideProperty, default(TValue));
                RaisePropertyChanged("Default" + propertyName + "Watermark");
                return;
            }

            // the Admin changes the default value
            if (_isCurrentInstanceAdmin)
            {
                _component.SetPropertyValue(defaultProperty, value);
            }

            // if normal user changes a value we assign it to the override property
            // so the underlying defaultComponent will not be affected.
            // The user gets to read/write the overridden property only.
            if (!_isCurrentInstanceAdmin)
            {
                _component.SetPropertyValue(overrideProperty, value);
            }

            RaisePropertyChanged(propertyName);
            RaisePropertyChanged("Default" + propertyName + "Watermark");
            // With a null value the rules read the property's current value, so this second pass
            // checks the state after the write rather than before it.
            ValidatePropertyValue(value, propertyName);
        }
    }

    private bool NewValueEqualsCurrentValue<TValue>(
        Expression<Func<Component, TValue>> property,
        TValue value,
        Func<TValue, TValue, bool>? customValueComparer = null)
    {
        // GetPropertyValue reads through the same expression that the setters write through.
        // Without a comparer, EqualityComparer.Default applies: reference equality for lists and
        // exact equality for doubles.
        var currentValue = _component.GetPropertyValue(property);
        return customValueComparer == null
            ? EqualityComparer<TValue>.Default.Equals(currentValue, value)
            : customValueComparer(currentValue, value);
    }

    /// <summary>
    /// Warning: WPF sometimes gives us 'runnning' objects like a ComboBox's SelectedValue, so don't expose this externally
    /// </summary>
    internal Component GetUnderlyingComponent()
    {
        // FastenerCode follows the default FastenerComponent, not the custom one.
        if (_component.FastenerComponent != null)
        {
            _component.FastenerCode = _component.FastenerComponent.Code;
        }

        // Ensure only spaces produce a null
        if (_component.CustomKeywords.IsNotUsable())
        {
            _component.CustomKeywords = null;
        }

        // The live instance is returned, so later edits through this store or by the caller affect
        // both.
        return _component;
    }

    /// <summary>
    /// Writes null straight to the custom field, bypassing the admin mode. The explicit name makes
    /// the notification reach ParentSnapping.
    /// </summary>
    public void RevertParentSnapping() =>
        SetComponentProperty(c => c.CustomParentSnapping, null, callerPropertyName: nameof(ParentSnapping));

    public void RevertDrillings() =>
        SetComponentProperty(c => c.CustomDrillings, null, callerPropertyName: nameof(Drillings));

    public void RevertToolShape() =>
        SetComponentProperty(c => c.CustomToolShape, null, callerPropertyName: nameof(ToolShape));

    /// <summary>
    /// Code, description and keywords are trimmed, and blank keywords become null. A surcharge of 0
    /// or less exports as null, and the fastener is exported by its Code only.
    /// </summary>
    public ComponentPropertyOverrides GetUserPropertyOverrides() =>
        new()
        {
            ComponentCode = _component.CustomCode?.Trim(),
            ComponentDescription = _component.CustomDescription?.Trim(),
            ComponentId = _component.ComponentId,
            Drillings = _component.CustomDrillings,
            ToolShape = _component.CustomToolShape,
            ParentSnapping = _component.CustomParentSnapping,
            BasePrice = _component.CustomBasePrice,
            BasePriceSurcharge = _component.CustomBasePriceSurcharge is > 0 ? _component.CustomBasePriceSurcharge : null,
            MachiningTime = _component.CustomMachiningTime,
            AssemblyTime = _component.CustomAssemblyTime,
            ShowInSelectionLists = _component.CustomShowInSelectionLists,
            DrillingLayer = _component.CustomDrillingLayer,
            ToolShapeLayer = _component.CustomToolShapeLayer,
            RoutingLayer = _component.CustomRoutingLayer,
            ExecuteDrillings = _component.CustomExecuteDrillings,
            FastenerCode = _component.CustomFastenerComponent?.Code,
            Keywords = _component.CustomKeywords.IsUsable()
                ? _component.CustomKeywords.Trim()
                : null
        };

    /// <summary>
    /// Uses the effective, override-aware values for Code, Title and ShowInSelectionLists. A
    /// missing thumbnail becomes an empty byte array.
    /// </summary>
    public ComponentSavedEventArgs ToEventArgs(ComponentChangedReason reason) =>
        new()
        {
            ChangedReason = reason,
            Id = Id,
            Code = Code,
            Title = Description,
            Thumb = Thumb?.Content ?? [],
            Active = Active,
            SubCategory = _component.SubCategoryType,
            Category = _component.CategoryType,
            Operation3D = Operation3D,
            ShowInSelectionLists = ShowInSelectionLists,
            IsUserComponent = IsUserComponent,
            ComponentId = ComponentId,
            Keywords = Keywords
        };

    /// <summary>
    /// Properties without rules are left alone and raise no ErrorsChanged. For ruled properties the
    /// old entry is removed first, so a passing value clears earlier errors. ErrorsChanged fires
    /// whether or not errors remain, and null validators are skipped.
    /// </summary>
    private void ValidatePropertyValue<T>(T newValue, string? propertyName)
    {
        if (string.IsNullOrWhiteSpace(propertyName))
        {
            throw new ArgumentNullException(nameof(propertyName));
        }

        if (_validationRules.TryGetValue(propertyName, out var propertyValidators))
        {
            _errors.TryRemove(propertyName, out _);

            var errors = new List<string>();
            foreach (var validator in propertyValidators)
            {
                errors.AddRange(validator?.Invoke(newValue) ?? []);
            }

            if (errors.IsUsable())
            {
                _errors[propertyName] = errors;
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A null or blank name returns an empty sequence, so no entity-level errors are reported.
    /// </summary>
    public IEnumerable GetErrors(string? propertyName) =>
        string.IsNullOrWhiteSpace(propertyName)
            ? Enumerable.Empty<string>()
            : _errors.TryGetValue(propertyName, out var validationErrors)
                ? validationErrors
                : [];

    public bool HasErrors => !_errors.IsEmpty;


    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

    /// <summary>
    /// Matches only space characters; tabs and other whitespace are left as they are.
    /// </summary>
    [GeneratedRegex(" {2,}")]
    private static partial Regex RemoveMultipleSpacesRegex();
}
