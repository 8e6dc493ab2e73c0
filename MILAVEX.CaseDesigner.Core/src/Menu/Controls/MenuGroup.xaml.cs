/*
 * A menu section wrapped around an Expander named SectionExpander. The IsExpanded property and the
 * expander stay in sync both ways: the property's change callback sets the expander, and the
 * expander's Expanded and Collapsed events write the property back. When a section expands, it
 * collapses every other MenuGroup found under its parent ScrollViewer that has the same non-empty
 * CollapsibleGroup name, so at most one member of a group stays open. HeaderText is copied into
 * the expander's header.
 */
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
///     Interaction logic for MenuGroup.xaml
/// </summary>
public partial class MenuGroup : UserControl
{
    /// <summary>
    /// The empty default means the section is in no group, so expanding it never collapses other
    /// sections.
    /// </summary>
    public static readonly DependencyProperty CollapsibleGroupProperty =
        DependencyProperty.Register(nameof(CollapsibleGroup), typeof(string), typeof(MenuGroup),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register(nameof(HeaderText), typeof(string), typeof(MenuGroup), new PropertyMetadata(string.Empty, HeaderTextChanged));

    /// <summary>
    /// The callback runs only on a change, so the default of true does not expand anything at
    /// construction.
    /// </summary>
    public static readonly DependencyProperty IsCollapsibleProperty = DependencyProperty.Register(
        nameof(IsCollapsible), typeof(bool), typeof(MenuGroup), new PropertyMetadata(true, IsCollapsibleChanged));

    /// <summary>
    /// The sync loop ends: writing the property changes the expander, and its event writes back the
    /// same value, which raises no further change.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(MenuGroup), new PropertyMetadata(false, IsExpandedChanged));

    public static readonly DependencyProperty DisableBuiltinSelectedItemStylingProperty = DependencyProperty.Register(
        nameof(DisableBuiltinSelectedItemStyling), typeof(bool), typeof(MenuGroup), new PropertyMetadata(false));

    public MenuGroup()
    {
        InitializeComponent();

        // These subscriptions come after InitializeComponent, because SectionExpander exists only
        // once the XAML has loaded.
        SectionExpander.Expanded += SectionExpander_Expanded;
        SectionExpander.Collapsed += SectionExpander_Collapsed;
    }

    public string? CollapsibleGroup
    {
        get => (string?)GetValue(CollapsibleGroupProperty);
        set => SetValue(CollapsibleGroupProperty, value);
    }

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public bool IsCollapsible
    {
        get => (bool)GetValue(IsCollapsibleProperty);
        set => SetValue(IsCollapsibleProperty, value);
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public bool DisableBuiltinSelectedItemStyling
    {
        get => (bool)GetValue(DisableBuiltinSelectedItemStylingProperty);
        set => SetValue(DisableBuiltinSelectedItemStylingProperty, value);
    }

    private void CollapseOthersInSameGroup()
    {
        // if not in any collapsible group, do nothing
        if (string.IsNullOrEmpty(CollapsibleGroup)) return;

        // Peers are searched among the MenuGroup descendants of the ScrollViewer found above this
        // section.
        var parentScrollViewer = this.FindParent<ScrollViewer>();
        var potentialPeers = parentScrollViewer.FindVisualChildren<MenuGroup>();
        foreach (var currentMenuGroup in potentialPeers)
        {
            // For example, with groups "A", "A" and "B", expanding the first "A" collapses only
            // the second "A".
            if (currentMenuGroup == null || currentMenuGroup == this || currentMenuGroup.CollapsibleGroup != CollapsibleGroup) continue;

            // Collapsing a peer raises its Collapsed event, which sets that peer's IsExpanded to
            // false.
            currentMenuGroup.Collapse();
        }
    }

    private static void HeaderTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // A null header is ignored, so the previous header stays.
        if (e.NewValue == null) return;

        if (d is MenuGroup menu) menu.SectionExpander.Header = e.NewValue;
    }

    private static void IsCollapsibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not MenuGroup section) return;

        // Setting the property to false leaves the current expansion as it is.
        if ((bool)e.NewValue) section.Expand();
    }

    private static void IsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Note: the section binding happens in the constructor not this event

        var section = (MenuGroup)d;
        // Setting the property to true also raises Expanded, so peers in the same group collapse
        // just as they do for a user click.
        section.SectionExpander.IsExpanded = (bool)e.NewValue;
    }

    private void SectionExpander_Collapsed(object sender, RoutedEventArgs e)
    {
        IsExpanded = false;
    }

    private void SectionExpander_Expanded(object sender, RoutedEventArgs e)
    {
        // The property is set before peers collapse, so this section's state is already correct
        // while the others change.
        IsExpanded = true;
        CollapseOthersInSameGroup();
    }

    public void Collapse()
    {
        // The Collapsed event handler then updates IsExpanded.
        SectionExpander.IsExpanded = false;
    }

    public void Expand()
    {
        // The Expanded event handler then updates IsExpanded and collapses peers in the same
        // group.
        SectionExpander.IsExpanded = true;
    }
}
