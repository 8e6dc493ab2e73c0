/*
 * Pairs a tag with a component id; both are set only during object initialization.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

public class CastorOnCastorBoard
{
    public string Tag { get; init; }
    public string ComponentId { get; init; }
}
