using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Input;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Re-raises mouse wheel input as a bubbling MouseWheel event so an outer scroll viewer gets it
/// instead of this element.
/// </summary>
public sealed class BubbleScrollEventBehavior : Behavior<UIElement>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        AssociatedObject.PreviewMouseWheel += AssociatedObject_PreviewMouseWheel;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.PreviewMouseWheel -= AssociatedObject_PreviewMouseWheel;
        base.OnDetaching();
    }

    /// <summary>
    /// The preview event is cancelled so inner controls never scroll themselves.
    /// </summary>
    private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Mark the event as handled to prevent further processing:
        e.Handled = true;

        // Create a new MouseWheelEventArgs based on the original event data:
        var args = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
        {
            RoutedEvent = UIElement.MouseWheelEvent
        };

        // Re‑raise the event on the AssociatedObject:
        AssociatedObject.RaiseEvent(args);
    }
}
