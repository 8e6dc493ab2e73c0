using Microsoft.Win32;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Shows the system's open, save and folder dialogs; a dialog closed without a choice gives Cancel
/// and no name.
/// </summary>
internal class SystemDialogService : ISystemDialogService
{
    public IFileOpenDialogResult ShowOpenFileDialog() => ShowOpenFileDialog(null!, FileFilters.AllFiles);

    public IFileOpenDialogResult ShowOpenFileDialog(params FileFilters[] filters) => ShowOpenFileDialog(null!, filters);

    public IFileOpenDialogResult ShowOpenFileDialog(string defaultPath) => ShowOpenFileDialog(defaultPath, FileFilters.AllFiles);

    public IFileOpenDialogResult ShowOpenFileDialog(string defaultPath, params FileFilters[] filters) =>
        Show(new OpenFileDialog(), defaultPath, null, filters);

    public string? ShowOpenFolderDialog(string defaultPath = null)
    {
        var dialog = new OpenFolderDialog { InitialDirectory = defaultPath };
        return dialog.ShowDialog() == true ? dialog.FolderName : null;
    }

    public IFileSaveDialogResult ShowSaveFileDialog(params FileFilters[] filters) => ShowSaveFileDialog(null!, null!, filters);

    public IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, params FileFilters[] filters) => ShowSaveFileDialog(defaultPath, null!, filters);

    public IFileSaveDialogResult ShowSaveFileDialog(string defaultPath, string defaultFileName, params FileFilters[] filters) =>
        Show(new SaveFileDialog(), defaultPath, defaultFileName, filters);

    /// <summary>
    /// The filters are shown in the order given; the first one supplies the default extension.
    /// </summary>
    private static FileDialogResult Show(FileDialog dialog, string? defaultPath, string? defaultFileName, FileFilters[] filters)
    {
        dialog.InitialDirectory = defaultPath;
        dialog.FileName = defaultFileName;
        dialog.Filter = string.Join("|", filters.Select(f => f.GetEnumDescription()));
        dialog.DefaultExt = filters.DefaultIfEmpty(FileFilters.AllFiles).First().GetAttributeOfType<DefaultExtension>()?.Extension;
        return dialog.ShowDialog() == true ? new(dialog.FileName, ButtonResult.OK) : new(null, ButtonResult.Cancel);
    }
}

/// <summary>
/// Result of an open or save file dialog; deconstructs to (file name, button).
/// </summary>
public record FileDialogResult(string? FileName, ButtonResult ButtonResult) : IFileOpenDialogResult, IFileSaveDialogResult;
