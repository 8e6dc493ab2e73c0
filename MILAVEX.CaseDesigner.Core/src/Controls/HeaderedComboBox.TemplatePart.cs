/*
 * Wraps a templated inner ComboBox and adds a type-to-filter list plus deferred writing of the
 * selection into Value. OnApplyTemplate finds the two template parts, mirrors the outer Text
 * binding onto the inner box and hooks its events. While the drop-down is open, typed characters
 * grow FilterText and Backspace shrinks it, and each change refilters the items through
 * ApplyFilter. The selected value is written to Value only when no filter text remains, so closing
 * the drop-down clears the filter first and then commits.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core.Controls;

public partial class HeaderedComboBox
{
    private ComboBox? _combobox;
    private TextBlock? _filterTextBlock;
    /// <summary>
    /// Set while LookupItems is swapped so that a SelectionChanged raised by the new ItemsSource
    /// does not overwrite Value.
    /// </summary>
    private bool _skipValueUpdate;
    private object? _tempValue;

    public override void OnApplyTemplate()
    {
        _combobox = GetTemplateChild("PART_ComboBox") as ComboBox;
        _filterTextBlock = GetTemplateChild("PART_FilterTextBlock") as TextBlock;
        if (_combobox is null || _filterTextBlock is null)
            throw new InvalidOperationException(
                "Please make sure that the required template parts are available in your component template");

        base.OnApplyTemplate();
        SetDisplayConfiguration(_combobox);
        // Reuses the Binding object behind the outer Text so that the inner ComboBox.Text writes
        // to the same source.
        if (GetBindingExpression(TextProperty) is { ParentBinding: { } } bindingExpression)
            BindingOperations.SetBinding(_combobox, System.Windows.Controls.ComboBox.TextProperty,
                bindingExpression.ParentBinding);

        _combobox.DropDownClosed += ComboboxOnDropDownClosed;
        _combobox.KeyUp += ComboBoxKeyUp;
        _combobox.SelectionChanged += Combobox_SelectionChanged;
        _combobox.PreviewMouseWheel += Combobox_PreviewMouseWheel;
    }

    private void ComboboxOnDropDownClosed(object? sender, EventArgs e)
    {
        ClearFilterText();
        TryCommitValue(sender);
    }

    private void Combobox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is not System.Windows.Controls.ComboBox comboBox)
            return;
        
        // While the list is closed, marking the wheel event handled stops the inner box from
        // stepping its selection; with the list open, the wheel scrolls it as usual.
        e.Handled = !comboBox.IsDropDownOpen;
    }

    private void Combobox_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        TryCommitValue(sender);
    }

    // Handles the general text input for this control to apply the filter.
    protected override void OnPreviewTextInput(TextCompositionEventArgs e)
    {
        if (IsEditable)
        {
            // When the control is editable and the list is closed, text with any character other
            // than a digit, '.' or ',' is swallowed, so "1,5" passes and "1a" is dropped.
            if (_combobox is not null && !_combobox.IsDropDownOpen)
                if (e.Text.Length > 0)
                    if (!e.Text.All(cc => char.IsNumber(cc) | (cc == '.') | (cc == ',')))
                    {
                        e.Handled = true;
                        return;
                    }
        }

        if (e.Text.Length > 0 && !char.IsControl(e.Text[0]))
        {
            // Printable input in editable mode, or before the template is applied, leaves here
            // without reaching the base handler.
            if (_combobox is null || IsEditable)
                return;

            if (_combobox.IsDropDownOpen)
                SetFilterText(FilterText + e.Text);
        }

        base.OnPreviewTextInput(e);
    }

    private void ComboBoxKeyUp(object sender, KeyEventArgs e)
    {
        if (e.IsRepeat || e.Key is Key.Up or Key.Down)
            return;

        var comboBox = (ComboBox)sender;

        if (e.Key is Key.Space && !comboBox.IsDropDownOpen && !IsEditable)
        {
            comboBox.IsDropDownOpen = true;
            return;
        }

        if (e.Key is Key.Escape)
        {
            // Escape closes the list only when no filter is pending; in both cases the unfiltered
            // LookupItems are restored.
            if (FilterText.Length == 0)
                comboBox.IsDropDownOpen = false;

            comboBox.ItemsSource = LookupItems;
            return;
        }

        if (e.Key is Key.Back && FilterText.Length > 0)
        {
            var str = FilterText;
            // Drops the last filter character, so "abc" becomes "ab", which refilters through the
            // FilterText change callback.
            SetFilterText(str.Substring(0, str.Length - 1));
        }
    }

    private void SetFilterText(string text)
    {
        SetValue(FilterTextProperty, text);
    }

    private void TryCommitValue(object? sender)
    {
        // Nothing is committed while items are being swapped or a filter is active, so the partial
        // matches shown during filtering never reach Value.
        if (_skipValueUpdate || HasFilterText)
            return;

        if (sender is not ComboBox comboBox)
            return;

        _tempValue = comboBox.SelectedValue;
        if (!string.IsNullOrEmpty(FilterText))
            return;

        if (_tempValue == Value)
            return;

        Value = _tempValue;
        _tempValue = null;
    }

    private void ClearFilterText()
    {
        SetValue(FilterTextProperty, string.Empty);
    }

    private void ApplyFilter()
    {
        if (_combobox == null)
            return;

        var input = IsIComboBoxItemCollection(LookupItems)
            ? (IList)new List<IComboBoxItem>(LookupItems.Cast<IComboBoxItem>()).Where(IComBoboxItemFilterMethod).ToList()
            : new List<object>(LookupItems.Cast<object>()).Where(DefaultFilterMethod).ToList();
        _combobox.ItemsSource = input;

        if (input.Count <= 0 || _combobox.SelectedItem is not null)
            return;
        // Picks the first match when nothing is selected; for example, filter "ab" over Cab and
        // Dog leaves only Cab and selects it.
        _combobox.SelectedItem = input[0];
    }
}
