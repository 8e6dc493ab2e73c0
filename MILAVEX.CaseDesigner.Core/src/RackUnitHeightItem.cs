/*
 * Builds a display item for a height given in rack units plus extra millimetres. RangeValue is
 * always the rounded metric height, and Title shows the height in the chosen unit system.
 */
using MILAVEX.CaseDesigner.Core.Units;
using UnitSets = MILAVEX.CaseDesigner.Core.Units.UnitSets;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// One rack unit = 44.45 mm.
/// https://en.wikipedia.org/wiki/Rack_unit
/// </summary>
public class RackUnitHeightItem
{
    private readonly string _rackUnitDisplay = "U";

    public RackUnitHeightItem(
        double rackUnitValue, 
        UnitSystem unitSystem, 
        double additionalSpace,
        string? rackUnitDisplay = null)
    {
        rackUnitDisplay ??= _rackUnitDisplay;

        RackUnitValue = rackUnitValue;
        
        // Example: 2 units plus 5 mm gives 93.9 mm, so RangeValue is 93.9 and the metric Title is
        // "93.9 (2U)".
        var mmValue = 44.45 * rackUnitValue + additionalSpace;

        // Any unit system other than Metric or Imperial throws.
        var displayValue = unitSystem switch
        {
            UnitSystem.Metric => System.Math.Round(mmValue, 2),
            UnitSystem.Imperial => UnitSets.Length.ToImperial(mmValue),
            _ => throw new ArgumentOutOfRangeException(nameof(unitSystem), unitSystem, null)
        };

        RangeValue = System.Math.Round(mmValue, 2);
        Title = FormattableString.Invariant($"{displayValue} ({rackUnitValue}{rackUnitDisplay})");
    }

    public double RackUnitValue { get; }
    public double RangeValue { get; }
    public string Title { get; }
}
