/*
 * Declares file open, folder and file save dialogs; the overloads add a start folder, a suggested
 * file name and any number of FileFilters.
 */
namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Describes a service for displaying system dialogs
/// </summary>
public interface ISystemDialogService
{
    IFileOpenDialogResult ShowOpenFileDialog();

    IFileOpenDialogResult ShowOpenFileDialog(params FileFilters[] filters);

    IFileOpenDialogResult ShowOpenFileDialog(string defaultPath);

    IFileOpenDialogResult ShowOpenFileDialog(string defaultPath, params FileFilters[] filters);

    /// <summary>
    /// Folder selection returns only a nullable path with no ButtonResult, unlike the file dialogs.
    /// </summary>
    string? ShowOpenFolderDialog(string defaultPath = null);

    IFileSaveDialogResult ShowSaveFileDialog(params FileFilters[] filters);

    IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, params FileFilters[] filters);

    IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, string defaultFileName, params FileFilters[] filters);
}
