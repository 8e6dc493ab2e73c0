namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Keeps the display groups of the toolbar and tells subscribers of changes.
/// </summary>
public interface IDisplayGroupService
{
    string[] VisibleGroups { get; }
    void ShowToolbar();
    void HideToolbar();
    void SetGroups(IEnumerable<string> displayGroupNames);
    void AttachVM(Action<DisplayGroupEventArgs> handler);
    void SubScribeVm(IDisplayToolBarAware subscriber);
    void ShowDisplayGroup(string name);
    void HideDisplayGroup(string name);
}
