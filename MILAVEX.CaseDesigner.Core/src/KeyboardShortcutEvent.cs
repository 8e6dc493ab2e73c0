/*
 * Base for shortcut events that are Prism events carrying their own type as payload.
 * HookupViewModel subscribes a view model's handler to the aggregator's TEvent instance.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

public abstract class KeyboardShortcutEvent<TEvent> : PubSubEvent<TEvent>, IKeyboardShortcutEvent, IKeyboardShortuctRegistrable
        where TEvent : PubSubEvent<TEvent>, IKeyboardShortcutEvent, new()
{
    void IKeyboardShortuctRegistrable.HookupViewModel(IEventAggregator eventAggregator, IKeyboardShortcutAware shortcutAwareVm)
    {
        eventAggregator.GetEvent<TEvent>().Subscribe(shortcutAwareVm.HandleKeyboardShortcut);
    }
}
