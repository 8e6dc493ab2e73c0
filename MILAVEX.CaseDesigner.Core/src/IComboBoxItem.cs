namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// An item of a filtered combo box or search list.
/// </summary>
public interface IComboBoxItem
{
    string Code { get; }
    bool ContainsSearchText(string searchText);
}
