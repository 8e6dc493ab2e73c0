using System.Windows;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Attached properties for framework elements.
/// </summary>
public static class FrameworkElementHelper
{
    /// <summary>
    /// True while a mouse button is pressed over the element (set by IsPressedBehavior).
    /// </summary>
    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.RegisterAttached(
        "IsPressed", typeof(bool), typeof(FrameworkElementHelper), new PropertyMetadata(false));

    public static bool GetIsPressed(DependencyObject element) => (bool)element.GetValue(IsPressedProperty);

    public static void SetIsPressed(DependencyObject element, bool value) => element.SetValue(IsPressedProperty, value);
}
