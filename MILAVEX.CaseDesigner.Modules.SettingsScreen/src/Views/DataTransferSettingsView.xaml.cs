/*
 * Code-behind for the data transfer settings view; it only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Modules.SettingsScreen.ViewModels;


namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Views;
/// <summary>
/// Interaction logic for DataTransferSettingsView.xaml
/// </summary>
public partial class DataTransferSettingsView : UserControl
{
    public DataTransferSettingsView()
    {
        InitializeComponent();
    }
}
