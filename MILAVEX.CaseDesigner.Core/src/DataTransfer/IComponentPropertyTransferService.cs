using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.DataTransfer;

/// <summary>
/// Describes a service for component property transfers
/// </summary>
public interface IComponentPropertyTransferService
{
    /// <summary>
    /// Exports all component properties to an excel file
    /// </summary>
    /// <param name="fileName">The path to save the changes</param>
    Task<TransferResult> ExportToExcelFile(string fileName);

    /// <summary>
    /// Imports component properties from an excel file
    /// </summary>
    /// <param name="fileName">The path to read the contents from</param>
    Task<TransferResult> ImportFromExcelFile(string fileName);
}
