/*
 * Loads and saves settings as one JSON string, and reports whether reading and writing are
 * possible.
 */
using System;

namespace MILAVEX.CaseDesigner.Core.Settings;

public interface ISettingStore : IDisposable
{
    bool CanRead { get; }
    bool CanWrite { get; }
    string Load();
    void Save(string jsonSettingsObjectString);
}
