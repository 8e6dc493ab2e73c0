/*
 * Contract for extrusion processing: cutting extrusions by one id, several ids, view orientation,
 * entity or all at once; chamfering rack, flat and standing extrusions; finding extrusions that
 * overlap an entity; and controlling the visibility of original extrusions and their fasteners.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IExtrusionService
{
    void CutExtrusion(string extrusionId);

    /// <summary>
    /// The single list parameter holds several extrusion ids despite its singular name.
    /// </summary>
    void CutExtrusions(List<string> extrusionId);

    void CutExtrusions(CaseView viewOrientation); // all top/bottom depending on orientation

    void CutExtrusions(); // all

    void CutExtrusionsForEntity(string entityId);

    void SetOriginalExtrusionVisibility(CaseView viewOrientation, bool visibility);

    void SetExtrusionFastenersVisibility();

    List<string> GetOverlappingExtrusionIds(BlockReference entity);

    void ApplyRackExtrusionPanelOffset();
    
    /// <summary>
    /// Chamfers extrusions based on rack panel logic (panels with 2+ extrusion parents)
    /// </summary>
    void ChamferRackExtrusions(List<BlockReference>? rackExtrusions = null, CancellationToken cancellationToken = default);
    /// <summary>
    /// Flat and standing chamfering are asynchronous, unlike rack chamfering; each takes a
    /// cancellation token that defaults to none.
    /// </summary>
    Task ChamferFlatExtrusions(CancellationToken cancellationToken = default);
    Task ChamferStandingExtrusions(CancellationToken cancellationToken = default);
    void SetOriginalExtrusionVisibility(string extrusionId, bool visible);
    /// <summary>
    /// This overload cuts one extrusion against the listed entity ids only.
    /// </summary>
    void CutExtrusion(string extrusionId, List<string> entityIds);
    void ShowAllExtrusionFasteners();
}
