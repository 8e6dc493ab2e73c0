/*
 * Tags a property with a template parameter name; the parameterless form leaves it empty, and the
 * private setter fixes it after construction.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Property)]
public class SettingTemplateParameterNameAttribute : Attribute
{
    public string ParameterName { get; private set; } = "";
    public SettingTemplateParameterNameAttribute()
    {

    }
    public SettingTemplateParameterNameAttribute(string parameterName)
    {
        ParameterName = parameterName;
    }
}
