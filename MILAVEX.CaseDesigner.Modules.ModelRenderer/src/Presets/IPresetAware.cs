/*
 * Contract for tool palette view models that support presets: they read and apply presets and hold
 * the preset view model attached to them.
 */
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

public interface IPresetAware : IToolPaletteViewModelBase
{
    List<PresetComponent> GetPresetComponents();

    Task ApplyPresetAsync(Preset preset);

    IPresetViewModel PresetViewModel { get; set; }
}
