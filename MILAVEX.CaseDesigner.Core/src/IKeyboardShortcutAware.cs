namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// We need to handle this interface from our viewmodel if we want our view model to be capable of reacting to keyboard shortcuts fired from the attached view
/// The viewmodel needs to be attached to the window though
/// </summary>
public interface IKeyboardShortcutAware
{
    /// <summary>
    /// Called for each shortcut raised while this view model is attached through
    /// IKeyboardShortcutService.AttachVm.
    /// </summary>
    void HandleKeyboardShortcut(IKeyboardShortcutEvent e);
}
