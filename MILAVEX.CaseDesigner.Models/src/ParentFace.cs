namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Inside is zero, so a default ParentFace means Inside.
/// </summary>
public enum ParentFace
{
    Inside = 0,
    Outside,
    // Names 014's callers use.
    Min,
    Front,
    Back,
    Default = Inside,
    Outter = Outside,
    BackFace = Back,
    // Core's mapping gives components without a stored face the parent's top surface, which 014
    // places them on: the outer face.
    Top = Outside,
}
