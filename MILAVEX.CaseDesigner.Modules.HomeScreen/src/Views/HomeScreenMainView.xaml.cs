namespace MILAVEX.CaseDesigner.Modules.HomeScreen.Views;

/// <summary>
/// Interaction logic for HomeScreenMainView.xaml
/// </summary>
public partial class HomeScreenMainView
{
    public HomeScreenMainView()
    {
        InitializeComponent();
    }
}
