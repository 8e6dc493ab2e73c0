using System.Windows;

namespace  MILAVEX.CaseDesigner.Modules.SplashScreen.Behaviors;

/// <summary>
/// Attached behavior to a SplashView, adding capability to move or tear the splash screen down by double
/// click or click dragging.
/// </summary>
public class SplashInteractivityBehavior
{
    /// <summary>
    /// Identifies the SplashInteractivity.Enabled attached property.
    /// </summary>
    public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
            "Enabled", typeof(bool), typeof(SplashInteractivityBehavior),
            new PropertyMetadata(OnEnabledChanged));

    /// <summary>
    /// Setup event handlers
    /// </summary>
    /// <param name="obj">Window</param>
    /// <param name="args"></param>
    private static void OnEnabledChanged(DependencyObject obj,
        DependencyPropertyChangedEventArgs args)
    {
        // Only wires handlers when the property is set to true on a Window; false or other
        // elements are ignored, and setting true twice would attach duplicate handlers.
        if (obj is not Window splash || args.NewValue is not true) { return; }
        // Ensure application dispatcher shuts down regardless of who closes it
        splash.Closed += (_, _) =>
        {
            // Clearing the DataContext drops the bindings to the view model before the dispatcher
            // stops.
            splash.DataContext = null;
            // Shutting down this window's dispatcher ends Dispatcher.Run on the splash thread,
            // whether the close came from the event or a double-click.
            splash.Dispatcher.InvokeShutdown();
        };
        // Handle a double click on any part of the window
        splash.MouseDoubleClick += (_, _) => splash.Close();
        // drag the window with a single left-click drag
        splash.MouseLeftButtonDown += (_, _) => splash.DragMove();
    }

    /// <summary>
    /// Get the Enabled property of the behavior.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static bool GetEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(EnabledProperty);
    }

    /// <summary>
    /// Set the Enabled property of the behavior.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="value"></param>
    public static void SetEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(EnabledProperty, value);
    }
}
