/*
 * Internal, read-only description of one entity edit: the action, the target entity id, its
 * category and subcategory, and a code.
 */
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

internal interface IEditEntityArgs
{
    EditEntityAction ActionType { get; }
    string EntityId { get; }
    ComponentCategory Category { get; }
    ComponentSubCategory SubCategory { get; }
    string Code { get; }
}
