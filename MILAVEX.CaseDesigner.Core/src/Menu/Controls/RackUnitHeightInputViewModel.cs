using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// View model providing the bindings to the interface.
/// </summary>
public class RackUnitHeightInputViewModel : InputViewModelBase<double>
{
    private readonly double _minValue;
    private readonly double _maxValue;
    private readonly double _minRange;
    private readonly double _maxRange;
    private readonly bool _addAdditionalBottomSpace;
    private readonly bool _addAdditionalTopSpace;

    private string _text = string.Empty;
    private string? _toolTip;

    private readonly ConstructionSettings? _constructionSettings;

    /// <summary>
    /// Model containing a text representation of a rack unit mm value.
    /// </summary>
    public ObservableCollection<RackUnitHeightItem> LookupItems { get; } = new();
    
    public RackUnitHeightInputViewModel(RackUnitHeightMenuItem menuItem) : base(menuItem)
    {
        // Construction settings are optional; without them no extra rack space is added to the
        // lookup items.
        var settings = ContainerLocator.Container.Resolve<IEnumerable<ISettings>>();
        _constructionSettings = settings?.GetByTypeOrDefault<ConstructionSettings>();

        Enabled = menuItem.Enabled;
        Visible = menuItem.Visible;
        _minValue = menuItem.MinValue;
        _maxValue = menuItem.MaxValue;
        _maxRange = menuItem.MaxRangeValue;
        _minRange = menuItem.MinRangeValue;
        _addAdditionalTopSpace = menuItem.AddAdditionalTopSpace;
        _addAdditionalBottomSpace = menuItem.AddAdditionalBottomSpace;
        
        // Lookup items must exist before the text is set, because the text is looked up among
        // them.
        CreateLookupItems();
        UpdateTooltip();
        SetTextFromValue(Value);
    }

    /// <summary>
    /// Numbers box value that contains the ViewModel's value
    /// </summary>
    public override double Value
    {
        get => _value;  
        // Setting Value goes through the text so the displayed label and the number stay in step.
        set => SetTextFromValue(value);
    }
    
    public string Text
    {
        get => _text;
        set => SetValueFromText(value);
    }
    
    /// <summary>
    /// Min and Max values converted to current screen units.
    /// </summary>
    public string? ToolTip
    {
        get => _toolTip;
        set => SetProperty(ref _toolTip, value);
    }

    private void SetTextFromValue(double newValue)
    {
        // Attempt to find range item, first by exact value, if not, display range value in mm.
        TryFindRangeItem(newValue, out _text);
        RaisePropertyChanged(nameof(Text));
        
        // Set property value (double)
        UpdateParameterValue(ref _value, newValue, nameof(SetTextFromValue));
    }

    private void SetValueFromText(string newValue)
    {
        _text = newValue;
        RaisePropertyChanged(nameof(Text));
        
        TryParseNormalizedDouble(newValue, out double? parsedMmValue);
        // Typed text is in the user's units and is converted to millimetres before checking the
        // limits.
        if (parsedMmValue.HasValue) parsedMmValue = UnitSets.Length.AsMetric(parsedMmValue.Value, UnitSystem);
        
        SetErrors(nameof(Text), [ValidateMinMax(parsedMmValue)]);
        // Invalid text leaves the stored value unchanged while the typed text stays visible with
        // its error.
        if (!HasErrors) Value = parsedMmValue!.Value;
    }

    private static void TryParseNormalizedDouble(string input, out double? result)
    {
        result = null;
        if (double.TryParse(GetNormalizedNumberString(input), NumberStyles.Number, CultureInfo.InvariantCulture, out var parsed))
        {
            result = parsed;
        }
    }
    
    private (string min, string max) GetMinMaxWithUnits()
    {
        IUnit unitSet = UnitSets.Length;
        var unit = unitSet.GetAbbreviation(UnitSystem);
        var max = unitSet.FromMetric(_maxValue, UnitSystem);
        var min = unitSet.FromMetric(_minValue, UnitSystem);

        return ($"{min} {unit}", $"{max} {unit}");
    }

    /// <summary>
    /// Validates that the provided value falls within the specified range.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <returns>Returns an empty string if valid, or a descriptive error message if invalid.</returns>
    private string ValidateMinMax(double? value)
    {
        // Up front verify that the double is valid
        
        if (value == null) return "This is not a valid numeric value";

        // Format the display values using the domain's conversion method
        var (min, max) = GetMinMaxWithUnits();
        
        // A maximum of zero or less means no upper limit, as in the number input.
        if (this._maxValue > 0 && value > this._maxValue)
        {
            return $"RangeValue cannot be larger than {max}";
        }

        if (value < this._minValue)
        {
            return $"RangeValue cannot be smaller than {min}";
        }
        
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
    
    /// <summary>
    /// Returns a formatted number from user text entry so parsing into the a number can succeed.
    /// Keeps digits up to the first ( or [ or {, replacing commas and underscores with decimal for European support
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    private static string GetNormalizedNumberString(string input)
    {
        if (string.IsNullOrWhiteSpace(input))
            return string.Empty;

        // First pass
        var sb = new StringBuilder(input.Length);
        
        foreach (char c in input)
        {
            if (char.IsDigit(c)) sb.Append(c);
            else if (c is ',' or '.' or '_') sb.Append('.');
            else if (c is '(' or '[' or '{') break;
        }

        // Empty string, non-numeric input, it's the consumer's fault
        if (sb.Length == 0)
            return string.Empty;

        // Second pass, build an output string keeping only the last decimal separator,
        // so '1.999.99' becomes '1999.99'
        var result = new StringBuilder(sb.Length);
        var decimalEncountered = false;

        // Walks backwards so only the last separator is kept; "1,999.99" becomes "1.999.99" and
        // then "1999.99".
        for (var i = sb.Length - 1; i >= 0; i--)
        {
            var c = sb[i];
            if (char.IsDigit(c)) result.Insert(0, c);
            else if (c == '.' && !decimalEncountered)
            {
                result.Insert(0, '.');
                decimalEncountered = true;
            }
        }

        return result.ToString();
    }
    
    private bool TryFindRangeItem(double mmValue, out string foundValue)
    {
        string? matchingItem = LookupItems
            .FirstOrDefault(li => li.RangeValue == mmValue)?
            .Title.ToString(CultureInfo.InvariantCulture);

        // default
        var inUnits = UnitSets.Length
            .FromMetric(mmValue, UnitSystem)
            .ToString("0.0#", CultureInfo.InvariantCulture);
        
        foundValue = matchingItem ?? inUnits;
        return matchingItem is not null;
    }
    
    /// <summary>
    /// Create framed selections of rack unit ranges using the min and max rank as specified in the
    /// menu both inclusive
    /// </summary>
    private void CreateLookupItems()
    {
        // Extra space is added once for the top and once for the bottom, so both flags double it.
        var additionalSpacePerRack = this._constructionSettings?.AdditionalTopBottomRackSpace ?? 0;
        var addSpace = (this._addAdditionalTopSpace ? additionalSpacePerRack : 0)
            + (this._addAdditionalBottomSpace ? additionalSpacePerRack : 0);
        
        this.LookupItems.Clear();
        // Both ends are included; a range of 1 to 4 gives four items, 1U to 4U.
        for (double i = _minRange; i <= _maxRange; i++)
        {
            this.LookupItems.Add(new RackUnitHeightItem(i, this.UnitSystem, addSpace, "U"));
        }
    }
    
    /// <summary>
    /// Clean up any displayed text if using a combo box that has been unselected 
    /// and which may contain text from the combo box.
    /// </summary>
    public void CleanupDisplayedText()
    {
        if (!TryFindRangeItem(this.Value, out string? resultValue))
        {
            // Text is cleared and then set again so a combo box that already shows the same string
            // still refreshes.
            _text = "";
            RaisePropertyChanged(nameof(Text));
            _text = resultValue;
            RaisePropertyChanged(nameof(Text));
            SetErrors(nameof(Text), [ValidateMinMax(this.Value)]);
        }
    }
}
