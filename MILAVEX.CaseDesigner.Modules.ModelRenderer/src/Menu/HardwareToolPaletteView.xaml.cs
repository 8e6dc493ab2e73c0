/*
 * Code-behind for the hardware palette. When a search result is clicked while a pick state is
 * active, it expands the first menu section whose grid inputs contain the clicked option. It then
 * centers the display item for the picked component in the section scroll viewer. The current
 * pick-state item code is read from the view model, which sets it in its pick-state callbacks.
 */
using System.Linq;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Menu;
using System.Threading.Tasks;
using System.Windows.Controls;
using MILAVEX.CaseDesigner.Core.Menu.Controls;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Menu;

/// <summary>
/// Interaction logic for HardwareToolPaletteView.xaml
/// </summary>
public partial class HardwareToolPaletteView : UserControl, IToolMenu
{
    private readonly HardwareToolPaletteViewModel? _vm;

    public HardwareToolPaletteView()
    {
        InitializeComponent();
        // The view model is read only once, so if DataContext is not yet a
        // HardwareToolPaletteViewModel here, _vm stays null and both handlers return early.
        _vm = DataContext as HardwareToolPaletteViewModel;
    }

    private async void SearchGroupControl_ItemClick(object sender, DisplayItemClickEventArgs e)
    {
        if (SectionsListControl is null || _vm?.MenuSections is null ||
            (_vm.CurrentPickStateItemCode.IsNullOrEmpty()))
        {
            return;
        }

        // A section matches when any of its GridInputViewModel items lists the clicked option
        // among its lookup items.
        var section =
            _vm.MenuSections.FirstOrDefault(x =>
                x.MenuItemViewModels.OfType<GridInputViewModel>().Any(g =>
                    g.LookupItems.Contains(e.ExtendedLookupOption)));

        if (section is not null)
        {
            section.Expanded = true;
            await TryScrollToPickStateItem();
        }
    }

    private async Task TryScrollToPickStateItem()
    {
        if (_vm is null ||_vm.CurrentPickStateItemCode.IsNullOrEmpty())
        {
            return;
        }

        await ScrollViewerHelper.CenterIntoView<DisplayItem, ExtendedLookupOption>(SectionsScrollViewer,
            x => x.ComponentId == _vm.CurrentPickStateItemCode);
    }
}
