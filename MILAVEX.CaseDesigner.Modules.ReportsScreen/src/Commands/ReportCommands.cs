/*
 * Shared Prism composite command that forwards preview requests to every registered child command.
 */
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Commands;

public class ReportCommands
{
    public static CompositeCommand PreviewReport { get; } = new();
}
