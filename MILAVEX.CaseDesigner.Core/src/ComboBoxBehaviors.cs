/*
 * Lets XAML set PreventEscapeSelection on a ComboBox so that Escape, pressed while its dropdown is
 * closed, is swallowed in the tunneling PreviewKeyDown phase before the ComboBox's own key
 * handling sees it. When the dropdown is open, Escape passes through untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core
{
    public static class ComboBoxBehaviors
    {
        public static readonly DependencyProperty PreventEscapeSelectionProperty =
            DependencyProperty.RegisterAttached(
                "PreventEscapeSelection",
                typeof(bool),
                typeof(ComboBoxBehaviors),
                new PropertyMetadata(false, OnPreventEscapeSelectionChanged));

        public static bool GetPreventEscapeSelection(DependencyObject obj)
            => (bool)obj.GetValue(PreventEscapeSelectionProperty);

        public static void SetPreventEscapeSelection(DependencyObject obj, bool value)
            => obj.SetValue(PreventEscapeSelectionProperty, value);

        /// <summary>
        /// Setting the property on anything other than a ComboBox has no effect.
        /// </summary>
        private static void OnPreventEscapeSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ComboBox comboBox)
            {
                // True adds the key handler and false removes it; the callback runs only when the
                // value changes, so a true value is never subscribed twice.
                if ((bool)e.NewValue)
                    comboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
                else
                    comboBox.PreviewKeyDown -= ComboBox_PreviewKeyDown;
            }
        }

        private static void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Check if the key pressed is Escape:
            if (e.Key == Key.Escape)
            {
                if (sender is ComboBox comboBox)
                {
                    // If the dropdown is not open, handle the event to prevent unwanted selection
                    if (!comboBox.IsDropDownOpen)
                        e.Handled = true;
                }
            }
        }


    }
}
