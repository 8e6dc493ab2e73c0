#pragma warning disable CS8618
using MILAVEX.CaseDesigner.Core.EyeShot;

namespace MILAVEX.CaseDesigner.Core;

public class ExtrusionsCuttingSnapshotCommandArgs
{
    public IEnumerable<ExtrusionCuttingDetail> ExtrusionCuttingDetails { get; set; } = [];
}

public record ExtrusionCuttingDetail : ExtrusionCuttingCombination
{
    /// <summary>
    /// Copies every base member from an existing combination so that snapshots can be added to it.
    /// </summary>
    public ExtrusionCuttingDetail(ExtrusionCuttingCombination baseRecord) : base(baseRecord) { }
    
    public byte[]? TopLeftSnapshot { get; set; }
    public byte[]? TopRightSnapshot { get; set; }
    public byte[]? FrontLeftSnapshot { get; set; }
    public byte[]? FrontRightSnapshot { get; set; }
    public byte[]? SectionSnapshot { get; set; }

    /// <summary>
    /// Returns a clone whose five slots are all taken from snapshots, nulls included; this instance
    /// is left unchanged.
    /// </summary>
    public ExtrusionCuttingDetail WithSnapshots(ExtrusionSnapshots snapshots)
        => this with
        {
            TopLeftSnapshot = snapshots.TopLeftSnapshot,
            TopRightSnapshot = snapshots.TopRightSnapshot,
            FrontLeftSnapshot = snapshots.FrontLeftSnapshot,
            FrontRightSnapshot = snapshots.FrontRightSnapshot,
            SectionSnapshot = snapshots.SectionSnapshot
        };
}

public class ExtrusionSnapshots
{
    public byte[]? TopLeftSnapshot { get; set; }
    public byte[]? TopRightSnapshot { get; set; }
    public byte[]? FrontLeftSnapshot { get; set; }
    public byte[]? FrontRightSnapshot { get; set; }
    public byte[]? SectionSnapshot { get; set; }
}
