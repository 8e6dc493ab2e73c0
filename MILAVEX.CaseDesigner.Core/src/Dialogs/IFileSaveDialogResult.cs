using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Describes the save file dialog result
/// </summary>
public interface IFileSaveDialogResult
{
    /// <summary>
    /// Gets a value indicating if the user canceled the dialog
    /// </summary>
    ButtonResult ButtonResult { get; }

    /// <summary>
    /// Gets the selected filename
    /// </summary>
    string? FileName { get; }

    /// <summary>
    /// Allows var (name, result) = dialogResult; the name is null when the dialog is cancelled.
    /// </summary>
    void Deconstruct(out string? fileName, out ButtonResult buttonResult);
}
