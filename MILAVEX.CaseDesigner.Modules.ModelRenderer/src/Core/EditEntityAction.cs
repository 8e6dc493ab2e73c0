/*
 * Lists the edit operations that can be applied to an entity; Undefined is the zero value, meaning
 * no action has been chosen.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core;

public enum EditEntityAction
{
    Undefined = 0,
    Add,
    Remove,
    RotateCCW,
    RotateCW,
    Position,
    MirrorOriginYZ,
    MirrorParentYZ,
    MirrorOriginXY,
    MirrorParentXY,
    MirrorOriginXZ,
    MirrorParentXZ,
    CenterHorizontal,
    CenterVertical,
    Hide
}
