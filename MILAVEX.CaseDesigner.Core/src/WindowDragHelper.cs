/*
 * Turns any UIElement into a handle for moving its window. Setting EnableWindowDragHandler true
 * hooks MouseLeftButtonDown and shows a move cursor; setting it false unhooks the handler and
 * resets the cursor to the arrow. On a press, the handler climbs the visual tree to the hosting
 * Window and starts a drag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace MILAVEX.CaseDesigner.Core
{
    public class WindowDragHelper
    {
        public static readonly DependencyProperty EnableWindowDragHandlerProperty =
            DependencyProperty.RegisterAttached(
                "EnableWindowDragHandler",
                typeof(bool),
                typeof(WindowDragHelper),
                new PropertyMetadata(false, OnDragHandlerEnabled));

        private static void OnDragHandlerEnabled(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not UIElement element) return;
            if (e.NewValue is not bool) return;

            if ((bool)e.NewValue)
            {
                element.MouseLeftButtonDown += DragHandler;
                if (element is FrameworkElement fe)
                {
                    fe.Cursor = Cursors.SizeAll;
                }
            }
            else
            {
                element.MouseLeftButtonDown -= DragHandler;
                if (element is FrameworkElement fe)
                {
                    fe.Cursor = Cursors.Arrow;
                }
            }
        }

        /// <summary>
        /// Takes MouseEventArgs, which the button-down event can still use because
        /// MouseButtonEventArgs derives from it.
        /// </summary>
        private static void DragHandler(object sender, MouseEventArgs mouseEventArgs)
        {
            if (sender is not UIElement element) return;

            DependencyObject obj = element;
            var counter = 0;
            // The climb stops after 1000 parent steps without reaching a Window, and then no drag
            // starts.
            while (obj is not Window)
            {
                obj = VisualTreeHelper.GetParent(obj);
                counter++;
                if (counter == 1000)
                    return;
            }
            (obj as Window)?.DragMove();
        }

        public static void SetEnableWindowDragHandler(DependencyObject element, bool value)
        {
            element.SetValue(EnableWindowDragHandlerProperty, value);
        }

        public static bool GetEnableWindowDragHandler(DependencyObject element)
        {
            return (bool)element.GetValue(EnableWindowDragHandlerProperty);
        }
    }
}
