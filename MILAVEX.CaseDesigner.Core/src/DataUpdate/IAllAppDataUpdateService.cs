using System;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core.DataUpdate;

/// <summary>
/// This class is capable of updating all kind of data for the app.
/// </summary>
public interface IAllAppDataUpdateService : ILocalAppDataUpdateService
{
    /// <summary>
    /// Updates the local machine case designer data based on what's on the users server.
    /// This includes Templates, Components, Categories and Binaries.
    /// </summary>
    Task<bool> UpdateLocalUserData(Action<string> loadStatusMessageCallback);

    /// <summary>
    /// Deletes the locally stored user data.
    /// </summary>
    Task ClearLocalUserData();
}
