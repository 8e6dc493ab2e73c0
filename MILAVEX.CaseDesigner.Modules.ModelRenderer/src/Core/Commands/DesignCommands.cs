/*
 * Exposes four static Prism composite commands, each created once, so separate view models can
 * register handlers and trigger them together.
 */
using Prism.Commands;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core.Commands;

public static class DesignCommands
{
    public static CompositeCommand EditEntityCommand { get; } = new();

    public static CompositeCommand ToggleDimensionsVisibility { get; } = new();

    public static CompositeCommand ToggleShowOnlyPanelsCommand { get; } = new();

    public static CompositeCommand RegenerateModelCommand { get; } = new();
} // class DesignCommands
