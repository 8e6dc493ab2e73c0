/*
 * Describes one titled group of menu items tied to a display context, with its own enabled and
 * visible flags, and lets callers pick its items by type. The equality operators route through
 * Equals.
 */
using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// Sections compare equal by context and title alone; the hash uses the same two fields, so
/// equal sections hash alike whatever their item counts.
/// </summary>
public sealed class MenuSection : IEquatable<MenuSection>
{
    public bool Enabled { get; set; } = true;

    public bool Visible { get; set; } = true;
    public string Title { get; init; }
    public string IconName { get; init; }
    public IList<IMenuItem> MenuItems { get; init; } = new List<IMenuItem>();
    public string DisplayContext { get; init; }

    public IEnumerable<IMenuItem> ItemsOfType(params MenuItemType[] menuItemType)
    {
        // Keeps items whose type is any of the given types, in their original order; calling with
        // no types yields nothing. Evaluation is deferred until the result is enumerated.
        return MenuItems.Where(y => menuItemType.Contains(y.MenuItemType));
    }

    public bool Equals(MenuSection other)
    {
        if (other is null) return false;
        return DisplayContext == other.DisplayContext && Title == other.Title;
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as MenuSection);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(DisplayContext, Title);
    }

    public static bool operator ==(MenuSection left, MenuSection right)
    {
        return EqualityComparer<MenuSection>.Default.Equals(left, right);
    }

    public static bool operator !=(MenuSection left, MenuSection right)
    {
        return !(left == right);
    }
}
