using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Describes the open file dialog result
/// </summary>
public interface IFileOpenDialogResult
{
    /// <summary>
    /// Gets the selected filename
    /// </summary>
    string? FileName { get; }

    /// <summary>
    /// Gets the button result
    /// </summary>
    ButtonResult ButtonResult { get; }

    /// <summary>
    /// Allows var (name, result) = dialogResult; the name is null when no file is chosen.
    /// </summary>
    void Deconstruct(out string? filename, out ButtonResult result);
}
