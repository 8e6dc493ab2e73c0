/*
 * Attaches a display text to a class; the parameterless constructor leaves Text empty.
 */
namespace MILAVEX.CaseDesigner.Core.Settings;

[AttributeUsage(AttributeTargets.Class)]
public class DisplayValueTextAttribute : Attribute
{
    public string Text { get; private set; } = "";
    public DisplayValueTextAttribute()
    {

    }

    public DisplayValueTextAttribute(string text)
    {
        Text = text;
    }
}
