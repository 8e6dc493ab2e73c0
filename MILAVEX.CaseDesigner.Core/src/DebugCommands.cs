/*
 * Two process-wide static composite commands that any code can register with or execute.
 */
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Core;

public static class DebugCommands
{
    public static CompositeCommand ReloadTemplateCommand { get; } = new();
    public static CompositeCommand ReloadTemplateMenusCommand { get; } = new();
}
