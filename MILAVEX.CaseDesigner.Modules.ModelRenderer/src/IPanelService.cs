/*
 * Contract for boolean operations on panels: subtracting intersecting entities from one panel,
 * from panels touching an entity, from chosen panels, or from all panels, optionally including
 * drillings, plus queries and visibility for panels.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IPanelService
{
    /// <summary>
    /// withDrillings defaults to false on every boolean overload in this contract.
    /// </summary>
    void BooleanPanel(string panelId, bool withDrillings = false);
    void BooleanPanelsForEntity(string entityId, bool withDrillings = false);

    /// <summary>
    /// Limits the operation to the given panels and the given entities.
    /// </summary>
    void BooleanPanelsForEntities(List<string> panelIds,
        List<string> entityIds, bool withDrillings = false);

    void BooleanPanels(bool withDrillings = false);

    void BooleanPanels(List<string> panelIds, bool withDrillings = false);

    List<string> GetIntersectingPanelIds(BlockReference entity);
    List<string> GetIntersectingPanelIds(List<BlockReference> entities);

    void SetBooleanPanelVisibility(bool visibility);
    
    void SetOriginalPanelsVisibility(CaseView viewOrientation, bool visible);
}
