using System.ComponentModel;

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
    Cutout,
    Louver,
    Skip,
    // Names callers use for the operations above. 014 scales Y only when the description of the
    // value it reads contains a Y, so every name of Scale_XY describes itself as Scale_XY.
    Default = None,
    Trim_X = Trimm_X,
    Spaced3Point = Scale_3Point,
    Spaced9Point = Scale_9Point,
    Y = Scale_Y,
    // Extruded to length along X from the region the Region operation adds.
    Extrusion = Scale_X,
    Region = Scale_X,
    CreateLinear = Scale_X,
    [Description(nameof(Scale_XY))] Scale = Scale_XY,
    [Description(nameof(Scale_XY))] CreatePanel = Scale_XY,
    // Trimmed along X from the solids the Solid operation adds.
    BaserackExtrusion = Trimm_X,
    Solid = Trimm_X,
}
