using System.Collections.Generic;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// A grid style menu item that contains Options
/// </summary>
public sealed class GridMenuItem : GridMenuItemBase<ExtendedLookupOption>
{
    /// <summary>
    /// Starts empty, so a grid without template options qualifies for component filling.
    /// </summary>
    private List<ExtendedLookupOption> _options = [];
    public LookupListType LookupListType { get; set; } = LookupListType.Extended;

    public GridMenuItem()
    {
        MenuItemType = MenuItemType.ItemGridInput;
    }

    public GridMenuItem(MenuItemType menuItemType)
    {
        MenuItemType = menuItemType;
    }

    /// <summary>
    /// The Categories filter for the Components that should be included in the options.  Defaults to all.
    /// </summary>
    public IList<ComponentCategory> ComponentCategories { get; set; }

    /// <summary>
    /// The SubCategories filter for the Components that should be included in the options.  Defaults to all.
    /// </summary>
    public IList<ComponentSubCategory> ComponentSubCategories { get; set; }

    public sealed override MenuItemType MenuItemType { get; protected set; }

    public override IList<ExtendedLookupOption> Options
    {
        get => _options;
        // The setter casts, so assigning any IList that is not a List throws InvalidCastException.
        set => _options = (List<ExtendedLookupOption>)value;
    }

    /// <summary>
    /// The Options.Code is used for effectively filtering the options for a subset of available options.
    /// For example, the CoolSentry interior color is TWP but it limits the available exterior color options to Black and White.
    /// The Exterior color options have Code values of BK and WH to indicate that those colors are available and should be used to filter the available options.
    ///
    /// If this value is true then the Code value is not shown for each Option.
    /// If this value is false then the Code will be shown for each Option.
    /// </summary>
    public bool HideOptionsCode { get; set; }

    public bool UsePickState { get; set; }
}
