/*
 * Registers the shortcut service as a singleton, so its constructor's assembly scan runs once per
 * container.
 */
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

public static class ShortcutSetup
{
    public static IContainerRegistry UseKeyboardShortcuts(this IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterSingleton<IKeyboardShortcutService, KeyboardShortcutService>();
        return containerRegistry;
    }
}
