/*
 * Code-behind for the palette that passes its two user actions to the shared module commands:
 * picking a search result adds that component by its id, and the add button asks the main view to
 * start a new grid row.
 */
using System.Windows;
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using MILAVEX.CaseDesigner.Modules.AdditionalComponents.Core.Commands;

namespace MILAVEX.CaseDesigner.Modules.AdditionalComponents.Menu
{
    /// <summary>
    /// Interaction logic for AdditionalComponentsPaletteView.xaml
    /// </summary>
    public partial class AdditionalComponentsPaletteView : UserControl, IToolMenu
    {
        private readonly IAdditionalComponentsCommands _commands;
        public AdditionalComponentsPaletteView(IAdditionalComponentsCommands commands)
        {
            InitializeComponent();

            _commands = commands;
        }

        private void SearchGroupControl_ItemClick(object sender, DisplayItemClickEventArgs e)
        {
            // The main view model registers its add handler on this command, so picking a
            // component that is already listed raises its amount instead of adding a row.
            _commands.AddComponentCommand.Execute(e.ExtendedLookupOption.ComponentId);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            _commands.BeginAddNewComponentCommand.Execute(null);
        }
    }
}
