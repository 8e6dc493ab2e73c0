using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices;

/// <summary>
/// Describes a service for working with templates
/// </summary>
public interface ITemplateDataService
{
    /// <summary>
    /// Gets the existing template by its ID
    /// </summary>
    Task<Template?> GetAsync(int id);

    /// <summary>
    /// Gets the existing templates
    /// </summary>
    Task<List<Template>?> GetAllAsync();

    /// <summary>
    /// Menu definition of the template as JSON text; null when none is stored.
    /// </summary>
    Task<string?> GetMenuJsonByTemplateIdAsync(int id);
    /// <summary>
    /// Lightweight template entries for listing.
    /// </summary>
    Task<List<TemplateDisplayItem>?> GetAllForDisplayAsync();

    /// <summary>
    /// Saves the document as a template override; null when the save fails.
    /// </summary>
    Task<TemplateOverride?> SaveTemplateOverrideAsync(ICaseDesignerFile document);
    /// <summary>
    /// Removes the override stored for the user template id.
    /// </summary>
    Task<bool> RemoveTemplateOverrideAsync(int userTemplateId);
    /// <summary>
    /// Gets the stored override for the template; null when there is none.
    /// </summary>
    Task<TemplateOverride?> GetTemplateOverrideAsync(int templateId);
    /// <summary>
    /// True when an override exists for the template.
    /// </summary>
    bool HasTemplateOverride(int templateId);
}
