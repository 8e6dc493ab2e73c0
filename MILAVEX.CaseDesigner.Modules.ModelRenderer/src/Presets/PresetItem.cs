/*
 * Immutable list entry pairing a preset's id with its title; a null or empty title is shown as
 * "-".
 */
using Prism.Mvvm;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

public class PresetItem : BindableBase
{
    public PresetItem(string title, int id)
    {
        Id = id;
        Title = string.IsNullOrEmpty(title) ? "-" : title;
    }

    public int Id { get; }

    public string Title { get; }
}
