/*
 * An immutable record linking an id and a template id to a case designer file.
 */
namespace MILAVEX.CaseDesigner.Core;

public record TemplateOverride(int Id, int TemplateId, ICaseDesignerFile CaseDesignerFile);
