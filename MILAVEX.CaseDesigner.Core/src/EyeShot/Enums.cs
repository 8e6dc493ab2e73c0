/*
 * Enums naming snap kinds, mirror directions, snap alignments, orientations and value label kinds.
 */
namespace MILAVEX.CaseDesigner.Core.EyeShot;

/// <summary>
/// Undefined comes first, so an unset SnapType reads as Undefined; MirrorType has no such member
/// and defaults to Horizontal.
/// </summary>
public enum SnapType
{
    Undefined,
    Component,
    Parent,
    ComponentMirror,
    CenterViewOrientated,
    ParentSnapping,
    Center,
    Edge,
    Side
}

public enum MirrorType
{
    Horizontal,
    Vertical,
    Opposite
}

public enum SnapAlignment
{
    Left,
    Right,
    Top,
    Bottom,
    HorizontalCenter,
    VerticalCenter,
    MirrorCenter
}

public enum Orientation
{
    Undefined,
    Horizontal,
    Vertical,
    Horizonatal = Horizontal,
    InZ,
    Length,
    Width
}

public enum ValueLabelType
{
    Undefined,
    Distance,
    Dimension,
    Length,
    ModelWidthHeight,
    ZoneWidthHeight
}
