/*
 * Asynchronous contract that builds CaseComponents from template components and refreshes their
 * component data and prices from the database.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Builds and refreshes CaseComponents from stored Components.
/// </summary>
public interface ICaseComponentService
{
    Task<CaseComponent?> GetAsync(string componentId);
    Task UpdateComponentByComponentId(CaseComponent caseComponent, string componentId);
    Task UpdateComponentDataFromDb(IList<CaseComponent> caseComponentList);
    Task UpdateCaseComponentPricesFromDb(IList<CaseComponent> caseComponentList);
    Task<List<CaseComponent>?> CreateFromTemplateComponents(List<TemplateComponent> templateComponents);
}
