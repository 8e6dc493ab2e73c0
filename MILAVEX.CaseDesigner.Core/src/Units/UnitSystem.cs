/*
 * Selects metric or imperial units; SI equals Metric, while English, Standard and US equal
 * Imperial.
 */
namespace MILAVEX.CaseDesigner.Core.Units;

public enum UnitSystem
{
    Metric,
    Imperial,
    SI = Metric,
    English = Imperial,
    Standard = Imperial,
    US = Imperial
}
