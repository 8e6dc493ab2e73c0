using System;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.DataUpdate;

/// <summary>
/// This class is capable of updating all kind of data for the app.
/// </summary>
public interface ILocalAppDataUpdateService
{
    /// <summary>
    /// Updates the local machine case designer data based on what's on master (Amazon) database.
    /// This includes Templates, Components, Categories and Binaries.
    /// </summary>
    Task<bool> UpdateLocalAppData(Action<string> loadStatusMessageCallback = null);
}
