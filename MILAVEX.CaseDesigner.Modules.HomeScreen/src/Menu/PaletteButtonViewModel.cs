#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using AsyncAwaitBestPractices;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using Prism.Regions;
using Prism.Commands;
using Prism.Services.Dialogs;

#endregion

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Menu;

public class PaletteButtonViewModel : ViewModelBase
{
    #region Private Fields

    private readonly INavigationService _navigationService;
    private readonly IDocumentManagerService _documentManagerService;
    private readonly IApplicationCommands _applicationCommands;
    private readonly ISystemDialogService _systemDialogService;
    private readonly DxfGenerationSettings _dxfSettings;
    private readonly GeneralSettings _generalSettings;

    #endregion //Private Fields

    #region Constructor

    /// <summary>
    /// Buttons other than Open start disabled until an active document exists.
    /// </summary>
    public PaletteButtonViewModel(INavigationService navigationService, IDocumentManagerService documentManagerService, IApplicationCommands applicationCommands, ISystemDialogService systemDialogService, List<ISettings> settings)
    {
        _navigationService = navigationService;
        _documentManagerService = documentManagerService;
        _applicationCommands = applicationCommands;
        _systemDialogService = systemDialogService;

        _documentManagerService.ActiveDocumentChanged += ActiveDocumentChanged;
        FileActionCommand = new DelegateCommand<int?>(FileActionCommandHandler);

        PaletteButtons = new[]
        {
            new PaletteButton { Id = 1, ToolTip = "Open Case Designer document", ImageName = "LoadDrawingImage", IsEnabled = true},
            new PaletteButton { Id = 2, ToolTip = "Save Case Designer document", ImageName = "SaveDrawingImage"},
            new PaletteButton { Id = 3, ToolTip = "Save As Case Designer document", ImageName = "SaveAsDrawingImage"},
            new PaletteButton { Id = 4, ToolTip = "Export as STEP", ImageName = "ExportStepDrawingImage"},
            new PaletteButton { Id = 5, ToolTip = "Export as DXF", ImageName = "ExportDxfDrawingImage"}
        };

        // A missing settings entry yields the default instead of failing construction.
        _dxfSettings = settings.GetByTypeOrDefault<DxfGenerationSettings>();
        _generalSettings = settings.GetByTypeOrDefault<GeneralSettings>();
    }

    #endregion //Constructor

    #region Helpers

    /// <summary>
    /// A null document means none is active, so every button except Open is disabled.
    /// </summary>
    private void ActiveDocumentChanged(object sender, IDocument e)
    {
        //open should always be enabled, when a document is active then enable all buttons
        SetButtonStates(e != null, 1);
    }
    /// <summary>
    /// Any ids passed in keep their current state; with no ids, every button is set.
    /// </summary>
    private void SetButtonStates(bool enabled, params int[] excludedButtonIds)
    {
        foreach (var btn in PaletteButtons)
        {
            //do not change the state of the open file button when the active Doc is updated
            if (!excludedButtonIds.Contains(btn.Id))
                btn.IsEnabled = enabled;
        }
    }
    /// <summary>
    /// An unknown or null id reports disabled, so the handler ignores it.
    /// </summary>
    private bool GetButtonState(int? buttonId)
    {
        return PaletteButtons
            .FirstOrDefault(btn => btn.Id == buttonId)?.IsEnabled ?? false;
    }
    #endregion //Helpers

    #region Properties

    public DelegateCommand<int?> FileActionCommand { get; }
    public IEnumerable<PaletteButton> PaletteButtons { get; }
    #endregion //Properties

    #region Commands

    private async void FileActionCommandHandler(int? obj)
    {
        // Guards against a command that reaches the handler while its button is disabled, such as
        // a second click during a running action.
        if (!GetButtonState(obj))
        { 
            //no point on continuing to open, save, or export if button is disabled
            return;
        }

        // Disables every button, Open included, so no second action can start while this one runs.
        SetButtonStates(false);

        try
        {
            switch (obj)
            {
                case 1:
                    // A restored backup counts as a successful open, so both results move on to
                    // the dimensions view.
                    if (await _documentManagerService.OpenDocumentAsync(null) is LoadDocumentResult.Success or LoadDocumentResult.BackupRestored)
                        _navigationService.NavigateTo(NavigationIds.NavDimensions);
                    break;
                case 2:
                case 3:
                    // Id 3 asks for a new location, and id 2 saves in place.
                    _documentManagerService.SaveActiveDocument(obj == 3);
                    break;
                case 4:
                    var filePath = ShowFileSaveDialog(FileFilters.Step, _generalSettings.DefaultStepExportFolder);
                    // Returning here still runs the finally block, so the buttons are re-enabled
                    // after a cancelled dialog.
                    if (filePath == null) return;
                    _applicationCommands.ExportToStepFile.Execute(filePath);

                    break;
                case 5:
                    var outputPath = ShowFileSaveDialog(FileFilters.Dwg, _generalSettings.DxfOutputFolder);
                    // Any empty or cancelled path skips the export.
                    if (string.IsNullOrEmpty(outputPath)) break;
                    _applicationCommands.ExportToDxfFiles.Execute(outputPath);
                    break;
            }
        }
        finally
        {
            //open is always enabled again, the other buttons only with an active document
            SetButtonStates(true);
            // The first call turns Open back on; this one then disables the rest again if no
            // document is active.
            SetButtonStates(_documentManagerService.ActiveDocument != null, 1);
        }
    }

    /// <summary>
    /// Opens a dialog allowing users to select where and how the save the file they desire to export into.
    /// </summary>
    /// <param name="fileTypes">What types of files to export.</param>
    /// <param name="path">Default path of save explorer dialog.</param>
    /// <returns>Path of save file, null if cancelled.</returns>
    private string ShowFileSaveDialog(FileFilters fileTypes, string path = null)
    {
        // With no folder configured, the dialog opens in the user's documents folder.
        var directoryPath = path ?? PathConstants.UserDocumentPath;
        // Reads the active document's name, so this needs an active document; the enabled-button
        // guard makes sure of that.
        IFileSaveDialogResult result = _systemDialogService.ShowSaveFileDialog(directoryPath, _documentManagerService.ActiveDocument.Name, fileTypes);

        if (result.ButtonResult != ButtonResult.OK)
        {
            return null;
        }

        return result.FileName;
    }
    #endregion //Commands

    #region Overrides
    protected override void OnNavigatedTo(NavigationContext navigationContext)
    {
        //Only enable the save button if there already is an open document
        SetButtonStates(_documentManagerService.ActiveDocument != null, 1);
    }

    #endregion
}
