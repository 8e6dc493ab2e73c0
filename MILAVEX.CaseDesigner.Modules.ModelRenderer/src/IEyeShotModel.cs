namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

/// <summary>
/// Marker shared by the modeler and the renderer; IEyeShotAware services are handed one.
/// </summary>
public interface IEyeShotModel
{
}
