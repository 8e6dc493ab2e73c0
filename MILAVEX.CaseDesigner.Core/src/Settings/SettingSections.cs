/*
 * Shared section instances for grouping settings classes. Each is built from its field name, a
 * label, an image resource name and an order number. Orders run 10 to 40 in steps of ten.
 */
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core.Settings;

public static class SettingSections
{
    public static readonly SettingsSection GlobalSection =
        new(nameof(GlobalSection), "Global", "GlobalSettingsDrawingImage", 10);

    public static readonly SettingsSection ConstructionSection =
        new(nameof(ConstructionSection), "Construction", "ConstructionSettingsDrawingImage", 20);

    public static readonly SettingsSection PricingSection =
        new(nameof(PricingSection), "Pricing", "CalculationSettingsDrawingImage", 30);

    public static readonly SettingsSection DxfSection =
        new(nameof(DxfSection), "DXF", "DxfSettingsDrawingImage", 40);

    /// <summary>
    /// Initialized once like the fields above, so every read returns the same instance.
    /// </summary>
    public static SettingsSection EmptySection { get; } = new(nameof(EmptySection), "", "", 0);
}
