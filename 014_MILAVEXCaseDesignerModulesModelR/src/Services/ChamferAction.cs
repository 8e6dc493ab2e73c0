namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

/// <summary>
/// Flat: the overlapping extrusions share a parent; Standing: they do not.
/// </summary>
public enum ChamferAction
{
    Flat,
    Standing
}
