using System.Windows.Controls;
using System.Windows;
using System.Threading.Tasks;

namespace MILAVEX.CaseDesigner.Core
{
    /// <summary>
    /// Attached helpers that report whether a ScrollViewer is scrolled to the bottom, plus vertical
    /// centring of an element inside it.
    /// </summary>
    public static class ScrollViewerHelper
    {
        /// <summary>
        /// Usage: xmlns:helpers="clr-namespace:MILAVEX.CaseDesigner.Core"
        /// helpers:ScrollViewerHelper.UseAttachedProperties="True" 
        /// </summary>
        public static readonly DependencyProperty UseAttachedPropertiesProperty = DependencyProperty.RegisterAttached("UseAttachedProperties", typeof(bool), typeof(ScrollViewerHelper), new PropertyMetadata(false, UseAttachedHelpersChanged));

        [AttachedPropertyBrowsableForType(typeof(ScrollViewer))]
        public static bool GetUseAttachedProperties(DependencyObject obj)
        {
            return (bool)obj.GetValue(UseAttachedPropertiesProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(ScrollViewer))]
        public static void SetUseAttachedProperties(DependencyObject obj, bool value)
        {
            obj.SetValue(UseAttachedPropertiesProperty, value);
        }

        private static void UseAttachedHelpersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ScrollViewer raises ScrollChanged, so on any other element the property has
            // no effect.
            if (d is not ScrollViewer) return;
            if ((bool)e.NewValue == true)
            {
                ((ScrollViewer)d).ScrollChanged += OnScrollViewerScrollChanged;
                // Evaluated once right away so IsAtEnd and IsNotAtEnd are correct before the first
                // scroll event arrives.
                EvaluateIsAtEnd((ScrollViewer)d);
            }
            else
            {
                ((ScrollViewer)d).ScrollChanged -= OnScrollViewerScrollChanged;
            }
        }

        /// <summary>
        /// Check if scroll reached the end.
        /// </summary>
        public static readonly DependencyPropertyKey IsAtEndProperty =
            DependencyProperty.RegisterAttachedReadOnly("IsAtEnd", typeof(bool), typeof(ScrollViewerHelper), new PropertyMetadata(false));

        public static bool GetIsAtEnd(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsAtEndProperty.DependencyProperty);
        }

        public static void SetIsAtEnd(DependencyObject obj, bool value)
        {
            obj.SetValue(IsAtEndProperty, value);
        }

        /// <summary>
        /// Used for binding for hiding the "Go to end button".
        /// </summary>
        public static readonly DependencyPropertyKey IsNotAtEndProperty = 
            DependencyProperty.RegisterAttachedReadOnly("IsNotAtEnd", typeof(bool), typeof(ScrollViewerHelper),
                new PropertyMetadata(false));

        public static bool GetIsNotAtEnd(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNotAtEndProperty.DependencyProperty);
        }

        public static void SetIsNotAtEnd(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNotAtEndProperty, value);
        }

        /// <summary>
        /// IsAtEnd and IsNotAtEnd are always set as opposites. When the content fits without
        /// scrolling (ScrollableHeight 0), the viewer counts as at the end.
        /// </summary>
        private static void EvaluateIsAtEnd(ScrollViewer scrollViewer)
        {
            if (scrollViewer == null) return;

            // Make the testing smaller such that the (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight == scrollViewer.ExtentHeight) will not work in all occasions.
            if (scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight)
            {
                SetIsAtEnd(scrollViewer, true);
                SetIsNotAtEnd(scrollViewer, false);
            }
            else
            {
                SetIsAtEnd(scrollViewer, false);
                SetIsNotAtEnd(scrollViewer, true);
            }
        }

        private static void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            EvaluateIsAtEnd(sender as ScrollViewer);
        }

        /// <summary>
        /// Polls up to 10 times, 200 ms apart, about 2 s in all, because the matching element may
        /// not exist yet. The first search runs only after the first delay. If nothing matches by
        /// the tenth try, it returns without scrolling.
        /// </summary>
        public static async Task CenterIntoView<TElement, TDataContext>(this ScrollViewer scrollViewer, Predicate<TDataContext> predicate) where TElement : FrameworkElement
        {
            if (scrollViewer == null) return;

            for (int i = 0; i < 10; i++)
            {
                await Task.Delay(200);

                var elemt = scrollViewer.FindFirstFrameworkElementByDataContextValue<TElement, TDataContext>(predicate);

                if (elemt != null)
                {
                    scrollViewer.CenterItemInView(elemt);
                    break;
                }
            }
        }

        /// <summary>
        /// Centers the provided FrameworkElement within the ScrollViewer's view based on its vertical position.
        /// </summary>
        /// <param name="scrollViewer">The ScrollViewer containing the element.</param>
        /// <param name="item">The FrameworkElement to center in view vertically.</param>
        /// <remarks>
        /// This method adjusts the ScrollViewer's vertical offset to position the specified item in the center of the visible area.
        /// It calculates the necessary scroll offset by determining the item's distance from the center of the ScrollViewer's viewport.
        /// Note: This method only scrolls vertically and does not adjust horizontal offset.
        /// </remarks>
        public static void CenterItemInView(this ScrollViewer scrollViewer, FrameworkElement item)
        {
            if (item == null || scrollViewer == null) return;

            // Only the top edge is tested. An item whose top lies inside the viewport counts as
            // visible even if its bottom is cut off, and a top at exactly 0 does not count.
            double itemY = item.TranslatePoint(new Point(0, 0), scrollViewer).Y;
            double viewportHeight = scrollViewer.ViewportHeight;

            // Check if the item is already visible within the scrollviewer viewport
            if (itemY > 0 && itemY < viewportHeight) return;

            double itemHeight = item.ActualHeight;
            // Item top within the content, minus half the viewport, plus half the item. E.g. top
            // 1000, height 40, viewport 400 gives 1000 - 200 + 20 = 820, which puts the item's
            // centre mid-viewport. The ScrollViewer clamps offsets past either end, so items near
            // the edges cannot be fully centred.
            double offset = item.TranslatePoint(new Point(0, 0), scrollViewer.Content as UIElement).Y - viewportHeight / 2 + itemHeight / 2;

            scrollViewer.ScrollToVerticalOffset(offset);
        }
    }

}
