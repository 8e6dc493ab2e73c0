/*
 * Collects fixed strings that identify template, scaled, boolean-result, cut, fastener, drilling
 * and castor-board blocks, together with the height of one rack unit.
 */
namespace MILAVEX.CaseDesigner.Core;

public static class Constants
{
    public const string AssetRootBlockNamePrefix = "MILAVEX-TELBETEC";
    public const string TemplateComponentBlock = "TEMPLATE_COMPONENT_BLOCK";
    public const string ScaledBlock = "SCALED_BLOCK";
    public const string BooleanResultIdentifier = "BOOLEAN_RESULT";
    public const string BooleanExtrsuionResultIdentifier = "BOOLEAN_EXTRUSION_RESULT";
    public const string CuttedExtrusionIdentifier = "CUTTED_RESULT";
    public const string FastenerIdentifier = "FASTENER";
    public const string DefaultDrillingBlockName = "DEFAULT_DRILLING";
    public const string ScaledCastorBoardIdentifier = "SCALED_CASTORBOARD";
    /// <summary>
    /// One rack unit in millimetres; for example, 3 units give 3 × 44.45 = 133.35 mm.
    /// </summary>
    public const decimal RackUnitHeightInMm = 44.45m;
}
