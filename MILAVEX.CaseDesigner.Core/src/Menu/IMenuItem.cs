using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Core.Menu;

/// <summary>
/// The Menu Item Interface
/// </summary>
public interface IMenuItem
{
    /// <summary>
    /// Gets or sets the name of the binding.
    /// This property MUST be unique as this will be how a menu item is identified.
    /// </summary>
    /// <value>The name of the binding.</value>
    string BindingName { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="MILAVEX.CaseDesigner.Core.Menu.IMenuItem"/> is enabled.
    /// </summary>
    /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
    bool Enabled { get; set; }

    /// <summary>
    /// Gets the type of the menu item.
    /// </summary>
    /// <value>The type of the menu item.</value>
    MenuItemType MenuItemType { get; }

    /// <summary>
    /// Gets or sets the title.
    /// </summary>
    /// <value>The title.</value>
    string Title { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="IMenuItem"/> is visible.
    /// </summary>
    /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
    bool Visible { get; set; }
        
    /// <summary>
    /// Name of the icon shown for the item.
    /// </summary>
    string IconName { get; set; }

    /// <summary>
    /// When true, updates to the value are forced through.
    /// </summary>
    bool EnableForceValueUpdate { get; set; }
    /// <summary>
    /// Text shown after the value.
    /// </summary>
    string Suffix { get; set; }
}

/// <summary>
/// Option List Type
/// </summary>
public enum LookupListType
{
    /// <summary>
    /// Plain list of options.
    /// </summary>
    Simple,
    /// <summary>
    /// List of IExtendedOption with category and thumbnail.
    /// </summary>
    Extended
}

/// <summary>
/// The <see cref="IMenuItem"/> input types
/// </summary>
[DefaultValue(TextInput)]
public enum MenuItemType
{
    /// <summary>
    /// Input kinds for a menu item; DefaultValue marks TextInput as the default.
    /// </summary>
    None,
    /// <summary>
    /// Free text.
    /// </summary>
    TextInput,
    /// <summary>
    /// Numeric value.
    /// </summary>
    NumberInput,
    /// <summary>
    /// Choice from a dropdown.
    /// </summary>
    DropdownInput,
    /// <summary>
    /// Choice in a grid.
    /// </summary>
    SelectGridInput,
    /// <summary>
    /// Grid of items.
    /// </summary>
    ItemGridInput,
    /// <summary>
    /// Checkbox.
    /// </summary>
    CheckInput,
    /// <summary>
    /// Read-only label.
    /// </summary>
    LabelInput,
    /// <summary>
    /// Height in rack units.
    /// </summary>
    RackUnitHeightInput,
    /// <summary>
    /// Component grids as the palettes name them: aliases of <see cref="SelectGridInput"/>, the kind
    /// component menus are built with. Declared after it, so the value's name stays SelectGridInput.
    /// </summary>
    LookupList = SelectGridInput,
    SharedLookupList = SelectGridInput,
    ComponentSearch = SelectGridInput,
    UserComponentSearch = SelectGridInput
}
