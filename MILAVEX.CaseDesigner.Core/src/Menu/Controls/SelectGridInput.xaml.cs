/*
 * A list-box input whose item container style switches between two application styles, chosen by
 * DisableBuiltinSelectedItemStyling, and whose list ignores key presses.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

public partial class SelectGridInput
{
    /// <summary>
    /// The callback fires only when the value changes, so with the default false the container
    /// style set in XAML is left in place.
    /// </summary>
    public static readonly DependencyProperty DisableBuiltinSelectedItemStylingProperty =
        DependencyProperty.Register(nameof(DisableBuiltinSelectedItemStyling), typeof(bool), typeof(SelectGridInput),
            new PropertyMetadata(false, SetBackGroundProperty));

    /// <summary>
    /// Both styles are looked up once, in the constructor; the `as Style` cast leaves a field null
    /// if the resource is not a Style.
    /// </summary>
    private readonly Style _defaultContainerStyle;
    private readonly Style _containerStyleWithoutSelect;

    private static void SetBackGroundProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not SelectGridInput me)
            return;

        if (e.NewValue is bool b)
        {
            // True selects the style without selection styling, and false restores the default
            // custom style.
            me.PART_SelectGridListBox.ItemContainerStyle = b ? me._containerStyleWithoutSelect : me._defaultContainerStyle;
        }
    }

    public SelectGridInput()
    {
        InitializeComponent();

        _defaultContainerStyle = Application.Current.Resources["Zendevel.Styles.ListBoxItem.Custom"] as Style;
        _containerStyleWithoutSelect = Application.Current.Resources["Zendevel.Styles.ListBoxItem.Custom.WithoutSelect"] as Style;
    }

    public bool DisableBuiltinSelectedItemStyling
    {
        get
        {
            return (bool)GetValue(DisableBuiltinSelectedItemStylingProperty);
        }

        set
        {
            SetValue(DisableBuiltinSelectedItemStylingProperty, value);
        }
    }

    private void ListBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (!(sender is ListBox)) return;
        // Marking the preview event handled stops the KeyDown event from reaching the ListBox, so
        // keys do not move or change its selection.
        e.Handled = true;
    }
}
