/*
 * Base for menu items that hold one value rather than a list of options. Subclasses fix the item
 * type, and the internal setter lets code in this assembly change it after construction.
 */
namespace MILAVEX.CaseDesigner.Core.Menu;

public abstract class SingleMenuItemBase : IMenuItem
{
    public abstract MenuItemType MenuItemType { get; protected set; }

    public virtual string BindingName { get; set; }
    public virtual string Title { get; set; }
    public string IconName { get; set; }
    public bool EnableForceValueUpdate { get; set; }
    public string Suffix { get; set; }

    public virtual bool Enabled { get; set; } = true;
    public bool Visible { get; set; } = true;

    internal void SetMenuItemType(MenuItemType menuItemType)
    {
        MenuItemType = menuItemType;
    }
}
