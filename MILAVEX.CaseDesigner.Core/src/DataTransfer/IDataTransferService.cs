using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.DataTransfer;

/// <summary>
/// Describes a service for transferring application data
/// </summary>
public interface IDataTransferService
{
    /// <summary>
    /// Exports all user related programatically added data to a file.
    /// </summary>
    /// <param name="fileName">The path to save the changes to</param>
    bool ExportToFile(string fileName);

    /// <summary>
    /// Reads a transfer file back in; the result reports whether the import succeeded.
    /// </summary>
    Task<bool> ImportAllUserDataFromFile(string fileName);
}
