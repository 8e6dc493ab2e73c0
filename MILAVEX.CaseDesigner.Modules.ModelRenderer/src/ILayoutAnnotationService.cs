/*
 * Asynchronous contract for adding dimension lines with labels and for removing distance lines.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ILayoutAnnotationService
{
    Task<bool> AddDimensionLineAndLabelsAsync();

    Task<bool> RemoveDistanceLinesAsync();
}
