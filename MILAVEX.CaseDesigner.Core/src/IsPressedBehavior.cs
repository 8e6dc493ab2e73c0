/*
 * Mirrors mouse button state into the attached FrameworkElementHelper.IsPressed property on the
 * associated element: any button down sets it true and any button up sets it false. The handlers
 * are added on attach and removed on detach.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core
{
    public sealed class IsPressedBehavior : Behavior<FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview events tunnel, so the flag updates even if a child handles the bubbling
            // mouse event.
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.PreviewMouseUp   += AssociatedObject_PreviewMouseUp;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.PreviewMouseUp   -= AssociatedObject_PreviewMouseUp;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        => AssociatedObject.SetValue(FrameworkElementHelper.IsPressedProperty, false);

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        => AssociatedObject.SetValue(FrameworkElementHelper.IsPressedProperty, true);
    }
}
