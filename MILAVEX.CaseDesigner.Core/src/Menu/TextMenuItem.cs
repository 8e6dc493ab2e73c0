namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// Allows for use as a label "Input".  Does not take any value.
/// </summary>
public sealed class TextMenuItem : SingleMenuItemBase
{
    public TextMenuItem()
    {
        MenuItemType = MenuItemType.TextInput;
    }

    public TextMenuItem(MenuItemType labelInput)
    {
        MenuItemType = labelInput;
    }

    public sealed override MenuItemType MenuItemType { get; protected set; }
}
