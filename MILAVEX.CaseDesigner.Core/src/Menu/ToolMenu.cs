/*
 * A menu as an id, a visibility flag and its ordered sections.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class ToolMenu
{
    public int Id { get; set; }
    public bool Visible { get; set; } = true;

    public List<MenuSection> MenuSections { get; set; }
}
