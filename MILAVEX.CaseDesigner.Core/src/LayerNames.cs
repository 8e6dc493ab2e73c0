/*
 * Defines the drawing layer names and checks a given name against them, building the valid set by
 * reflecting over this class's public fields so any added constant is recognized.
 */
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core;

public static class LayerNames
{
    public const string Default = nameof(Default);
    public const string Routing = "ROUTING";
    public const string Drilling = "DRILLING";
    public const string DrillingContour = "DRILLING_CONTOUR";
    public const string ToolShape = "TOOLSHAPE";
    public const string ToolShapeRegion = "TOOLSHAPE_REGION";
    public const string SnapLine = "SNAPLINE";
    public const string TempEntityForRendering = "TEMP_ENTITY_FOR_RENDERING";
    public const string DimensionLine = "DIMENSION_LINE";
    public const string Fastener = "FASTENER";
    public const string GhostEntities = "GHOST_ENTITIES";
    public const string GeometryRegion = "GEOMETRY_REGION";
    public const string GeometrySolid = "GEOMETRY_SOLID";
    public const string ParentSnapping = "PARENT_SNAPPING";
    public const string LeftCutResult = "LEFT_CUT_RESULT";
    public const string RightCutResult = "RIGHT_CUT_RESULT";

    public static IEnumerable<string> GetValues(bool includeDefault = false)
    {
        var fields = typeof(LayerNames).GetFields();

        IEnumerable<string> layerNames =
        [
            .. fields.Where(fi => includeDefault || fi.Name != Default)
                .Select(fieldInfo => fieldInfo.GetValue(null)?.ToString()),
        ];

        return layerNames;
    }

    public static string ValidateLayerName(string layerName)
    {
        // Unknown names fall back to Default; since GetValues omits Default, passing "Default"
        // also yields Default.
        if (!GetValues().Contains(layerName))
        {
            return Default;
        }

        return layerName;
    }

    public static bool ValidLayerName(string layerName)
    {
        // Returns false for "Default" itself, because GetValues excludes it.
        return GetValues().Contains(layerName);
    }
}
