/*
 * Names mirror-duplication modes across X, Y or both; None is zero.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum PositioningStrategy
{
    None = 0, 
    DuplicateMirrorX,
    DuplicateMirrorY,
    DuplicateMirrorXY
}
