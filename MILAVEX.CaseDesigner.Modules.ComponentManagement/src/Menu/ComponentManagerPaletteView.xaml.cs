/*
 * Connects the palette view to its view model. When the DataContext becomes a palette view model,
 * the view keeps a reference and listens for component-id changes, then centres the matching
 * display item in the sections scroll viewer. A click on a display item runs the view model's load
 * command with that item's component id.
 */
using System.Windows;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Menu.Controls;
using UserControl = System.Windows.Controls.UserControl;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Menu
{
    /// <summary>
    /// Interaction logic for ComponentManagerPaletteView.xaml
    /// </summary>
    public partial class ComponentManagerPaletteView : UserControl
    {
        /// <summary>
        /// Stays null until the DataContext is a palette view model, and DisplayItem_Click relies
        /// on it having been set.
        /// </summary>
        private ComponentManagerPaletteViewModel? _viewModel;

        public ComponentManagerPaletteView()
        {
            InitializeComponent();
        }

        // DataContext being set after View was constructed (for example in the navigation to the Region)
        private void ComponentManagerPaletteView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, null included, is ignored, so the earlier view model and its
            // subscription stay in place.
            if (e.NewValue is not ComponentManagerPaletteViewModel vm)
            {
                return;
            }
            _viewModel = vm;

            // Removing the handler before adding it means that assigning the same view model twice
            // still leaves only one handler.
            _viewModel.OnCurrentComponentCodeChanged -= ViewModel_OnCurrentComponentCodeChanged;
            _viewModel.OnCurrentComponentCodeChanged += ViewModel_OnCurrentComponentCodeChanged;

        }

        private async void ViewModel_OnCurrentComponentCodeChanged(string componentId)
        {
            // Scrolls to the first DisplayItem whose ExtendedLookupOption has the given
            // ComponentId.
            await SectionsScrollViewer.CenterIntoView<DisplayItem, ExtendedLookupOption>(x => x.ComponentId == componentId);
        }

        private void DisplayItem_Click(object sender, DisplayItemClickEventArgs e)
        {
            _viewModel!.LoadComponentCommand.Execute(e.ExtendedLookupOption.ComponentId);
        }
    }
}
