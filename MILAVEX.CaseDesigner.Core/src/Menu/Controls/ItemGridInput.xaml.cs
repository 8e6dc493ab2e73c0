/*
 * Grid of items: clicking an item writes that item's ComponentId into the bound
 * GridInputViewModel's Value.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
///     Interaction logic for ItemGridInput.xaml
/// </summary>
public partial class ItemGridInput : UserControl
{
    public ItemGridInput()
    {
        InitializeComponent();
    }

    private void DisplayItem_Click(object sender, DisplayItemClickEventArgs e)
    {
        // A DataContext of any other type ignores the click.
        if (DataContext is GridInputViewModel vm)
            vm.Value = e.ExtendedLookupOption.ComponentId;
    }
}
