/*
 * Code-behind for the reports palette menu: it keeps the navigation service passed to its
 * constructor and, when the designer button is clicked, navigates to the report design view.
 */
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Modules.ReportsScreen.Menu;

/// <summary>
/// Interaction logic for ReportsScreenPaletteView.xaml
/// </summary>
public partial class ReportsScreenPaletteView : UserControl, IToolMenu
{
    private readonly INavigationService _navigationService;

    public ReportsScreenPaletteView(INavigationService navigationService)
    {
        _navigationService = navigationService;
        InitializeComponent();
    }

    private void NavigateDesigner_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        _navigationService.NavigateTo(NavigationIds.NavReportDesign);
    }
}
