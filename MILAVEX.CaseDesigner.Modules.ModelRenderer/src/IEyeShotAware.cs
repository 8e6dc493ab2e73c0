namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Setter only: the shared model is handed in and never read back through this interface.
/// </summary>
public interface IEyeShotAware
{
    /// <summary>
    /// Shared 3D model instance
    /// </summary>
    public IEyeShotModel Model { set; }
}
