// Stand-in for DevExpress.Xpf.Grid (GridControl, its columns, TableView): plain WPF controls that hold their properties and draw nothing.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Mvvm.Xpf;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    /// <summary>The view is a logical child, so it shares the grid's DataContext.</summary>
    public abstract class DataControlBase : Control
    {
        public const int NewItemRowHandle = int.MinValue + 1;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(DataControlBase),
                new PropertyMetadata((d, e) => { if (e.NewValue is DataViewBase v) { v.DataControl = (DataControlBase)d; ((DataControlBase)d).AddLogicalChild(v); } }));

        public object? ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataViewBase? View { get => (DataViewBase?)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
    }

    /// <summary>The grid holds its columns; they are not drawn.</summary>
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register(nameof(Columns), typeof(GridColumnCollection), typeof(GridControl));

        public GridControl() => SetValue(ColumnsProperty, new GridColumnCollection());

        public GridColumnCollection Columns => (GridColumnCollection)GetValue(ColumnsProperty);
    }

    /// <summary>Freezable, so bindings inside the columns see the grid's DataContext.</summary>
    public class GridColumnCollection : FreezableCollection<GridColumn> { }

    public class GridColumn : Freezable
    {
        public static readonly DependencyProperty EditSettingsProperty =
            DependencyProperty.Register(nameof(EditSettings), typeof(DevExpress.Xpf.Editors.Settings.BaseEditSettings), typeof(GridColumn));

        /// <summary>
        /// FieldName, Header, ReadOnly and CellTemplate are plain properties in this stub, so XAML
        /// can only give them fixed values, unlike DevExpress, where they are dependency properties
        /// that also accept bindings.
        /// </summary>
        public string? FieldName { get; set; }
        public object? Header { get; set; }
        public bool ReadOnly { get; set; }
        public DataTemplate? CellTemplate { get; set; }
        public DevExpress.Xpf.Editors.Settings.BaseEditSettings? EditSettings { get => (DevExpress.Xpf.Editors.Settings.BaseEditSettings?)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }

        protected override Freezable CreateInstanceCore() => new GridColumn();
    }

    public abstract class DataViewBase : Control
    {
        public DataControlBase? DataControl { get; internal set; }
    }

    /// <summary>Keeps the focused row handle; a new row is made through AddingNewRowCommand and added to the grid's list.</summary>
    public class TableView : DataViewBase
    {
        public static readonly DependencyProperty FocusedRowHandleProperty =
            DependencyProperty.Register(nameof(FocusedRowHandle), typeof(int), typeof(TableView));
        public static readonly DependencyProperty AddingNewRowCommandProperty =
            DependencyProperty.Register(nameof(AddingNewRowCommand), typeof(ICommand), typeof(TableView));
        /// <summary>
        /// This stub stores ValidateRowCommand and InvalidRowExceptionCommand but never runs them,
        /// because no row is edited here, unlike DevExpress, which runs them when a row's changes
        /// are validated and when that validation fails.
        /// </summary>
        public static readonly DependencyProperty ValidateRowCommandProperty =
            DependencyProperty.Register(nameof(ValidateRowCommand), typeof(ICommand), typeof(TableView));
        public static readonly DependencyProperty InvalidRowExceptionCommandProperty =
            DependencyProperty.Register(nameof(InvalidRowExceptionCommand), typeof(ICommand), typeof(TableView));

        public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
        public ICommand? AddingNewRowCommand { get => (ICommand?)GetValue(AddingNewRowCommandProperty); set => SetValue(AddingNewRowCommandProperty, value); }
        public ICommand? ValidateRowCommand { get => (ICommand?)GetValue(ValidateRowCommandProperty); set => SetValue(ValidateRowCommandProperty, value); }
        public ICommand? InvalidRowExceptionCommand { get => (ICommand?)GetValue(InvalidRowExceptionCommandProperty); set => SetValue(InvalidRowExceptionCommandProperty, value); }

        public void AddNewRow()
        {
            var args = new NewRowArgs();
            AddingNewRowCommand?.Execute(args);
            if (args.Item != null && DataControl?.ItemsSource is IList list)
                list.Add(args.Item);
            FocusedRowHandle = DataControlBase.NewItemRowHandle;
        }

        /// <summary>The stand-in has no cell editors to open.</summary>
        public void ShowEditor() { }
    }
}
