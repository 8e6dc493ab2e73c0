using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices;

/// <summary>
/// Describes a service for working with presets
/// </summary>
public interface IPresetDataService
{
    /// <summary>
    /// Saves a preset
    /// </summary>
    /// <param name="preset">The preset</param>
    Task<Preset?> SaveAsync(Preset preset);
        
    /// <summary>
    /// Removes an existing preset
    /// </summary>
    /// <param name="id">The preset id</param>
    Task<bool> RemoveAsync(int id);

    /// <summary>
    /// Gets a preset by id
    /// </summary>
    /// <param name="id">The preset id</param>
    Task<Preset?> GetByIdAsync(int id);

    /// <summary>
    /// Gets a list of presets by display context and template Id
    /// </summary>
    /// <param name="displayContext">The display context</param>
    /// <param name="templateId">The template id</param>
    Task<List<Preset>?> GetByDisplayContextAndTemplateIdAsync(string displayContext, int templateId);

    /// <summary>
    /// Renames a preset
    /// </summary>
    /// <param name="id">The preset id</param>
    /// <param name="title">The new preset title</param>
    Task<bool> RenamePresetAsync(int id, string title);
}
