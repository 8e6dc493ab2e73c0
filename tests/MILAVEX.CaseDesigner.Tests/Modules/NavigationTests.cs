/*
 * Registers five screens with the navigation service and checks that navigating to each one makes
 * exactly the two region requests expected: the screen's main view in ContentRegion and its
 * palette view in ContextPanelRegion. RecordingRegionManager records every request and calls back
 * with success at once, so NavigateTo's result and the recorded view names can be checked without
 * WPF. An id that was never registered makes NavigateTo throw.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Menu;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Views;
using MILAVEX.CaseDesigner.Modules.HomeScreen.Menu;
using MILAVEX.CaseDesigner.Modules.HomeScreen.Views;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.ReportsScreen.Views;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Menu;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.Modules.ModuleTestData;

namespace MILAVEX.CaseDesigner.Tests.Modules;

[Collection(AppServices.Collection)]
public class NavigationTests
{
    [Fact]
    public async Task EachScreenIsReachedByItsIdAndAnUnknownIdIsRefused()
    {
        var regions = new RecordingRegionManager();
        var app = await CreateAsync(regions);
        var navigation = app.Resolve<INavigationService>();
        // The ids and views the modules' OnInitialized hand to ModuleBase (which names the view types, so it cannot run without WPF).
        (StringId Id, string Content, string Palette)[] screens =
        [
            (NavigationIds.NavHome, nameof(HomeScreenMainView), nameof(HomeScreenPaletteView)),
            (NavigationIds.NavSettings, nameof(SettingsScreenMainView), nameof(SettingsScreenPaletteView)),
            (NavigationIds.NavReports, nameof(ReportPreviewView), nameof(ReportsScreenPaletteView)),
            (NavigationIds.NavReportDesign, nameof(ReportDesignerView), nameof(ReportsScreenPaletteView)),
            (NavigationIds.NavAdditionalComponents, nameof(AdditionalComponentsMainView), nameof(AdditionalComponentsPaletteView)),
        ];
        // Every screen has to be registered before the loop below navigates to it. The palette
        // view name is passed before the content view name.
        foreach (var screen in screens)
            navigation.AddNavigationItem(screen.Id, screen.Palette, screen.Content, true, false, (string?)null, (string?)null);

        foreach (var screen in screens)
        {
            Assert.True(navigation.NavigateTo(screen.Id));
            // TakeLast(2) picks the two requests this NavigateTo just made, with the content
            // region first. Split('?')[0] drops anything after a '?' in the source, so only the
            // view name is compared.
            Assert.Equal([("ContentRegion", screen.Content), ("ContextPanelRegion", screen.Palette)],
                regions.Requests.TakeLast(2).Select(r => (r.Region, r.Source.Split('?')[0])));
        }
        // NavigationService looks the id up and uses the item it finds: an unknown id has none.
        Assert.Throws<NullReferenceException>(() => navigation.NavigateTo(StringId.Create("Nowhere")));
    }
}
