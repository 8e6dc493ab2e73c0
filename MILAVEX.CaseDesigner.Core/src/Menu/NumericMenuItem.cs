/*
 * Menu item for numeric entry, with bounds held in MinValue and MaxValue.
 */
namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class NumericMenuItem : SingleMenuItemBase
{
    public sealed override MenuItemType MenuItemType { get; protected set; } = MenuItemType.NumberInput;
    public double MaxValue { get; set; }
    public double MinValue { get; set; }
}
