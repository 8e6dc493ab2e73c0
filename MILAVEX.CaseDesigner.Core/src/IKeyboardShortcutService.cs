using System;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Routes keyboard shortcut events to attached view models or to generic subscribers.
/// </summary>
public interface IKeyboardShortcutService
{
    /// <summary>
    /// We need to attach the viewmodel in order it to receive the keyboard shortcut events.
    /// If we don't do it, the communication is not possible
    /// </summary>
    void AttachVm(ViewModelBase viewModel);

    /// <summary>
    /// Send a keyboard shortcut event. The next events are already implmented and implemented: 
    /// some keyboard events are already implmented in the KeyboardShortcutService class
    /// ArrowDownKeyboardShortcutEvent,
    /// ArrowUpKeyboardShortcutEvent,
    /// ArrowLeftKeyboardShortcutEvent,
    /// ArrowRightKeyboardShortcutEvent,
    /// DeleteKeyboardShortcutEvent
    /// </summary>
    void RaiseShortcut<TEvent>(TEvent shortcutEvent) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new();

    /// <summary>
    /// Useful for external assemblies. This method change the way we need to handle the keyboard events from the above method RaiseShortcut
    /// Instead of implementing an interface, the user can implement a subscription with the generic Event
    /// </summary>
    void HandleShortcut<TEvent>(Action<TEvent> handler) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new();
}
