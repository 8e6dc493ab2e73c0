namespace MILAVEX.CaseDesigner.Core.Settings;

/// <summary>
/// Sets class-wide defaults that per-property attributes override.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class DefaultSettingPropsAttribute : Attribute
{
    public DefaultSettingPropsAttribute(SettingScope settingScope)
    {
        SettingScope = settingScope;
    }

    /// <summary>
    /// With the single-argument constructor, AdminOnly defaults to false.
    /// </summary>
    public DefaultSettingPropsAttribute(SettingScope settingScope, bool adminOnly) : this(settingScope)
    {
        AdminOnly = adminOnly;
    }

    public SettingScope SettingScope { get; }

    public bool AdminOnly { get; }
}
