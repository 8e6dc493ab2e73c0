namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Marks the keyboard shortcut events.
/// </summary>
public interface IKeyboardShortcutEvent { }
