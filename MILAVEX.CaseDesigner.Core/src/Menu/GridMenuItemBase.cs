using System.Collections.Generic;

namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// Shared state for menu items whose value is picked from a list of options.
/// </summary>
public abstract class GridMenuItemBase<T> : IMenuItem
    where T : IOption
{
    //Interface portion
    public abstract MenuItemType MenuItemType { get; protected set; }

    public virtual IList<T> Options { get; set; }

    /// <summary>
    /// Lets the menu type be set from outside when the same class backs several grid types.
    /// </summary>
    public void SetMenuItemType(MenuItemType menuItemType)
    {
        MenuItemType = menuItemType;
    }

    //Both impls
    public virtual string BindingName { get; set; }

    public string TagsFilter { get; set; }

    //Allows filtering the options based on the selected component parameter values.
    public string FilterExpression { get; set; }
    public virtual string Title { get; set; }
    public string IconName { get; set; }
    public bool AddFirstOptionNull { get; set; }
    public bool UseSearch { get; set; }

    /// <summary>
    /// This will call AssemblyItem.RequestVisualStyleUpdate() to force the visual state to change even if the IMenuItem.Value changes to an equivalent value.
    /// </summary>
    public bool EnableForceValueUpdate { get; set; }

    public string Suffix { get; set; }

    public virtual bool Enabled { get; set; } = true;
    public bool Visible { get; set; } = true;
}
