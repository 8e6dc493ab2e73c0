/*
 * A clickable item that shows an ExtendedLookupOption taken from its DataContext. Releasing the
 * mouse over an enabled item raises the bubbling ItemClick event, which carries that option. The
 * item also keeps a read-only IsInPickState flag: UpdatePickState recomputes it from UsePickState,
 * PickStateContextValue and IsPickStateActive compared with the option's ComponentId. The
 * recompute runs when the control loads and, after that, whenever one of those three properties
 * changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
///     Interaction logic for DisplayItem.xaml
/// </summary>
public partial class DisplayItem : UserControl
{
    /// <summary>
    /// Bubbles up the element tree, so any ancestor can handle clicks from many items in one place.
    /// </summary>
    public static readonly RoutedEvent ItemClickEvent = EventManager.RegisterRoutedEvent(nameof(ItemClick), RoutingStrategy.Bubble, typeof(DisplayClickEventHandler), typeof(DisplayItem));
    public static readonly DependencyProperty HidePlacementIndicatorProperty = DependencyProperty.Register(nameof(HidePlacementIndicator), typeof(bool), typeof(DisplayItem), new PropertyMetadata(false));
    public static readonly DependencyProperty HideOptionCodeProperty = DependencyProperty.Register(nameof(HideOptionCode), typeof(bool), typeof(DisplayItem), new PropertyMetadata(false));

    /// <summary>
    /// Nullable, and UpdatePickState treats null the same as false.
    /// </summary>
    public static readonly DependencyProperty
        IsPickStateActiveProperty = DependencyProperty.Register(nameof(IsPickStateActive), typeof(bool?), typeof(DisplayItem), new PropertyMetadata(false, PickStateRelatedPropertyChanged));

    public static readonly DependencyProperty PickStateContextValueProperty =
        DependencyProperty.Register(nameof(PickStateContextValue), typeof(string), typeof(DisplayItem), new PropertyMetadata(null, PickStateRelatedPropertyChanged));

    public static readonly DependencyProperty UsePickStateProperty = DependencyProperty.Register(nameof(UsePickState), typeof(bool), typeof(DisplayItem), new PropertyMetadata(false, PickStateRelatedPropertyChanged));
    /// <summary>
    /// Read-only key: only this class can write the value, through the private setter, while
    /// bindings can still read it.
    /// </summary>
    public static readonly DependencyPropertyKey IsInPickStateProperty = DependencyProperty.RegisterReadOnly(nameof(IsInPickState), typeof(bool), typeof(DisplayItem), new PropertyMetadata(false));
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DisplayItem), new PropertyMetadata(false));

    public DisplayItem()
    {
        InitializeComponent();
        // The change callback ignores updates made before loading, so the first real computation
        // happens here, each time Loaded fires.
        Loaded += (_, _) => UpdatePickState();
    }

    private static void PickStateRelatedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // if the property changed during loading process, ignore it
        if (d is not DisplayItem displayItem || !displayItem.IsLoaded) return;

        displayItem.UpdatePickState();
    }

    public event DisplayClickEventHandler ItemClick
    {
        add => AddHandler(ItemClickEvent, value);
        remove => RemoveHandler(ItemClickEvent, value);
    }

    public bool HidePlacementIndicator
    {
        get => (bool)GetValue(HidePlacementIndicatorProperty);
        set => SetValue(HidePlacementIndicatorProperty, value);
    }

    public bool HideOptionCode
    {
        get => (bool)GetValue(HideOptionCodeProperty);
        set => SetValue(HideOptionCodeProperty, value);
    }


    public bool? IsPickStateActive
    {
        get => (bool?)GetValue(IsPickStateActiveProperty);
        set => SetValue(IsPickStateActiveProperty, value);
    }

    public string? PickStateContextValue
    {
        get => (string?)GetValue(PickStateContextValueProperty);
        set => SetValue(PickStateContextValueProperty, value);
    }

    public bool IsInPickState
    {
        // GetValue needs the DependencyProperty behind the read-only key, not the key itself.
        get => (bool)GetValue(IsInPickStateProperty.DependencyProperty);
        private set => SetValue(IsInPickStateProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public bool UsePickState
    {
        get => (bool)GetValue(UsePickStateProperty);
        set => SetValue(UsePickStateProperty, value);
    }

    /// <summary>
    /// Only Loaded and the three pick-state properties call this, so a new DataContext on its own
    /// does not recompute the flag.
    /// </summary>
    private void UpdatePickState()
    {
        // If the DataContext is not an option, IsInPickState keeps whatever value it already had.
        if (DataContext is not ExtendedLookupOption displayLookupOption) return;

        // Every condition must hold. For example, UsePickState true, context "A1", active true and
        // ComponentId "A1" give true. An active value of null, or an empty context, gives false.
        IsInPickState = UsePickState
                     && !string.IsNullOrEmpty(PickStateContextValue)
                     && (IsPickStateActive ?? false)
                     && PickStateContextValue == displayLookupOption.ComponentId;
    }

    private void RaiseItemClickEvent()
    {
        // The option is null when the DataContext is not an ExtendedLookupOption.
        var newEventArgs = new DisplayItemClickEventArgs(ItemClickEvent, this, DataContext as ExtendedLookupOption);
        RaiseEvent(newEventArgs);
    }

    /// <summary>
    /// Releasing any mouse button counts as a click, and a disabled item raises nothing.
    /// </summary>
    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        if (IsEnabled) RaiseItemClickEvent();
    }
}
