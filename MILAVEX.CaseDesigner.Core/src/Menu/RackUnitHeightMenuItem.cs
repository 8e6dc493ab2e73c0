/*
 * Menu item for rack-unit height input, carrying a value bound pair, a separate range bound pair,
 * and flags for adding extra top or bottom space.
 */
namespace MILAVEX.CaseDesigner.Core.Menu;

public sealed class RackUnitHeightMenuItem : SingleMenuItemBase
{
    public sealed override MenuItemType MenuItemType { get; protected set; } = MenuItemType.RackUnitHeightInput;

    public double MaxValue { get; set; }

    public double MinValue { get; set; }

    public bool AddAdditionalTopSpace { get; set; }

    public bool AddAdditionalBottomSpace { get; set; }

    public double MinRangeValue { get; set; }

    public double MaxRangeValue { get; set; }
}
