using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement
{
    /// <summary>
    /// Loads, saves, publishes and removes components of the current asset component store and
    /// holds the fastener settings.
    /// </summary>
    public interface IComponentManager
    {
        /// <summary>
        /// Loading of component finished event (true = success)
        /// </summary>
        event EventHandler<bool> LoadingFinished;

        /// <summary>
        /// Raised when ComponentStoreChanged fires; holders of the old store should rebind.
        /// </summary>
        ComponentStore ComponentStore { get; }

        /// <summary>
        /// Returns saved fastener component from user settings or default is not found
        /// </summary>
        Component CurrentOrDefaultFastener { get; }

        /// <summary>
        /// Gets the component of fastener
        /// </summary>
        List<Component> GetFastenerComponents();

        /// <summary>
        /// Wrapper method that loads a component from the current asset component store
        /// </summary>
        /// <param name="componentId">If NULL -> first component</param>
        Task LoadComponent(bool asAdmin, string? componentId);

        /// <summary>
        /// Wrapper method that calls NewComponent on the current asset component store
        /// </summary>
        /// <param name="asAdmin">launched in admin flow</param>
        void NewComponent(bool asAdmin);

        /// <summary>
        /// Gets all categories that are not referenced as parent by any other category
        /// </summary>
        List<Category> GetMainCategories();

        /// <summary>
        /// Publish the component to the asset server
        /// </summary>
        /// <param name="asset3DContent">Updated asset 3D content. Byte array nullable</param>
        Task<bool> PublishComponent(byte[] asset3DContent);

        /// <summary>
        /// Saves the current component
        /// </summary>
        /// <param name="asset3DContent">byte array of updated asset 3D, nullable</param>
        Task<bool> SaveComponent(byte[] asset3DContent);

        /// <summary>
        /// Sets the given fastener to the user settings
        /// </summary>
        /// <param name="extendedLookupOption">The fastener (component) to save in the user settings</param>
        void SetFastener(ExtendedLookupOption extendedLookupOption);

        /// <summary>
        /// Removes the asset from the asset server
        /// </summary>
        Task<bool> RemoveUserComponent();

        /// <summary>
        /// Loads the lookup data from the api
        /// </summary>
        Task LoadLookupData();

        /// <summary>
        /// Clone the component with a new Id that is not assigned to the correct asset server
        /// </summary>
        /// <param name="asAdmin">New component is assigned to the official asset server</param>
        void CopyToNewComponent(bool asAdmin);

        /// <summary>
        /// Gets all categories that have the provided parentId
        /// </summary>
        List<Category> GetSubCategories(int? parentId = default);

        /// <summary>
        /// Sets the thumbnail image from the provided file name
        /// </summary>
        /// <param name="fileName">file name of the thumbnail</param>
        void SetThumbnailFromImageFileName(string fileName);

        /// <summary>
        /// Indicates if given component is part of the current fastener component list
        /// </summary>
        bool IsReferencedFastenerComponent(string componentId);

        /// <summary>
        /// Raised when the current store is replaced.
        /// </summary>
        event EventHandler ComponentStoreChanged;
    }
}
