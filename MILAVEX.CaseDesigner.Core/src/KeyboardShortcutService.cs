/*
 * Connects shortcut events to view models through the shared Prism event aggregator. The
 * constructor scans loaded MILAVEX assemblies once and keeps one instance per registrable event
 * type. AttachVm has each instance subscribe a shortcut-aware view model to its event.
 * RaiseShortcut publishes a payload to every subscriber of that event type, and HandleShortcut
 * subscribes any handler.
 */
using Prism.Events;
using System.Reflection;

namespace MILAVEX.CaseDesigner.Core;

internal class KeyboardShortcutService : IKeyboardShortcutService
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IKeyboardShortcutEvent[] _eventCollection;

    public KeyboardShortcutService(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        _eventCollection = ScanForKeyboardShortcutEvents();
    }


    /// <summary>
    /// Creates one instance of every concrete registrable type in already loaded "MILAVEX."
    /// assemblies. Each such type needs a public parameterless constructor, or Activator throws.
    /// GetTypes also throws if an assembly's types cannot all be loaded.
    /// </summary>
    private static IKeyboardShortcutEvent[] ScanForKeyboardShortcutEvents()
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Where(x => x.GetName().Name?.StartsWith("MILAVEX.") ?? false)
            .SelectMany(assembly => assembly.GetTypes())
            .Where(x => typeof(IKeyboardShortuctRegistrable).IsAssignableFrom(x) && (x != null && !(x.IsInterface || x.IsAbstract)))
            .Select(type => Activator.CreateInstance(type) as IKeyboardShortcutEvent)
            .Where(instance => instance != null)
            .ToArray()!;
    }

    public void AttachVm(ViewModelBase viewModel)
    {
        // View models without IKeyboardShortcutAware are ignored.
        if (viewModel is not IKeyboardShortcutAware shortcutAwareVm)
        {
            return;
        }

        foreach (IKeyboardShortuctRegistrable eventInstance in _eventCollection.OfType<IKeyboardShortuctRegistrable>())
        {
            // Subscriptions add up, so attaching the same view model twice runs its handler twice
            // per shortcut.
            eventInstance.HookupViewModel(_eventAggregator, shortcutAwareVm);
        }
    }

    public void RaiseShortcut<TEvent>(TEvent payload) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new()
    {
        _eventAggregator.GetEvent<TEvent>().Publish(payload);
    }

    public void HandleShortcut<TEvent>(Action<TEvent> handler) where TEvent : KeyboardShortcutEvent<TEvent>, IKeyboardShortcutEvent, new()
    {
        _eventAggregator.GetEvent<TEvent>().Subscribe(handler);
    }
}
