/*
 * Marks a property as admin-only or not; SettingBase lets this flag override the class-level
 * default.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Property)]
public class AdminOnlySettingAttribute : Attribute
{
    public AdminOnlySettingAttribute()
    {
        AdminOnly = true;
    }
    public AdminOnlySettingAttribute(bool adminOnly)
    {
        AdminOnly = adminOnly;
    }

    public bool AdminOnly { get; }
}
