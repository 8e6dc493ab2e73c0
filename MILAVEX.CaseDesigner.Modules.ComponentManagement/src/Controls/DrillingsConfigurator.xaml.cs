using System.Windows;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using MILAVEX.CaseDesigner.Models;
using UserControl = System.Windows.Controls.UserControl;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    /// <summary>
    /// Interaction logic for DrillingsConfigurator.xaml
    /// </summary>
    public partial class DrillingsConfigurator : UserControl
    {
        public DrillingsConfigurator()
        {
            InitializeComponent();
            this.DrillingsDataGrid.DataContextChanged += this.DrillingsDataGrid_DataContextChanged;
        }

        private void DrillingsDataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers are moved from the old source to the new one, so a replaced collection no
            // longer resizes this grid.
            var newValue = e.NewValue as ObservableCollectionListSource<Drilling>;
            var oldValue = e.OldValue as ObservableCollectionListSource<Drilling>;
            if (oldValue != null)
            {
                oldValue.CollectionChanged -= this.DrillingsConfigurator_CollectionChanged;
            }
            if (newValue != null)
            {
                newValue.CollectionChanged += this.DrillingsConfigurator_CollectionChanged;
            }
        }

        // Fix bug where it's impossible to scroll currently expanded rows. Stretches the rows to fill the DataGrid. DataGrid:CanUserAddRows = true
        private void DrillingsConfigurator_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Each column's current width becomes its minimum, and star sizing then spreads the
            // remaining space; for example, two columns at 100 and 200 in a 500-wide grid each
            // stay at least that wide and share the space beyond that.
            foreach (var column in DrillingsDataGrid.Columns)
            {
                column.MinWidth = column.ActualWidth;
                column.Width = new(1, System.Windows.Controls.DataGridLengthUnitType.Star);           // Star means that the new width should be proportional to the other columns.
            }
        }
    }
}
