/*
 * Describes a settings section, whose string form is only its Id.
 */
namespace MILAVEX.CaseDesigner.Core.Settings.Models
{
    public record SettingsSection(string Id, string Title, string DrawingImageResourceName, int SortIndex)
    {
        public override string ToString()
        {
            return Id;
        }
    }
}
