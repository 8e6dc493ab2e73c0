namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Inside is zero, so a default ParentFace means Inside.
/// </summary>
public enum ParentFace
{
    Inside = 0,
    Outside,
    Top,
    // Names 014's callers use.
    Min,
    Front,
    Back,
    Default = Inside,
    Outter = Outside,
    BackFace = Back,
}
