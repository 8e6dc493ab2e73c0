using MILAVEX.CaseDesigner.Core.Menu;

namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Menu;

/// <summary>
/// Interaction logic for HomeScreenPaletteView.xaml
/// </summary>
public partial class HomeScreenPaletteView : IToolMenu
{
    /// <summary>
    /// Used as the tool menu next to the home screen main view.
    /// </summary>
    public HomeScreenPaletteView()
    {
        InitializeComponent();
    }
}
