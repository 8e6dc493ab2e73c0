/*
 * Holds one Prism CompositeCommand per application-wide action and registers the holder as a
 * singleton, so every module resolving IApplicationCommands shares the same command objects to
 * register handlers into and to execute.
 */
using Prism.Commands;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core;

internal class ApplicationCommands : IApplicationCommands
{ 
    public CompositeCommand NavigateCommand { get; } = new();

    public CompositeCommand NewFileCommand { get; } = new();

    public CompositeCommand CreateSnapshots { get; } = new();
    
    public CompositeCommand CreateExtrusionCuttingSnapshots { get; } = new();
    
    public CompositeCommand CreateFilePreviewImage { get; } = new();

    public CompositeCommand CreateDxfSnapshots { get; } = new();

    public CompositeCommand ExportToStepFile { get; } = new();

    public CompositeCommand ExportToDxfFiles { get; } = new();
}

public static class ApplicationCommandsSetup
{
    public static IContainerRegistry UseApplicationCommmands(this IContainerRegistry registry)
    {
        // The singleton registration is what lets registrations from separate modules meet on the
        // same commands.
        registry.RegisterSingleton<IApplicationCommands, ApplicationCommands>();
        return registry;
    }
}
