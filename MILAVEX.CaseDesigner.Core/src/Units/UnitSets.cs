/*
 * Builds the unit groups used for conversion and display. Each group holds a single unit, a
 * per-length unit and a per-area unit, and each unit has metric and imperial abbreviations plus a
 * factor. The quantity groups are created once when the type initializes. The pricing group alone
 * is rebuilt whenever CurrencySymbol is set. The shortcut properties read their group on every
 * access.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Units;

public static class UnitSets
{
    /// <summary>
    /// Every factor multiplies a metric value to get its imperial value.
    /// </summary>
    private const double InConversionFactor = 0.0393700787d; // 1 / 25.4
    private const double LbsConversionFactor = 2.2046d; // 1 * 2.2046
    private const double FtConversionFactor = 3.2808399d; // 1 / 0.3048
    private const double Ft2ConversionFactor = 10.7639104d; // 1 / 0.09290304
    private static string _currencySymbol = "€";

    public static string CurrencySymbol
    {
        get => _currencySymbol;
        set
        {
            _currencySymbol = value;
            // The pricing units embed the symbol, so changing it must rebuild the group.
            RelativePricing = CreateRelativePricingUnitGroup();
        }
    }

    /// <summary>
    /// Per-length and per-area factors divide the mass factor by the foot or square-foot factor,
    /// for example 10 kg/m × (2.2046 / 3.2808399) gives 6.72 lbs/ft after rounding.
    /// </summary>
    public static IUnitGroup RelativeWeight { get; } = new UnitGroup(
            Unit.CreateSingular("kg", "lbs", LbsConversionFactor, nameof(RelativeWeight)),
            Unit.CreateRelativeLength("kg/m", "lbs/ft", LbsConversionFactor/FtConversionFactor, nameof(RelativeWeight)),
            Unit.CreateRelativeArea("kg/m²", "lbs/ft²", LbsConversionFactor/Ft2ConversionFactor, nameof(RelativeWeight)));

    public static IUnitGroup RelativeLength { get; } = new UnitGroup(
            Unit.CreateSingular("mm", "in", InConversionFactor, nameof(RelativeLength)),
            Unit.CreateRelativeLength("m", "ft", FtConversionFactor, nameof(RelativeLength)),
            Unit.CreateRelativeArea("m²", "ft²", Ft2ConversionFactor, nameof(RelativeLength)));

    /// <summary>
    /// Length (mm/in) and Area (m²/ft²) both come from RelativeLength, and Length is the unit that
    /// Size conversions use for every axis.
    /// </summary>
    public static IUnit Length => RelativeLength.Single;
    public static IUnit Area => RelativeLength.AreaBased;

    public static IUnit Weight => RelativeWeight.Single;

    /// <summary>
    /// The single unit converts with factor 1, and a per-metre rate multiplies by 1 /
    /// FtConversionFactor, so 10 min/m becomes 3.048 min/ft.
    /// </summary>
    public static IUnitGroup RelativeDuration { get; } = new UnitGroup(Unit.CreateSingular("min", "min", 1, nameof(RelativeDuration)),
            Unit.CreateRelativeLength("min/m", "min/ft", 1.0 / FtConversionFactor, nameof(RelativeDuration)),
            Unit.CreateRelativeArea("min/m²", "min/ft²", 1.0 / Ft2ConversionFactor, nameof(RelativeDuration)));

    public static IUnit Duration => RelativeDuration.Single;

    public static IUnitGroup RelativeAmount { get; } = new UnitGroup(Unit.CreateSingular("pcs", "pcs", 1, nameof(RelativeAmount)),
            Unit.CreateRelativeLength("pcs/m", "pcs/ft", 1.0 / FtConversionFactor, nameof(RelativeAmount)),
            Unit.CreateRelativeArea("pcs/m²", "pcs/ft²", 1.0 / Ft2ConversionFactor, nameof(RelativeAmount)));

    public static IUnit Amount => RelativeAmount.Single;

    /// <summary>
    /// This initializer depends on _currencySymbol, which is declared above it, so it starts with
    /// €.
    /// </summary>
    public static IUnitGroup RelativePricing { get; private set; } = CreateRelativePricingUnitGroup();

    /// <summary>
    /// These read RelativePricing on each access, so they follow a changed symbol. An IUnit kept
    /// from an earlier call still holds the old abbreviations.
    /// </summary>
    public static IUnit SinglePricing => RelativePricing.Single;
    public static IUnit LengthPricing => RelativePricing.LengthBased;
    public static IUnit AreaPricing => RelativePricing.AreaBased;

    /// <summary>
    /// The symbol prefixes both abbreviations, and the per-piece unit uses factor 1, so a unit
    /// price stays the same in either system.
    /// </summary>
    private static UnitGroup CreateRelativePricingUnitGroup()
    {
        return new UnitGroup(
                Unit.CreateSingular(CurrencySymbol + "/pc", CurrencySymbol + "/pc", 1, nameof(CreateRelativePricingUnitGroup)),
                Unit.CreateRelativeLength(CurrencySymbol + "/m", CurrencySymbol + "/ft", 1.0 / FtConversionFactor, nameof(CreateRelativePricingUnitGroup)),
                Unit.CreateRelativeArea(CurrencySymbol + "/m²", CurrencySymbol + "/ft²", 1.0 / Ft2ConversionFactor, nameof(CreateRelativePricingUnitGroup))
            );
    }
}
