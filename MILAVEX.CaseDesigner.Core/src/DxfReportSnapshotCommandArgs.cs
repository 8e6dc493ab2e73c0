/*
 * Command payload made of per-panel snapshots plus one FoldedCube image; both are empty rather
 * than null by default.
 */
namespace MILAVEX.CaseDesigner.Core;

public class DxfReportSnapshotCommandArgs
{
    public IEnumerable<PanelSnapshot> PanelSnapshots { get; set; } = [];
    public byte[] FoldedCube { get; set; } = [];
}

public class PanelSnapshot
{
    public string? Title { get; set; }
    public string? Reference { get; set; }
    public byte[] Snapshot { get; set; } = [];
    public Models.Size? Size { get; set; }
    /// <summary>
    /// Per-axis sizes kept as text and set independently of Size.
    /// </summary>
    public string? SizeX { get; set; } 
    public string? SizeY { get; set; } 
    public string? SizeZ { get; set; } 
}
