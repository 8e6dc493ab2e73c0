/*
 * Contract for castor boards: rebuilding them after a size change, applying and reading presets,
 * and setting which entities are selectable, with the view that holds the boards exposed.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface ICastorBoardService
{
    CaseView ViewWithCastorBoards { get; }
    Task<bool> RecreateCastorBoardsAfterSizeChangeAsync();
    Task<bool> ApplyPresetAsync(Preset p);
    List<PresetComponent> GetPresetComponentsForCurrentConfiguration();
    void SetSelectables();
}
