/*
 * Maps case views to image bytes, one entry per view, and is empty by default.
 */
namespace MILAVEX.CaseDesigner.Core;

public class SnapshotCommandArgs
{
    public Dictionary<Models.CaseView, byte[]> Snapshots { get; set; } = new();
}
