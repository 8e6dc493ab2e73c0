// Stand-in for DevExpress.Xpf.Editors and DevExpress.Xpf.PropertyGrid (editors, column edit settings, property grid and their event args): plain WPF controls that hold their properties and draw nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/propertygrid", "DevExpress.Xpf.PropertyGrid")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]

namespace DevExpress.Xpf.Editors
{
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty =
            DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public object? EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
    }

    public class SpinEdit : BaseEdit
    {
        /// <summary>
        /// This stub stores Mask and MaskUseAsDisplayFormat without using them and draws no editor.
        /// DevExpress's SpinEdit applies the mask to typed input and, when MaskUseAsDisplayFormat
        /// is set, to the displayed text.
        /// </summary>
        public static readonly DependencyProperty MaskProperty =
            DependencyProperty.Register(nameof(Mask), typeof(string), typeof(SpinEdit));
        public static readonly DependencyProperty MaskUseAsDisplayFormatProperty =
            DependencyProperty.Register(nameof(MaskUseAsDisplayFormat), typeof(bool), typeof(SpinEdit));

        public string? Mask { get => (string?)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public bool MaskUseAsDisplayFormat { get => (bool)GetValue(MaskUseAsDisplayFormatProperty); set => SetValue(MaskUseAsDisplayFormatProperty, value); }
    }

    public delegate void DialogOpeningEventHandler(object sender, DialogOpeningEventArgs e);

    public class PathDialogParameters { public string? InitialDirectory { get; set; } }

    public class DialogOpeningEventArgs : RoutedEventArgs
    {
        public DialogOpeningEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source) { }
        public PathDialogParameters DialogParameters { get; } = new();
    }

    /// <summary>Holds the path; the stand-in draws no browse button, so DialogOpening is not raised.</summary>
    public class BrowsePathEdit : BaseEdit
    {
        public static readonly RoutedEvent DialogOpeningEvent = EventManager.RegisterRoutedEvent(
            nameof(DialogOpening), RoutingStrategy.Direct, typeof(DialogOpeningEventHandler), typeof(BrowsePathEdit));

        public event DialogOpeningEventHandler DialogOpening
        {
            add => AddHandler(DialogOpeningEvent, value);
            remove => RemoveHandler(DialogOpeningEvent, value);
        }
    }
}

namespace DevExpress.Xpf.PropertyGrid
{
    public enum CollectionButtonKind { New, Remove }

    public class EditableDataObject { public object? Value { get; set; } }

    public class RowData
    {
        public object? Parent { get; set; }
        public Type? Type { get; set; }
        public string FullPath { get; set; } = string.Empty;
        public string Header { get; set; } = string.Empty;
        public object? Value { get; set; }
    }

    public delegate void CollectionButtonsVisibilityEventHandler(object sender, CollectionButtonsVisibilityEventArgs e);

    public class CollectionButtonsVisibilityEventArgs : EventArgs
    {
        public CollectionButtonsVisibilityEventArgs(CollectionButtonKind buttonKind, object? value) { ButtonKind = buttonKind; Value = value; }
        public CollectionButtonKind ButtonKind { get; }
        public object? Value { get; }
        public bool IsVisible { get; set; } = true;
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        public CustomDisplayTextEventArgs(RowData row, string? displayText) { Row = row; DisplayText = displayText; }
        public RowData Row { get; }
        public string? DisplayText { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Holds the edited object; it draws no rows or buttons, so its events are not raised.</summary>
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl));

        public object? SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }

#pragma warning disable CS0067
        public event CollectionButtonsVisibilityEventHandler? CollectionButtonsVisibility;
        public event CustomDisplayTextEventHandler? CustomDisplayText;
#pragma warning restore CS0067
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    /// <summary>Editor settings of a grid column; they only hold their values.</summary>
    public abstract class BaseEditSettings : Freezable { }

    public class TextEditSettings : BaseEditSettings
    {
        public static readonly DependencyProperty DisplayFormatProperty =
            DependencyProperty.Register(nameof(DisplayFormat), typeof(string), typeof(TextEditSettings));

        public string? DisplayFormat { get => (string?)GetValue(DisplayFormatProperty); set => SetValue(DisplayFormatProperty, value); }

        protected override Freezable CreateInstanceCore() => new TextEditSettings();
    }
}
