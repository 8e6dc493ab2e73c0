/*
 * Describes a unit by its relative type, a factor for converting from metric, and its metric and
 * imperial abbreviations.
 */
namespace MILAVEX.CaseDesigner.Core.Units;

public interface IUnit
{
    RelativeUnitType RelativeUnitType { get; }
    double FromMetricsConversionFactor { get; }
    string MetricAbbreviation { get; }
    string ImperialAbbreviation { get; }
    string Name { get; }
}
