/*
 * Backs the import and export settings panel. Each command asks for a file through the system
 * dialog service, hands the path to the data transfer service and reports the boolean result
 * through popup or message dialogs. Export runs synchronously. Import first asks for confirmation,
 * since it overwrites all current settings, and then awaits the import.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using System.Windows.Input;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.DataTransfer;


namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.ViewModels;

public class DataTransferSettingsViewModel : ViewModelBase
{
    private readonly ISystemDialogService _systemDialogService;
    private readonly IDataTransferService _dataTransferService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IPopupDialogService _popupDialogService;

    /// <summary>
    /// These properties build a new DelegateCommand on every read instead of caching one.
    /// </summary>
    public ICommand ImportSettingsCommand => new DelegateCommand(ExecuteImportSettings);
    public ICommand ExportSettingsCommand => new DelegateCommand(ExecuteExportSettings);
    public string Description { get; } = "Import and export settings";

    public DataTransferSettingsViewModel(ISystemDialogService systemDialogService,
        IDataTransferService dataTransferService,
        IMessageDialogService messageDialogService,
        IPopupDialogService popupDialogService)
    {
        _systemDialogService = systemDialogService;
        _dataTransferService = dataTransferService;
        _messageDialogService = messageDialogService;
        _popupDialogService = popupDialogService;
    }

    private void ExecuteExportSettings()
    {
        var dialogResult = _systemDialogService.ShowSaveFileDialog(PathConstants.UserDocumentPath, new[] { FileFilters.Settings });

        // If the dialog is cancelled or closed, the export ends with no message.
        if(dialogResult.ButtonResult != ButtonResult.OK) return;

        if(_dataTransferService.ExportToFile(dialogResult.FileName))
        {
            // A successful export shows a popup that includes the chosen file path.
            _popupDialogService.PopupSuccessMessage("Settings exported successfully.", dialogResult.FileName, 2500);
        }
        else
        {
            _popupDialogService.PopupErrorMessage("Exporting settings failed. Please check the log for more information.");
        }
    }

    private async void ExecuteImportSettings()
    {
        // Confirmation comes before the file dialog, so answering No never opens a file picker.
        if(_messageDialogService.ShowYesNo("WARNING: \nImporting settings will overwrite all current settings! \nContinue the import?", "Overwrite settings?", MessageBoxIcon.Question) == MessageDialogResult.No)
        {
            return;
        }

        var dialogResult = _systemDialogService.ShowOpenFileDialog(PathConstants.UserDocumentPath, new[] { FileFilters.Settings });

        if(dialogResult.ButtonResult != ButtonResult.OK) return;

        // Success shows a modal restart prompt rather than a popup; failure shows an error popup
        // that points to the log.
        if(await _dataTransferService.ImportAllUserDataFromFile(dialogResult.FileName))
        {
            _messageDialogService.Show("Please restart Case Designer to finalize the import", "Please restart now", MessageBoxIcon.Information);
        }
        else
        {
            _popupDialogService.PopupErrorMessage("Importing settings failed. Please check the log for more information.");
        }
    }
}
