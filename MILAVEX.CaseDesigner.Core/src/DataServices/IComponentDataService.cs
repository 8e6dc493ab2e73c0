using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices;

/// <summary>
/// Describes a service for working with components
/// </summary>
public interface IComponentDataService
{
    /// <summary>
    /// Gets a component by its Id
    /// </summary>
    /// <param name="componentId">The component Id</param>
    Task<Component?> GetAsync(string componentId);

    /// <summary>
    /// Gets the component asset 3D binary
    /// </summary>
    /// <param name="componentId">The component Id</param>
    Task<Binary?> GetAsset3DAsync(string componentId);

    /// <summary>
    /// Gets a list of component that have any of the supplied categories as the category of sub-category
    /// </summary>
    /// <param name="categories">A list of categories</param>
    /// <param name="subCategories">A list of sub-categories</param>
    Task<List<Component>> GetByCategoriesAsync(IList<ComponentCategory> categories, IList<ComponentSubCategory>? subCategories = null, bool applyShowInListFilter = true);

    /// <summary>
    /// Gets a list of component that were are part of a list of supplied categories as well as a list of specific components
    /// 
    /// This method is most useful for populating vendor specific components in the case of fasteners.
    /// </summary>
    /// <param name="categories">A list of categories</param>
    /// <param name="subCategories">A list of sub-categories</param>
    /// <param name="requiredComponentCodes">A list of specifically needed components by ComponentId</param>
    Task<List<Component>> GetByCategoriesAsync(IList<ComponentCategory> categories, IList<ComponentSubCategory> subCategories, IList<string> requiredComponentCodes);

    /// <summary>
    /// Gets all components that contain a thumbnail
    /// </summary>
    Task<List<Component>> GetAllWithThumbAsync();

    /// <summary>
    /// Saves the component's Property Overrides
    /// </summary>
    /// <param name="newOverrides">The overrides to save</param>
    Task<int> SaveComponentPropertyOverridesAsync(ComponentPropertyOverrides newOverrides);

    /// <summary>
    /// Checks if a component code exists in the cache
    /// </summary>
    /// <param name="componentId">Code to check</param>
    bool CodeExists(string componentId);

    /// <summary>
    /// Saves the user component
    /// </summary>
    /// <param name="newUserComponent">The component to save</param>
    Task<Component?> SaveUserComponentAsync(Component newUserComponent);

    /// <summary>
    /// Removes the specific user component from db
    /// </summary>
    Task<bool> RemoveUserComponentAsync(string componentId);

    /// <summary>
    /// Checks if the specific component id fastner is connected with any other compomenet
    /// </summary>
    bool IsReferencedFastenerComponent(string componentId);

    /// <summary>
    /// Reloads the component into the cache and returns it; null when it cannot be loaded.
    /// </summary>
    Task<Component?> UpdateComponentInCache(string componentId);

    /// <summary>
    /// Replaces/Saves a list of exportable components
    /// </summary>
    Task<int> SaveExportableComponentsAsync(IEnumerable<ExportableComponent> exportableComponents);
        
    /// <summary>
    /// Returns the exportable components.
    /// </summary>
    List<ExportableComponent> GetAllExportableComponents();

    /// <summary>
    /// Adds components and binaries from outside the local database to the caches;
    /// ClearExternalCaches removes them.
    /// </summary>
    void AddExternalComponentAndBinaries(IEnumerable<CaseComponent> components, IEnumerable<BinaryContent> externalBinaries);
    /// <summary>
    /// Drops only what AddExternalComponentAndBinaries added.
    /// </summary>
    void ClearExternalCaches();
    /// <summary>
    /// Fills the component cache; with forceInitialization it is rebuilt even if already filled.
    /// </summary>
    Task<bool> InitilizeComponentCache(bool forceInitialization = false);
}
