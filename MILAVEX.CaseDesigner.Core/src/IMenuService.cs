using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service for loading application menu
/// </summary>
public interface IMenuService
{
    /// <summary>
    /// Gets a menu
    /// </summary>
    /// <param name="document">The document used when creating menu item for GrabBar hardware items</param>
    /// <param name="displayContext">Display context</param>
    /// <returns>Ready menu</returns>
    Task<ToolMenu?> GetMenuAsync(IDocument document, string displayContext);

    /// <summary>
    /// Generates a menu from components that are marked to be shown in a menu
    /// </summary>
    /// <returns>A dynamically generated menu from individual components</returns>
    Task<ToolMenu?> GetComponentsBasedMenuAsync();
        
    /// <summary>
    /// True when the menu for the display context uses any of the named parameters, so a change to
    /// them needs that menu rebuilt.
    /// </summary>
    Task<bool> DisplayContextDependsOnParameters(IDocument document, IEnumerable<string> parameterNames, string displayContext);
}
