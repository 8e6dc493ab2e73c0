/*
 * Declares the dependency properties of a headered combo box and the callbacks that keep its inner
 * ComboBox in step with them. Changing LookupItems swaps the inner ItemsSource and reapplies the
 * display setup. Changing FilterText updates HasFilterText, which shows or hides the filter text
 * block, and then reruns the filter. Filtering takes one of two routes: collections typed as
 * IComboBoxItem sequences ask each item through ContainsSearchText, and all other collections are
 * matched by DefaultFilterMethod on each item's string form.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core.Controls;

[TemplatePart(Name = "PART_ComboBox", Type = typeof(System.Windows.Controls.ComboBox))]
[TemplatePart(Name = "PART_FilterTextBlock", Type = typeof(System.Windows.Controls.TextBlock))]
public partial class HeaderedComboBox : HeaderedInputControlBase
{
    /// <summary>
    /// Two-way by default; its binding is copied to the inner ComboBox when the template is
    /// applied.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        "Text", typeof(string), typeof(HeaderedComboBox), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
        "DisplayMemberPath", typeof(string), typeof(HeaderedComboBox), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register(
        "SelectedValuePath", typeof(string), typeof(HeaderedComboBox), new PropertyMetadata(null));

    public static readonly DependencyProperty LookupItemsProperty = DependencyProperty.Register(
        "LookupItems", typeof(IEnumerable), typeof(HeaderedComboBox), new PropertyMetadata(null, OnLookupItemsChanged));

    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
        "ItemTemplate", typeof(DataTemplate), typeof(HeaderedComboBox), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedItemTemplateProperty = DependencyProperty.Register(
        "SelectedItemTemplate", typeof(DataTemplate), typeof(HeaderedComboBox), new PropertyMetadata(null));

    public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
        "IsEditable", typeof(bool), typeof(HeaderedComboBox), new PropertyMetadata(false));

    /// <summary>
    /// Starts as an empty string rather than null, which the Length checks in the key and text
    /// handlers rely on.
    /// </summary>
    public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register(
        "FilterText", typeof(string), typeof(HeaderedComboBox), new PropertyMetadata("", OnFilterTextChanged));

    /// <summary>
    /// Registered read-only, so only holders of this key can set HasFilterText, which the public
    /// setter below does.
    /// </summary>
    public static readonly DependencyPropertyKey HasFilterTextProperty = DependencyProperty.RegisterReadOnly(
        "HasFilterText", typeof(bool), typeof(HeaderedComboBox), new PropertyMetadata(false, OnHasFilterTextChanged));

    public HeaderedComboBox()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Does nothing before the template is applied, because _combobox is still null then; the
    /// try/finally resets _skipValueUpdate even if the display setup throws.
    /// </summary>
    private static void OnLookupItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not HeaderedComboBox comboBox || comboBox._combobox is not { } thisComboBox)
            return;

        comboBox._skipValueUpdate = true;
        try
        {
            thisComboBox.ItemsSource = e.NewValue as IEnumerable;
            comboBox.SetDisplayConfiguration(thisComboBox);
        }
        finally
        {
            comboBox._skipValueUpdate = false;
        }
    }

    #region Handle display member

    private void SetDisplayConfiguration(System.Windows.Controls.ItemsControl comboBox)
    {
        // An explicit DisplayMemberPath leaves the inner box as it is.
        if (!DisplayMemberPath.IsNullOrEmpty())
            return;

        // For IComboBoxItem collections without templates, default templates are loaded from
        // resources; FindResource throws if a key cannot be found.
        if (ItemTemplate is null && IsIComboBoxItemCollection(LookupItems))
        {
            if (ItemTemplate is null)
                ItemTemplate = FindResource("ComboBoxItemTemplate") as DataTemplate;
            if (SelectedItemTemplate is null)
                SelectedItemTemplate = FindResource("ComboBoxSelectedItemTemplate") as
                    DataTemplate;
        }

        if (ItemTemplate is not null)
        {
            // WPF rejects a DisplayMemberPath set together with an item template selector, so the
            // path is cleared before the selector is assigned.
            comboBox.DisplayMemberPath = null;
            comboBox.ItemTemplateSelector = new ComboBoxItemTemplateSelector(SelectedItemTemplate, ItemTemplate);
        }
        else
        {
            comboBox.DisplayMemberPath = null;
            // The selector is cleared before DisplayMemberPath is set, for the same reason.
            comboBox.ItemTemplateSelector = null;
            comboBox.DisplayMemberPath = DisplayMemberPath ?? SelectedValuePath;
        }
    }

    private static void OnHasFilterTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is HeaderedComboBox comboBox && comboBox._filterTextBlock is { } textBlock)
            textBlock.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
    }

    private static void OnFilterTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not HeaderedComboBox comboBox)
            return;

        // HasFilterText is updated before filtering, so a TryCommitValue reached through a
        // SelectionChanged that the new ItemsSource may raise already sees the filter as active.
        comboBox.HasFilterText = !string.IsNullOrEmpty(e.NewValue?.ToString());
        comboBox.ApplyFilter();
    }

    #endregion
    
    private static bool IsIComboBoxItemCollection(IEnumerable collection)
    {
        if (collection == null)
        {
            return false;
        }

        // Checks the collection's declared interfaces, not its items: a List<T> whose T implements
        // IComboBoxItem counts, while an ArrayList holding such items does not.
        return collection.GetType().GetInterfaces().Any(interfaceType =>
            interfaceType.IsGenericType &&
            interfaceType.GetGenericTypeDefinition() == typeof(IEnumerable<>) &&
            interfaceType.GetGenericArguments().Any(t => t.IsAssignableTo(typeof(IComboBoxItem))));
    }

    /// <summary>
    /// Uses reflection to get the property path if configured else will return the value of the object as a string.
    /// </summary>
    /// <param name="x">objet that will have it's string value compared</param>
    /// <returns>true if the object's string is in the filter property, otherwise false</returns>
    private bool DefaultFilterMethod(object x)
    {
        if (string.IsNullOrEmpty(FilterText))
            return true;
        string? xObjStr;
        if (DisplayMemberPath is null && SelectedValuePath is null)
        {
            xObjStr = x.ToString();
        }
        else
        {
            // A missing or unset path finds no property and adds nothing to the text.
            var displayMemberValue = x.GetType().GetProperty(DisplayMemberPath ?? "")?.GetValue(x, null);
            var selectedValue = x.GetType().GetProperty(SelectedValuePath ?? "")?.GetValue(x, null);
            // Display and value text are joined, so "Steel" and 3 give "Steel3", and a filter of
            // "el3" matches.
            xObjStr = string.Concat(displayMemberValue, selectedValue);
        }

        // Ordinal, case-insensitive substring match; a null ToString result filters the item out.
        return xObjStr?.Contains(FilterText, StringComparison.OrdinalIgnoreCase) ?? false;
    }

    private bool IComBoboxItemFilterMethod(IComboBoxItem item)
    {
        // An empty filter keeps every item; otherwise the item decides whether it matches.
        return string.IsNullOrEmpty(FilterText) || item.ContainsSearchText(FilterText);
    }

    public string? DisplayMemberPath
    {
        get { return (string)GetValue(DisplayMemberPathProperty); }
        set { SetValue(DisplayMemberPathProperty, value); }
    }

    public string? Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public string? SelectedValuePath
    {
        get { return (string)GetValue(SelectedValuePathProperty); }
        set { SetValue(SelectedValuePathProperty, value); }
    }

    public bool HasFilterText
    {
        get { return (bool)GetValue(HasFilterTextProperty.DependencyProperty); }
        set { SetValue(HasFilterTextProperty, value); }
    }

    /// <summary>
    /// Read-only from outside; SetFilterText and ClearFilterText write it.
    /// </summary>
    public string FilterText => (string)GetValue(FilterTextProperty);

    public bool IsEditable
    {
        get { return (bool)GetValue(IsEditableProperty); }
        set { SetValue(IsEditableProperty, value); }
    }

    public DataTemplate? ItemTemplate
    {
        get { return (DataTemplate)GetValue(ItemTemplateProperty); }
        set { SetValue(ItemTemplateProperty, value); }
    }

    public DataTemplate? SelectedItemTemplate
    {
        get { return (DataTemplate)GetValue(SelectedItemTemplateProperty); }
        set { SetValue(SelectedItemTemplateProperty, value); }
    }

    public IEnumerable? LookupItems
    {
        get { return (IEnumerable)GetValue(LookupItemsProperty); }
        set { SetValue(LookupItemsProperty, value); }
    }

}
