/*
 * Contract for a preset list view model: it exposes observable preset items and handles actions
 * performed on an item.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.Dialogs;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

public interface IPresetViewModel
{
    ObservableCollectionEx<PresetItem> PresetItems { get; }

    Task OnPresetAction(PresetItem presetItem, PresetAction action);

    /// <summary>
    /// Static abstract member: each implementing type supplies its own Attach, called on the type,
    /// which links a preset-aware parent with the preset data and dialog services.
    /// </summary>
    static abstract void Attach(IPresetAware parentVm, IPresetDataService presetDataService, IMessageDialogService messageDialogService, IPopupDialogService popupDialogService);
}
