/*
 * Range validator whose bounds are given in metric but are compared and reported in the current
 * unit system.
 */
using MILAVEX.CaseDesigner.Models;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Core.Units;

[AttributeUsage(AttributeTargets.Property)]
public class UnitRangeAttribute : ValidationAttribute
{
    private readonly double _minimum;
    private readonly double _maximum;
    /// <summary>
    /// Read from the container once per attribute instance; a later change of the unit setting does
    /// not reach an existing instance.
    /// </summary>
    private readonly UnitSystem _unitSystem = UnitSystemProvider.FromDiContainer;

    public UnitRangeAttribute(double minimum, double maximum)
    {
        _minimum = minimum;
        _maximum = maximum;
        // Bounds and abbreviation are baked into the message here, leaving only {0} for the
        // property name.
        ErrorMessage = $"Input for {{0}} is expected to be a value between {Minimum}{Abbrev} and {Maximum}{Abbrev}";
    }

    public double Minimum => UnitSets.Length.FromMetric(_minimum, _unitSystem);
    public double Maximum => UnitSets.Length.FromMetric(_maximum, _unitSystem);
    public string Abbrev => UnitSets.Length.GetAbbreviation(_unitSystem);

    public override bool IsValid(object? value)
    {
        // A non-double value throws instead of failing validation, so the attribute fits only
        // double properties.
        if (value is not double input)
        {
            throw new ArgumentException("Value must be a double");
        }

        // Input and bounds go through the same conversion, so an imperial check matches the metric
        // one apart from three-decimal rounding at the edges.
        double input2 = UnitSets.Length.FromMetric(input, _unitSystem);

        return input2 >= Minimum && input2 <= Maximum;
    }

    public override string FormatErrorMessage(string name)
    {
        return string.Format(ErrorMessageString, name, Minimum, Maximum, Abbrev);
    }
}
