using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;

namespace MILAVEX.CaseDesigner.Data.Providers;

/// <summary>
/// Read-only access to templates; every method opens a fresh context and returns untracked data.
/// </summary>
public class TemplateDataProvider(Func<CaseDesignerModel> contextFactory)
{
    public async Task<IEnumerable<Template>> GetAllAsync()
    {
        await using CaseDesignerModel context = contextFactory();

        return await context.Templates.AsNoTracking().ToListAsync();
    }

    public async Task<Template> GetByIdAsync(int id)
    {
        await using CaseDesignerModel context = contextFactory();

        // Throws if more than one template shares the Id; returns null when none does.
        return await context.Templates.AsNoTracking().SingleOrDefaultAsync(x => x.Id == id);
    }

    /// <summary>
    /// Gets the menu json string for a given template
    /// </summary>
    /// <param name="id">The <see cref="Template"/> Id</param>
    /// <returns>This returns the menu json string</returns>
    public async Task<string> GetMenuJsonByTemplateIdAsync(int id)
    {
        await using CaseDesignerModel context = contextFactory();

        // Projects only the Menu column so the rest of the template row is not loaded; null when
        // the Id is unknown.
        return await context.Templates.AsNoTracking().Where(t => t.Id.Equals(id)).Select(t => t.Menu).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets the template parameters json string for a given template
    /// </summary>
    /// <param name="id">The <see cref="Template"/> Id</param>
    /// <returns>This returns the template parameters json string</returns>
    public async Task<string> GetTemplateParametersByTemplateIdAsync(int id)
    {
        await using CaseDesignerModel context = contextFactory();

        // Projects only the Parameters column; null both for an unknown Id and for a template with
        // no parameters.
        return await context.Templates.AsNoTracking().Where(t => t.Id.Equals(id)).Select(t => t.Parameters).FirstOrDefaultAsync();
    }
}
