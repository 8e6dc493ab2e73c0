/*
 * Per-property scope override read by SettingBase; without an argument it forces User, even in a
 * class whose default is Company.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Property)]
public class SettingScopeAttribute : Attribute
{
    public SettingScopeAttribute()
    {
        Scope = SettingScope.User;
    }

    public SettingScopeAttribute(SettingScope settingScope)
    {
        Scope = settingScope;
    }

    public SettingScope Scope { get; }
}
