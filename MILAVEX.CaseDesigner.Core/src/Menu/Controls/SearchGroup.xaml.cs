/*
 * A search box over a list of items that also mirrors the pick state of a SearchGroupViewModel
 * taken from the DataContext. When the DataContext becomes such a view model, the control
 * subscribes to its PropertyChanged and takes its SearchableItems as Items. Changes to its two
 * pick-state properties are copied into read-only dependency properties, and the matching item is
 * scrolled into view. Editing SearchText shows or hides the expander, sets HasFilterText and
 * reapplies the list filter, which refreshes HasFilteredResults. Clicking an item asks the view
 * model to enter pick state when UsePickState is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MILAVEX.CaseDesigner.Core.Controls;

namespace MILAVEX.CaseDesigner.Core.Menu.Controls;

/// <summary>
/// Interaction logic for SearchGroup.xaml
/// </summary>
public partial class SearchGroup
{
    /// <summary>
    /// The view model that is currently subscribed to, kept so its handler can be detached when the
    /// DataContext changes.
    /// </summary>
    private SearchGroupViewModel _searchGroupVm;

    /// <summary>
    /// True when the current filter leaves at least one item in SearchResults; it is written only
    /// by UpdateFilter.
    /// </summary>
    public static readonly DependencyPropertyKey HasFilteredResultsProperty = DependencyProperty.RegisterReadOnly(
        nameof(HasFilteredResults),
        typeof(bool),
        typeof(SearchGroup),
        new PropertyMetadata(false));

    /// <summary>
    /// True while SearchText is not null or empty, as set in SearchTextChanged.
    /// </summary>
    public static readonly DependencyPropertyKey HasFilterTextProperty = DependencyProperty.RegisterReadOnly(
        nameof(HasFilterText),
        typeof(bool),
        typeof(SearchGroup),
        new PropertyMetadata(false));

    /// <summary>
    ///     Named dependency property for the heading atop the group.
    /// </summary>
    public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(
        nameof(HeaderText),
        typeof(string),
        typeof(SearchGroup),
        new PropertyMetadata(string.Empty));

    /// <summary>
    ///     Named dependency property for the image key to look up in the dictionary.
    /// </summary>
    public static readonly DependencyProperty ImageKeyProperty = DependencyProperty.Register(
        nameof(ImageKey),
        typeof(string),
        typeof(SearchGroup),
        new PropertyMetadata(string.Empty, ImageKeyChanged));

    /// <summary>
    ///     Provide a custom no results string
    /// </summary>
    public static readonly DependencyProperty NoResultsTextProperty = DependencyProperty.Register(
        nameof(NoResultsText),
        typeof(string),
        typeof(SearchGroup),
        new PropertyMetadata("<No Results>"));

    /// <summary>
    ///     Named dependency property which stores the text that we will search against.
    /// </summary>
    public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
        nameof(SearchText),
        typeof(string),
        typeof(SearchGroup),
        new PropertyMetadata(string.Empty, SearchTextChanged));

    /// <summary>
    /// The default empty list comes from static metadata, so every SearchGroup shares that one
    /// instance until Items is assigned.
    /// </summary>
    private static readonly DependencyProperty ItemsProperty = DependencyProperty.Register(
        nameof(Items),
        typeof(IEnumerable<object>),
        typeof(SearchGroup),
        new PropertyMetadata(new List<object>()));

    /// <summary>
    /// Gates DisplayItem_OnItemClick: unless this is true, a click does not enter pick state.
    /// </summary>
    public static readonly DependencyProperty UsePickStateProperty =
        DependencyProperty.Register(nameof(UsePickState), typeof(bool), typeof(SearchGroup), new PropertyMetadata(false));

    /// <summary>
    /// Read-only mirror of the view model's IsPickStateActive, refreshed by UpdatePickState.
    /// </summary>
    private static readonly DependencyPropertyKey IsPickStateActiveProperty = DependencyProperty.RegisterReadOnly(
        nameof(IsPickStateActive),
        typeof(bool),
        typeof(SearchGroup),
        new PropertyMetadata(false));

    /// <summary>
    /// Mirror of the view model's CurrentPickStateContext; TryScrollTo compares it with each item's
    /// Code.
    /// </summary>
    private static readonly DependencyPropertyKey CurrentPickStateContextProperty = DependencyProperty.RegisterReadOnly(
        nameof(CurrentPickStateContext),
        typeof(string),
        typeof(SearchGroup),
        new PropertyMetadata(null));

    public static readonly DependencyProperty HidePlacementIndicatorProperty = DependencyProperty.Register(
        nameof(HidePlacementIndicator),
        typeof(bool),
        typeof(SearchGroup),
        new PropertyMetadata(false));

    /// <summary>
    /// With UsePickState on, clicking an item also clears SearchBox, which resets SearchText and so
    /// collapses the expander.
    /// </summary>
    public static readonly DependencyProperty AutoCloseOnSelectionProperty = DependencyProperty.Register(
        nameof(AutoCloseOnSelection),
        typeof(bool),
        typeof(SearchGroup),
        new PropertyMetadata(false));

    public SearchGroup()
    {
        InitializeComponent();

        // SearchTextChanged runs only when the text changes, and the default text is empty, so the
        // expander is collapsed here to match an empty search.
        GroupExpander.Visibility = Visibility.Collapsed;
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is SearchGroupViewModel vm)
        {
            // The old view model is detached first so that the handler is never attached to two
            // view models, or twice to one.
            if (_searchGroupVm != null)
            {
                _searchGroupVm.PropertyChanged -= SearchGroupVm_PropertyChanged;

            }
            _searchGroupVm = vm;
            _searchGroupVm.PropertyChanged += SearchGroupVm_PropertyChanged;
            // Items is taken once per DataContext change; later changes to SearchableItems are not
            // followed, because the handler reacts only to the pick-state property names.
            Items = vm.SearchableItems;

        }
        else
        {
            // For any other DataContext, the handler is detached and the reference dropped, but
            // Items keeps its last value.
            if (_searchGroupVm != null)
            {
                _searchGroupVm.PropertyChanged -= SearchGroupVm_PropertyChanged;
            }

            _searchGroupVm = null;
        }
    }

    private void SearchGroupVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SearchGroupViewModel.IsPickStateActive) ||
            e.PropertyName == nameof(SearchGroupViewModel.CurrentPickStateContext))
        {
            UpdatePickState();
        }
    }

    /// <summary>
    /// Also called from UpdateFilter, which can run before any view model is attached; hence the
    /// null guard.
    /// </summary>
    private void UpdatePickState()
    {
        if (_searchGroupVm is null)
        {
            return;
        }
        IsPickStateActive = _searchGroupVm.IsPickStateActive;
        CurrentPickStateContext = _searchGroupVm.CurrentPickStateContext;

        TryScrollTo(CurrentPickStateContext);
    }

    public bool HasFilteredResults => (bool)GetValue(HasFilteredResultsProperty.DependencyProperty);

    public bool HasFilterText { get => (bool)GetValue(HasFilterTextProperty.DependencyProperty); private set => SetValue(HasFilterTextProperty, value); }

    public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }

    public string ImageKey { get => (string)GetValue(ImageKeyProperty); set => SetValue(ImageKeyProperty, value); }

    public IEnumerable<object> Items { get => (IEnumerable<object>)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }

    public string NoResultsText { get => (string)GetValue(NoResultsTextProperty); set => SetValue(NoResultsTextProperty, value); }

    public string SearchText { get => (string)GetValue(SearchTextProperty); set => SetValue(SearchTextProperty, value); }

    public bool UsePickState { get => (bool)GetValue(UsePickStateProperty); set => SetValue(UsePickStateProperty, value); }

    public bool IsPickStateActive { get => (bool)GetValue(IsPickStateActiveProperty.DependencyProperty); private set => SetValue(IsPickStateActiveProperty, value); }

    public string? CurrentPickStateContext { get => (string)GetValue(CurrentPickStateContextProperty.DependencyProperty); set => SetValue(CurrentPickStateContextProperty, value); }

    public bool HidePlacementIndicator { get => (bool)GetValue(HidePlacementIndicatorProperty); set => SetValue(HidePlacementIndicatorProperty, value); }

    public bool AutoCloseOnSelection { get => (bool)GetValue(AutoCloseOnSelectionProperty); set => SetValue(AutoCloseOnSelectionProperty, value); }

    private static bool ContainsSearchText(IComboBoxItem option, string searchText)
    {
        return option.ContainsSearchText(searchText);
    }

    /// <summary>
    /// Items that are not IComboBoxItem are always hidden. SearchText is trimmed inside the
    /// predicate, so "  bolt " is matched as "bolt".
    /// </summary>
    private void UpdateFilter()
    {
        SearchResults.Items.Filter =
            x => (x as IComboBoxItem) is { } vm && ContainsSearchText(vm, SearchText.Trim());

        // Items.IsEmpty is read after the new filter is set, so it reflects the filtered view and
        // not the full list.
        SetValue(HasFilteredResultsProperty, !SearchResults.Items.IsEmpty);

        // Pick state is refreshed after filtering so the picked item is scrolled into view again
        // in the new result list.
        UpdatePickState();
    }

    /// <summary>
    /// A null key is ignored. The key is looked up among application resources, and the header
    /// image changes only when the resource found is an ImageSource.
    /// </summary>
    private static void ImageKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue == null || (d is not SearchGroup me))
        {
            return;
        }

        if ((Application.Current.TryFindResource((string)e.NewValue) is ImageSource image))
        {
            me.GroupExpander.SetValue(CustomExpanderHelper.HeaderImageProperty, image);
        }
    }

    private static void SearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not SearchGroup me)
        {
            return;
        }

        // Null and empty text both collapse the expander, so the result list shows only while
        // there is search text.
        me.GroupExpander.Visibility = ((string)e.NewValue).IsNullOrEmpty() ? Visibility.Collapsed : Visibility.Visible;
        me.SetValue(HasFilterTextProperty, !((string)e.NewValue).IsNullOrEmpty());
        me.UpdateFilter();
    }

    private void DisplayItem_OnItemClick(object sender, DisplayItemClickEventArgs e)
    {
        // Without a view model or with UsePickState off, the click does nothing here.
        if (UsePickState && _searchGroupVm is not null)
        {
            _searchGroupVm.EnterPickState(e.ExtendedLookupOption.ComponentId);

            if (AutoCloseOnSelection)
            {
                SearchBox.Clear();
            }
        }
    }

    /// <summary>
    /// Searches the whole Items list rather than the filtered view, and returns quietly when the
    /// code is empty, Items is null or no item's Code matches.
    /// </summary>
    private void TryScrollTo(string code)
    {
        if (code.IsNullOrEmpty()) { return; }
        if (Items is null) { return; }

        var existing = Items.FirstOrDefault(x => (x as IComboBoxItem)?.Code == code);
        if (existing is null) { return; }

        SearchResults.ScrollIntoView(existing);
    }
}
