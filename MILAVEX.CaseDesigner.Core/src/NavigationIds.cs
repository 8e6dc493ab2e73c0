/*
 * Holds the StringId keys for the application's navigation targets, each created once from a fixed
 * name when the class is first initialized.
 */
namespace MILAVEX.CaseDesigner.Core;

public static class NavigationIds
{
    public static readonly StringId NavCatalog = StringId.Create("Catalog");
    public static readonly StringId NavDimensions = StringId.Create("Dimensions");
    public static readonly StringId NavReports = StringId.Create("Reports");
    public static readonly StringId NavHardware = StringId.Create("Hardware");
    public static readonly StringId NavHome = StringId.Create("Home");
    public static readonly StringId NavMaterials = StringId.Create("Materials");
    public static readonly StringId NavPadding = StringId.Create("Padding");
    public static readonly StringId NavProduction = StringId.Create("Production");
    public static readonly StringId NavSettings = StringId.Create("Settings");
    public static readonly StringId NavWheels = StringId.Create("Wheels");
    /// <summary>
    /// The stored name is "ReportDesigner", not the field name, so code matching on the string must
    /// use that value.
    /// </summary>
    public static readonly StringId NavReportDesign = StringId.Create("ReportDesigner");
    public static readonly StringId NavAdditionalComponents = StringId.Create("AdditionalComponents");
    public static readonly StringId NavMainWindow = StringId.Create("MainWindow");
}
