using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    /// <summary>
    /// Request for one edit on an entity; Category and SubCategory are not set by this constructor
    /// and keep their defaults, and Code (the component an Add places) is given by initializer.
    /// </summary>
    internal class EditEntityArgs
    {
        public EditEntityAction ActionType { get; }
        public string? Code { get; init; }
        public string? EntityId { get; }
        public ComponentCategory Category { get; }
        public ComponentSubCategory SubCategory { get; }
        /// <summary>
        /// Settable so extra data for the action can be attached after construction.
        /// </summary>
        public object? MetaData { get; set; }
        public EditEntityArgs(string entityId, EditEntityAction actionType, object? metaData = null)
        {
            EntityId = entityId;
            ActionType = actionType;
            MetaData = metaData;
        }
    }
}
