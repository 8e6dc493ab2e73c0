/*
 * Contract for castors and their placeholders: adding wheel placeholders, removing by subcategory,
 * toggling placeholder visibility, moving castors from an old wheel board id to a new one, reading
 * and applying presets, applying depth offsets per view, and aligning raised entities on their
 * closest parent.
 */
using MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ICastorService
{
    string CastorPlaceHolderComponentId { get; }

    Task<Entity> AddWheelPlaceHolderAsync(AddEntityArgs e);
    void RemoveAll(ComponentSubCategory subCategory);
    void SetCastorPlaceHoldersVisibility(bool visibility);

    /// <summary>
    /// Takes the castors recorded for the old board id and the id of the board that replaces it.
    /// </summary>
    Task<bool> RestoreCastorsOnCastorBoardsAsync(string oldWheelBoardId,
        IEnumerable<CastorOnCastorBoard> oldCastors, string newWheelBoardId);
    List<PresetComponent> GetPresetComponentsForCurrentConfiguration();
    Task<bool> ApplyPresetAsync(Preset preset);
    /// <summary>
    /// The check is made per parent, keyed by the parent's id.
    /// </summary>
    bool MaxAmountRecessedCastorsPlaced(string parentId);
    void ApplyCastorDepthOffsets(CaseView viewOrientation);
    Task<bool> AlignRaisedEntitiesOnClosestParent();
}
