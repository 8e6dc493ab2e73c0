/*
 * Contract for menu input view models, with settable visibility, enabled state and title, plus
 * read-only item type, binding name and unit system.
 */
using System.Windows;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

public interface IInputViewModelBase
{
    bool Visible { get; set; }
    bool Enabled { get; set; }
    string Title { get; set; }
    MenuItemType MenuItemType { get; }
    string BindingName { get; }
    UnitSystem UnitSystem { get; }
    void PatchMenuItemState(IMenuItem menuItem);
    /// <summary>
    /// Declared directly, because the interface does not extend IDisposable.
    /// </summary>
    void Dispose();
    void ForceUpdateParameterValue();
}
