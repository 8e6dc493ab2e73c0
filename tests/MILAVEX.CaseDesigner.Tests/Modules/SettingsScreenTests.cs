/*
 * Builds the settings module's registrations on a test app whose region manager records
 * navigation. The tests then drive the section palette and SettingsScreenMainViewModel. A section
 * button sends ContentRegion to the main view with parameters, and Arrive replays those parameters
 * so the main view model loads that section's settings objects. The tests cover which settings
 * each section holds, saving to the user and company files, reverting, refusing to leave while
 * there are errors, exporting the settings to a file, and re-checking the save command when a
 * nested DXF layer name changes.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Modules.SettingsScreen;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.ViewModels;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Modularity;
using static MILAVEX.CaseDesigner.Tests.Modules.ModuleTestData;

namespace MILAVEX.CaseDesigner.Tests.Modules;

[Collection(AppServices.Collection)]
public class SettingsScreenTests
{
    private static async Task<(AppServices App, RecordingRegionManager Regions, IReadOnlyList<SectionButton> Buttons, SettingsScreenMainViewModel Main)> CreateScreenAsync()
    {
        var regions = new RecordingRegionManager();
        // Only the module's type registrations are used. The module itself is never initialized.
        var app = await CreateAsync(regions, r => ((IModule)new SettingsScreenModule(null!)).RegisterTypes(r));
        app.Resolve<INavigationService>().AddNavigationItem(NavigationIds.NavSettings, nameof(SettingsScreenPaletteView), nameof(SettingsScreenMainView), true, false, (string?)null, (string?)null);
        // The palette's view model is internal to the module; the module registers it.
        var palette = app.Container.Resolve(typeof(SectionButton).Assembly.GetType("MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu.SettingsScreenPaletteViewModel")!);
        // SectionButtons is read by reflection. ToList fixes one set of button objects, so their
        // IsActive values can be compared after each later command.
        var buttons = Member<IEnumerable<SectionButton>>(palette, "SectionButtons").ToList();
        return (app, regions, buttons, app.Resolve<SettingsScreenMainViewModel>());
    }

    [Fact]
    public async Task SectionsAreListedAndEachButtonShowsItsSettings()
    {
        var (_, regions, buttons, main) = await CreateScreenAsync();

        Assert.Equal(["Global Settings", "Construction Settings", "Pricing Settings", "DXF Settings", "Data Transfer Settings"], buttons.Select(b => b.Title));
        // The first section is active before any button has been pressed.
        Assert.True(buttons[0].IsActive);
        // Zip pairs each button with the space-joined type names of the settings it shows. The
        // data transfer section shows none, so its expected string is empty.
        foreach (var (button, settings) in buttons.Zip(new[] { "GeneralSettings DialogSettings", "ConstructionSettings CastorSettings ExtrusionRivetSettings", "PriceCalculationSettings", "DxfGenerationSettings", "" }))
        {
            button.SelectSectionCommand.Execute();
            var (_, source, parameters) = regions.Requests.Last(r => r.Region == "ContentRegion");
            Assert.StartsWith(nameof(SettingsScreenMainView), source);
            // Arrive hands the recorded parameters to the main view model, after which Settings
            // holds the chosen section's objects.
            RecordingRegionManager.Arrive(main, parameters);
            Assert.Equal(settings, string.Join(" ", main.Settings.Select(s => s.GetType().Name)));
            // Exactly one button is active at a time: the one just pressed.
            Assert.Equal([button], buttons.Where(b => b.IsActive));
        }
    }

    [Fact]
    public async Task AChangeIsSavedAndALaterOneReverted()
    {
        var (app, _, _, main) = await CreateScreenAsync();
        RecordingRegionManager.Arrive(main);
        var general = main.Settings.OfType<GeneralSettings>().Single();

        string saved = Path.Combine(app.Folder, "saved"), unsaved = Path.Combine(app.Folder, "unsaved");

        // An absolute path under the test folder is a valid value. The relative path used further
        // down is not.
        general.DxfOutputFolder = saved;
        main.SaveSettingsCommand.Execute(null);
        // The two files are read together, so the check passes whichever of the user or company
        // settings files holds the value.
        Assert.Contains(saved, File.ReadAllText(PathConstants.UserSettingsFilePath) + File.ReadAllText(PathConstants.CompanySettingsFilePath));
        general.DxfOutputFolder = unsaved;
        // Revert restores the last saved value, which discards the unsaved path.
        main.RevertSettingsCommand.Execute(null);
        Assert.Equal(saved, general.DxfOutputFolder);

        // Leaving is refused while the section has errors; unsaved changes answered "No" are reverted.
        bool? leaves = null;
        general.DxfOutputFolder = "relative";
        main.ConfirmNavigationRequest(RecordingRegionManager.Context(), ok => leaves = ok);
        // The callback receives false while the folder is relative.
        Assert.False(leaves);
        general.DxfOutputFolder = unsaved;
        // The test dialog will answer the unsaved-changes question with No. The view model then
        // reverts, allows leaving, and HasUnsavedChanges goes back to false.
        app.Dialogs.Answer = MessageDialogResult.No;
        main.ConfirmNavigationRequest(RecordingRegionManager.Context(), ok => leaves = ok);
        Assert.Equal((true, saved, false), (leaves, general.DxfOutputFolder, app.Resolve<ISettingsManager>().HasUnsavedChanges));
    }

    [Fact]
    public async Task DataTransferSectionExportsTheSettingsToTheChosenFile()
    {
        var app = await CreateAsync();
        var dataTransfer = app.Resolve<DataTransferSettingsViewModel>();
        app.Resolve<ISettingsManager>().SaveSettings();

        // No file name has been prepared yet, so the file dialog returns none and no message is
        // shown.
        dataTransfer.ExportSettingsCommand.Execute(null);
        Assert.Empty(app.Dialogs.Shown);
        app.Dialogs.NextFileName = Path.Combine(app.Folder, "settings.cddt");
        dataTransfer.ExportSettingsCommand.Execute(null);

        Assert.Equal(["Settings exported successfully."], app.Dialogs.Shown);
        // The chosen file now exists and is not empty.
        Assert.True(new FileInfo(app.Dialogs.NextFileName).Length > 0);
    }

    [Fact]
    public async Task SaveFollowsADxfLayerNameErrorWhileTheScreenIsOpen()
    {
        var (_, regions, buttons, main) = await CreateScreenAsync();
        // buttons[3] is DXF Settings, in the order checked by the first test.
        buttons[3].SelectSectionCommand.Execute();
        var (_, _, parameters) = regions.Requests.Last(r => r.Region == "ContentRegion");
        RecordingRegionManager.Arrive(main, parameters);
        var layer = main.Settings.OfType<DxfGenerationSettings>().Single().DxfLayers.First();
        var raised = 0;
        // CanExecuteChanged is counted so the test can see that the save command is re-evaluated
        // when a layer inside the settings changes.
        main.SaveSettingsCommand.CanExecuteChanged += (_, _) => raised++;

        layer.Name = "ab"; // layer names need at least three characters
        // A change on one DXF layer, deep inside the settings, has to reach the main save command.
        Assert.True(raised > 0);
        Assert.False(main.SaveSettingsCommand.CanExecute(null));
        // A valid name makes the save command executable again.
        layer.Name = "ROUTING-2";
        Assert.True(main.SaveSettingsCommand.CanExecute(null));
    }
}
