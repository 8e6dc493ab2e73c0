/*
 * Contract for paddings on panels: adding padding to a panel by code, recalculating paddings,
 * setting visibility and panel display per view, presets and selectability.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IPaddingService
{
    Task<Entity> AddPaddingForPanelAsync(string panelId, string paddingCode);

    Task RecalculatePaddings();

    void SetVisibilityForViewOrientation(CaseView viewOrientation);
    IEnumerable<PresetComponent> GetPresetComponentsForCurrentConfiguration();
    Task<bool> ApplyPresetAsync(Preset preset);
    void SetSelectables();
    void ShowPanelsForView();
    /// <summary>
    /// Hiding needs both a view orientation and a template id.
    /// </summary>
    void HidePanelsForView(CaseView viewOrientation, int templateId);
}
