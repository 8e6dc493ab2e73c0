/*
 * Plain option with a code and title, enabled unless set otherwise.
 */
namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class SimpleLookupOption : IOption
{
    public string Code { get; set; }
    public string Title { get; set; }

    public bool Enabled { get; set; } = true;
}
