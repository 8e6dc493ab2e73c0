/*
 * Attaches filtering to an ItemsControl's item view. Setting Filter installs that predicate
 * directly. Setting SearchText reinstalls Filter if one is set; otherwise it installs a
 * case-insensitive substring match of each item's ToString against the current SearchText.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MILAVEX.CaseDesigner.Core
{
    public static class ItemsControlHelper
    {
        public static readonly DependencyProperty FilterProperty = DependencyProperty.RegisterAttached("Filter", typeof(Predicate<object>), typeof(ItemsControlHelper), new PropertyMetadata(null, OnFilterChanged));
        public static void SetFilter(ItemsControl element, Predicate<object> value)
        {
            element.SetValue(FilterProperty, value);
        }
        public static Predicate<object> GetFilter(ItemsControl element)
        {
            return (Predicate<object>)element.GetValue(FilterProperty);
        }
        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemsControl itemsControl)
            {
                // Assigning Filter to a view that cannot filter throws, so such controls are left
                // unfiltered.
                if (itemsControl.Items.CanFilter)
                {
                    itemsControl.Items.Filter = (Predicate<object>)e.NewValue;
                }
            }
        }
        private static Predicate<object> GetDefaultFilter(ItemsControl itemsControl)
        {
            // The predicate reads SearchText on every call instead of capturing it. Example: with
            // SearchText "bolt", an item whose ToString is "Hex Bolt M6" passes, and a null or
            // empty SearchText lets every item pass.
            return obj =>
            {
                return obj.ToString().Contains(GetSearchText(itemsControl) ?? string.Empty, StringComparison.OrdinalIgnoreCase);
            };
        }
        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.RegisterAttached("SearchText", typeof(string), typeof(ItemsControlHelper), new PropertyMetadata(null, OnSearchTextChanged));
        private static void UpdateFilter(ItemsControl element)
        {
            // A custom Filter takes precedence over the search match; reassigning Items.Filter
            // makes the view re-evaluate its items against the new text.
            element.Items.Filter = GetFilter(element) ?? GetDefaultFilter(element);
        }
        public static void SetSearchText(ItemsControl element, string value)
        {
            element.SetValue(SearchTextProperty, value);
        }
        public static string GetSearchText(ItemsControl element)
        {
            return (string)element.GetValue(SearchTextProperty);
        }
        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ItemsControl itemsControl)
            {
                if (itemsControl.Items.CanFilter)
                {
                    UpdateFilter(itemsControl);
                }
            }
        }
    }
}
