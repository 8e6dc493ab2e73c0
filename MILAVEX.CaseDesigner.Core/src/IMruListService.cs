using System.Collections.Generic;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Describes a service for managing recent documents
/// </summary>
public interface IMruListService
{
    /// <summary>
    /// Loads the latest list of recently used documents
    /// </summary>
    Task LoadMruListAsync();

    /// <summary>
    /// Removes an item from recently used list
    /// </summary>
    /// <param name="item">The path of the item to remove</param>
    Task Remove(MruPathItem item);

    /// <summary>
    /// Updates a document file save time if the document is in the list, or adds the doucment if it wasn't
    /// </summary>
    /// <param name="filePaths">The paths to add</param>
    Task AddOrUpdateMruFile(params string[] filePaths);

    /// <summary>
    /// Gets the recently used files
    /// </summary>
    IReadOnlyCollection<MruPathItem> Mru { get; }
}
