/*
 * Describes which report to preview. Each static property hands out a new instance tagged with one
 * ReportType, and other instances can only be built inside this assembly.
 */
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Commands;

public class PreviewReportCommandArgs
{
    internal PreviewReportCommandArgs(ReportType type) 
        => Type = type;

    public ReportType Type { get; }
    public static PreviewReportCommandArgs CostReport => new(ReportType.Calculation);
    public static PreviewReportCommandArgs BomReport => new(ReportType.BillOfMaterials);
    public static PreviewReportCommandArgs SnapshotReport => new(ReportType.Snapshots);
    public static PreviewReportCommandArgs DxfReport => new(ReportType.DxfSnapshots);
}
