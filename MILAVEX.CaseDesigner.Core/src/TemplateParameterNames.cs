/*
 * Names the parameters a case template uses as string constants whose values are their own field
 * names, and lists them by reflecting over the class's public fields; one parameter is singled out
 * to be left out of presets.
 */
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core;

public static class TemplateParameterNames
{
    public const string InsideWidth = nameof(InsideWidth);
    public const string InsideDepth = nameof(InsideDepth);
    public const string InsideHeight = nameof(InsideHeight);
    public const string CornerCode = nameof(CornerCode);
    public const string BraceCode = nameof(BraceCode);
    public const string AngleExtrusionCode = nameof(AngleExtrusionCode);
    public const string MainEdgeExtrusionCode = nameof(MainEdgeExtrusionCode);
    public const string AnyCastorBoardPlaced = nameof(AnyCastorBoardPlaced);
    public const string PaddingOverlapLidExtrusion = nameof(PaddingOverlapLidExtrusion);
    public const string DisplayGroupToHideForPadding = nameof(DisplayGroupToHideForPadding);
    public const string Default19InchWidth = nameof(Default19InchWidth);
    public const string RackExtrusionPanelOffset = nameof(RackExtrusionPanelOffset);
    public const string CorrectEdgeExtrusionGap  = nameof(CorrectEdgeExtrusionGap);
    public const string AdjustInsideDimensionsForEdgeExtrusions = nameof(AdjustInsideDimensionsForEdgeExtrusions);
    public const string AdjustInsideDimensionsForDoubleAngleExtrusion = nameof(AdjustInsideDimensionsForDoubleAngleExtrusion);
    public const string Is19Inch = nameof(Is19Inch);
    public const string RackHeightUnits = nameof(RackHeightUnits);
    public const string InsideHeight19Inch = nameof(InsideHeight19Inch);
    public const string HeightInput = nameof(HeightInput);
    public const string NumberOfRackSpaceForHeight = nameof(NumberOfRackSpaceForHeight);
    public const string NumberOfRackSpaceForDepth = nameof(NumberOfRackSpaceForDepth);
    public const string Height = nameof(Height);
    public const string BaseHeight = nameof(BaseHeight);
    public const string TopLidHeight = nameof(TopLidHeight);
    public const string Depth = nameof(Depth);
    public const string BaseDepth = nameof(BaseDepth);
    public const string LidDepth = nameof(LidDepth);
    public const string FrontLidDepth = nameof(FrontLidDepth);
    public const string BackLidDepth = nameof(BackLidDepth);

    /// <summary>
    /// GetFields does not guarantee field order, so callers should not rely on a name's position;
    /// because every value here equals its field name, this returns the same strings as GetValues.
    /// </summary>
    public static string[] GetNames() => typeof(TemplateParameterNames)
        .GetFields().Select(x => x.Name).ToArray();
    
    /// <summary>
    /// Builds a new list on each call, so a caller may change it without affecting later calls.
    /// </summary>
    public static List<string> ParameterNamesToExcludeInPresets() => [AnyCastorBoardPlaced];

    public static IEnumerable<string> GetValues()
    {
        // Reflection picks up every public field, so any constant added to this class is also
        // returned here and by GetNames.
        var fields = typeof(TemplateParameterNames).GetFields();

        List<string> layerNames =
        [
            .. fields.Select(fieldInfo => fieldInfo.GetValue(null)?.ToString()),
        ];

        return layerNames;
    }
}
