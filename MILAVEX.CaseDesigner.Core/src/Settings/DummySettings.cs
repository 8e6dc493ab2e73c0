/*
 * Inert ISettings implementation that returns fixed values: every property name counts as User
 * scope and not admin-only, it never reports errors, and it is hidden from the UI.
 */
using MILAVEX.CaseDesigner.Core.Settings.Models;
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core.Settings;

public class DummySettings : ISettings
{
    public event PropertyChangedEventHandler? PropertyChanged;

    public void ClearCollectionProperties()
    {

    }

    public SettingScope GetSettingScope(string propertyName)
    {
        return SettingScope.User;
    }

    public bool IsAdminOnly(string propertyName)
    {
        return false;
    }

    public string this[string columnName] => string.Empty;
    public int Sort => 0;
    public string Description => string.Empty;
    /// <summary>
    /// A new section instance is built on every read.
    /// </summary>
    public SettingsSection Section => new("Dummy", "Dummy", string.Empty, 0);
    public string ClassName => string.Empty;
    public Type ClassType => typeof(DummySettings);
    public bool HasErrors => false;
    public bool IsVisibleInUI => false;
    public string Error => string.Empty;
}
