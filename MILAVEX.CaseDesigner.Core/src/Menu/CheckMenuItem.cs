namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// A CheckBox input that also allows for multi-selection in DataGrid context
/// </summary>
public sealed class CheckMenuItem : SingleMenuItemBase
{
    /// <summary>
    /// Fixed type; sealing prevents subclasses from reporting a different type.
    /// </summary>
    public sealed override MenuItemType MenuItemType { get; protected set; } = MenuItemType.CheckInput;
}
