/*
 * Code-behind for a loading overlay that exposes a bubbling RequestClose routed event. Releasing
 * the left mouse button while both Control and Alt are held raises the event with the overlay as
 * source, so an ancestor that handles RequestClose can dismiss the overlay.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Utils;
using MILAVEX.CaseDesigner.Core.Menu.Controls;

namespace MILAVEX.CaseDesigner.NetFramework.Core.Controls;

/// <summary>
///     Interaction logic for LoadingOverlay.xaml
/// </summary>
public partial class LoadingOverlay
{
    public static readonly RoutedEvent RequestCloseEvent =
            EventManager.RegisterRoutedEvent("RequestClose", RoutingStrategy.Bubble, typeof(RequestCloseEventHandler),
                typeof(LoadingOverlay));

    public LoadingOverlay()
    {
        InitializeComponent();
    }

    /// <summary>
    /// As a preview handler, it sees the button release during the tunneling phase, before the
    /// element under the mouse does. A release without both keys held does nothing.
    /// </summary>
    private void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (KeyboardHelper.IsControlPressed && KeyboardHelper.IsAltPressed)
        {
            RaiseRequestCloseEvent();
        }
    }

    public event RequestCloseEventHandler RequestClose
    {
        add => AddHandler(RequestCloseEvent, value);
        remove => RemoveHandler(RequestCloseEvent, value);
    }

    private void RaiseRequestCloseEvent()
    {
        RaiseEvent(new RoutedEventArgs(RequestCloseEvent, this));
    }
}

public delegate void RequestCloseEventHandler(object sender, EventArgs e);
