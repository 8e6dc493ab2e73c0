namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public static class EyeShotLayers
{
    public const string FASTENER = LayerNames.Fastener;
}
