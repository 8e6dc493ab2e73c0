namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// None is zero; the other operations take implicit values in the order listed.
/// </summary>
public enum Operation3D
{
    None = 0,
    Scale_X,
    Scale_Y,
    Scale_XY,
    Scale_3Point,
    Scale_9Point,
    Trimm_X,
    Trimm_XY,
    CreateLinear,
    CreatePanel,
    Cutout,
    Louver,
    // Names 014's callers use.
    Extrusion,
    Scale,
    BaserackExtrusion,
    Region,
    Solid,
    Y,
    Skip,
    Default = None,
    Trim_X = Trimm_X,
    Spaced3Point = Scale_3Point,
    Spaced9Point = Scale_9Point,
}
