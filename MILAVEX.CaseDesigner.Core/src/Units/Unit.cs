/*
 * Describes a measurement unit by its metric and imperial abbreviations, a kind and a factor from
 * metric. Instances come only from the three factory methods, which differ only in the
 * RelativeUnitType they assign.
 */
using System.Runtime.CompilerServices;

namespace MILAVEX.CaseDesigner.Core.Units;

internal class Unit : IUnit
{
    /// <summary>
    /// Private, so every unit is built through a factory that sets its RelativeUnitType.
    /// </summary>
    private Unit(string metricAbbreviation,
        string imperialAbbreviation,
        RelativeUnitType relativeUnitType,
        double fromMetricsConversionFactor,
        string name)
    {
        RelativeUnitType = relativeUnitType;
        FromMetricsConversionFactor = fromMetricsConversionFactor;
        MetricAbbreviation = metricAbbreviation;
        ImperialAbbreviation = imperialAbbreviation;
        Name = name;
    }

    public RelativeUnitType RelativeUnitType { get; }
    /// <summary>
    /// The factor is stored unchanged; this type does no conversion itself.
    /// </summary>
    public double FromMetricsConversionFactor { get; }
    public string MetricAbbreviation { get; }
    public string ImperialAbbreviation { get; }
    public string Name { get; }


    /// <summary>
    /// Unless it is passed explicitly, Name defaults through CallerMemberName to the name of the
    /// calling member, such as a static property that declares the unit.
    /// </summary>
    internal static Unit CreateRelativeLength(string metricAbbreviation,
        string imperialAbbreviation,
        double fromMetricsConversionFactor,
        [CallerMemberName] string name = "")
    {
        return new Unit(metricAbbreviation, imperialAbbreviation, RelativeUnitType.Length, fromMetricsConversionFactor, name);
    }

    internal static Unit CreateRelativeArea(string metricAbbreviation,
        string imperialAbbreviation,
        double fromMetricsConversionFactor,
        [CallerMemberName] string name = "")
    {
        return new Unit(metricAbbreviation, imperialAbbreviation, RelativeUnitType.Area, fromMetricsConversionFactor, name);
    }

    internal static Unit CreateSingular(string metricAbbreviation,
        string imperialAbbreviation,
        double fromMetricsConversionFactor,
        [CallerMemberName] string name = "")
    {
        return new Unit(metricAbbreviation, imperialAbbreviation, RelativeUnitType.Single, fromMetricsConversionFactor, name);
    }
}
