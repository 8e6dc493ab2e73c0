/*
 * Immutable pair of admin-only flag and scope that SettingBase stores for each property name.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

public class SettingProperties
{
    public SettingProperties(bool adminOnly, SettingScope settingScope)
    {
        AdminOnly = adminOnly;
        SettingScope = settingScope;
    }
    public bool AdminOnly { get; }
    public SettingScope SettingScope { get; }
}
