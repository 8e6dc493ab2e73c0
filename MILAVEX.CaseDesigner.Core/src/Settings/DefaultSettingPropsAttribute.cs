/*
 * Class-level defaults for scope, admin-only and save-on-set; SettingBase falls back to them for
 * each property that has no attribute of its own.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Class)]
public class DefaultSettingPropsAttribute : Attribute
{
    public DefaultSettingPropsAttribute(SettingScope settingScope)
    {
        SettingScope = settingScope;
    }

    /// <summary>
    /// When both flags are omitted, they stay false, just as with the one-argument constructor.
    /// </summary>
    public DefaultSettingPropsAttribute(SettingScope settingScope, bool adminOnly = false, bool saveOnSet = false) : this(settingScope)
    {
        AdminOnly = adminOnly;
        SaveOnSet = saveOnSet;
    }

    public SettingScope SettingScope { get; }

    public bool AdminOnly { get; }

    public bool SaveOnSet { get; }
}
