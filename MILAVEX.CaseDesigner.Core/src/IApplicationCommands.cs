using Prism.Commands;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Application-wide composite commands that several views can answer.
/// </summary>
public interface IApplicationCommands
{
    CompositeCommand NewFileCommand { get; }
    CompositeCommand CreateSnapshots { get; }
    CompositeCommand CreateExtrusionCuttingSnapshots { get; }
    CompositeCommand CreateFilePreviewImage { get; }
    CompositeCommand CreateDxfSnapshots { get; }
    CompositeCommand ExportToStepFile { get; }
    CompositeCommand ExportToDxfFiles { get; }
}
