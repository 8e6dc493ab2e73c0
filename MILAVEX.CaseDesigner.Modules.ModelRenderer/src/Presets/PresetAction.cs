/*
 * Actions available on a preset item; Undefined is the zero value, meaning no action.
 */
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Presets;

public enum PresetAction
{
    Undefined = 0,
    Add,
    Remove,
    Apply,
    Rename,
    Update
}
