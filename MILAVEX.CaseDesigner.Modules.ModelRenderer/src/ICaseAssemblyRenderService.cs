/*
 * Asynchronous contract for rendering either a single case component or a whole document.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ICaseAssemblyRenderService
{
    Task RenderCaseComponent(CaseComponent cc);

    Task RenderModel(IDocument document);
}
