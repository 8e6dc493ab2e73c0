/*
 * Contract for hardware placement: depth offsets per view, auto-alignment on split, snapping to
 * parent, auto-rotating corners, hiding overlapping braces, mirroring a view, sizing and resizing,
 * selectability, piano hinge resizing and exchanging a hardware code.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IHardwareService
{
    void ApplyEntityDepthOffsets(CaseView viewOrientation);
    Task AutoAlignAllHardwareOnSplit();
    Task<bool> SnapEntityByParentSnapping(string entityId);
    void AutoRotateStackableCorners();
    void HideOverlappingBracesForHingedBraces();
    Task<bool> MirrorViewAsync(CaseView viewOrientation);
    void AutoSizeHardware(string entityId);
    void ResizeEntity(string entityId, Size3D size);
    /// <summary>
    /// The navigation item id is optional and defaults to null.
    /// </summary>
    void SetSelectables(StringId? navigationItemId = null);
    Task<bool> AlignRaisedEntitiesOnClosestParent();
    void ResizePianoHingesByEntity(string? entityId = null);
    Task ExchangeHardware(string entityId, string newCode);
    void HideOverlappingBraceForBracedCorners();
    void AlignAllCornersOnAngleExtrusions();
}
