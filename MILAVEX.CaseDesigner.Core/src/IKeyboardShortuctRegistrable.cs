/*
 * Lets a view model hook its shortcut handling to a Prism event aggregator.
 */
using Prism.Events;

namespace MILAVEX.CaseDesigner.Core;

internal interface IKeyboardShortuctRegistrable
{
    void HookupViewModel(IEventAggregator eventAggregator, IKeyboardShortcutAware shortcutAwareVm);
}
