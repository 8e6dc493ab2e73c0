namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Used through ToString() as layer names: the names are the strings of Core's LayerNames.
/// </summary>
public enum ModelerEntityType
{
    DRILLING,
    GEOMETRY_REGION,
    GEOMETRY_SOLID,
    PARENT_SNAPPING,
    TOOLSHAPE
}
