// Stand-in for DevExpress.Xpf.Grid (GridControl, TableView): plain WPF controls that hold their properties and draw nothing.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Mvvm.Xpf;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public abstract class DataControlBase : Control
    {
        public const int NewItemRowHandle = int.MinValue + 1;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(DataControlBase),
                new PropertyMetadata((d, e) => { if (e.NewValue is DataViewBase v) v.DataControl = (DataControlBase)d; }));

        public object? ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataViewBase? View { get => (DataViewBase?)GetValue(ViewProperty); set => SetValue(ViewProperty, value); }
    }

    public class GridControl : DataControlBase { }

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
