using System;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// View model for numeric inputs.
/// </summary>
public class NumberInputViewModel : InputViewModelBase<double>
{
    private double _maxValue;
    private double _minValue;
    private string? _toolTip;

    /// <param name="menuItem">MenuItem model</param>
    public NumberInputViewModel(NumericMenuItem menuItem) : base(menuItem)
    {
        // Limits are stored in metric; the tooltip converts them to the current unit system.
        MaxValue = menuItem.MaxValue;
        MinValue = menuItem.MinValue;
        
        UpdateTooltip();
    }

    /// <summary>
    /// Maximum allowed value.
    /// </summary>
    public double MaxValue
    {
        get => _maxValue;
        set => SetProperty(ref _maxValue, value);
    }

    /// <summary>
    /// Minimum allowed value.
    /// </summary>
    public double MinValue
    {
        get => _minValue;
        set => SetProperty(ref _minValue, value);
    }

    /// <summary>
    /// Min and Max values converted to current screen units.
    /// </summary>
    public string? ToolTip
    {
        get => _toolTip;
        set => SetProperty(ref _toolTip, value);
    }
    
    /// <summary>
    /// Value for the given input menu item.
    /// </summary>
    public override double Value
    {
        get => _value;
        set
        {
            // Changes smaller than 0.0001 are ignored, which also stops rebinding loops from float
            // noise.
            if (Math.Abs(_value - value) > 0.0001)
            {
                // Validate the max and min values set.
                SetErrors(nameof(Value), [ValidateMinMax(value)]);

                // Only set the parameter if it passes max and min value checks;
                // Otherwise, set it but don't validate.
                if (!HasErrors)
                {
                    // Only a value inside the limits is pushed through to the parameter; an
                    // out-of-range value is shown but not applied.
                    UpdateParameterValue(ref _value, value);
                }
                else
                {
                    SetProperty(ref _value, value);
                }

                UpdateTooltip();
            }
        }
    }

    /// <summary>
    /// Additional property refresh when the menu item is patched with new properties.
    /// </summary>
    /// <param name="menuItem"></param>
    protected override void PatchProperties(IMenuItem menuItem)
    {
        if (menuItem is NumericMenuItem model)
        {
            MaxValue = model.MaxValue;
            MinValue = model.MinValue;
        }

        // New limits may make the current value invalid or valid again, so it is checked again and
        // re-announced.
        SetErrors(nameof(Value), [ValidateMinMax(this.Value)]);
        RaisePropertyChanged(nameof(Value));
        UpdateTooltip();
    }
    
    /// <summary>
    /// Returns formatted min and max values with units for form validation.
    /// </summary>
    /// <returns></returns>
    private (string min, string max) GetMinMaxWithUnits()
    {
        IUnit unitSet = UnitSets.Length;
        var unit = unitSet.GetAbbreviation(UnitSystem);
        var max = unitSet.FromMetric(MaxValue, UnitSystem);
        var min = unitSet.FromMetric(MinValue, UnitSystem);

        return ($"{min} {unit}", $"{max} {unit}");
    }

    /// <summary>
    /// Validates that the provided value falls within the specified range.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <returns>Returns an empty string if valid, or a descriptive error message if invalid.</returns>
    private string ValidateMinMax(double value)
    {
        // Format the display values using the domain's conversion method
        var (min, max) = GetMinMaxWithUnits();
        
        // A MaxValue of zero or less means no upper limit; for example with MaxValue 0, a value of
        // 5000 passes.
        if (MaxValue > 0 && value > MaxValue)
        {
            return $"RangeValue cannot be larger than {max}";
        }

        if (value < MinValue)
        {
            return $"RangeValue cannot be smaller than {min}";
        }
        
        // An empty message is passed to SetErrors to mean the value is valid.
        return "";
    }

    /// <summary>
    /// Updates the tooltip to show allowed ranges.
    /// </summary>
    private void UpdateTooltip()
    {
        var (min, max) = GetMinMaxWithUnits();
        ToolTip = $"Please enter a value between {min} and {max}";
    }
}
