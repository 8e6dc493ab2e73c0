/*
 * Code-behind for the main shell window. It shows the status bar only while a debugger is attached
 * and focuses the toolbar on load. It moves focus in response to focus shortcut events. It also
 * passes the loading overlay's close request to the view model and restores keyboard focus after
 * the content is re-enabled.
 */
namespace MILAVEX.CaseDesigner.NetFramework.Views;

using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Modules.SplashScreen.Interfaces;

public partial class MainWindow : IShell
{
    private readonly IKeyboardShortcutService _keyboardShortcutService;
    private FrameworkElement? _lastFocusedElement;

    public MainWindow(IKeyboardShortcutService keyboardShortcutService)
    {
        InitializeComponent();
        this._keyboardShortcutService = keyboardShortcutService;

        // Checked once at construction, so attaching a debugger later does not show the status
        // bar.
        this.StatusBar.Visibility = Debugger.IsAttached ? Visibility.Visible : Visibility.Collapsed;

        this.Loaded += (_, _) =>
        {
            AppInitializer.SetApplicationCurrency();
            // The window is activated first so that moving focus into the toolbar takes effect.
            this.Activate();
            this.ToolBar.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        };
        // Receives the events raised by MainWindowViewModel.SetFocusCommand.
        this._keyboardShortcutService.HandleShortcut<SetFocusShortCutEvent>(this.HandleSetFocusEvent);
    }

    private void HandleSetFocusEvent(SetFocusShortCutEvent e)
    {
        // ControlId values without a case are ignored, and StatusBar focuses the user profile
        // menu.
        switch (e.ControlId)
        {
            case ControlId.ToolPalette:
                this.ToolPalette.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
            case ControlId.MainContent:
                this.MainContent.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
            case ControlId.ToolBar:
                this.ToolBar.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
            case ControlId.StatusBar:
                this.UserProfileMenu.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
        }
    }

    /// <summary>
    /// Does nothing when the DataContext is not a MainWindowViewModel.
    /// </summary>
    private void LoadingOverlay_OnRequestClose(object? sender, EventArgs e)
        => (this.DataContext as ViewModels.MainWindowViewModel)?.ForceDisableLoadingState();

    /// <summary>
    ///     Handles the IsEnabled property of the ContentControl, so that we always restore the correct keyboard focus, once
    ///     our Disable Overlay is closed.
    /// </summary>
    private void RestoreInputFocusAfterIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // While disabled, remember which element had focus so it can be restored later.
        if (e.NewValue is false)
        {
            this._lastFocusedElement = FocusManager.GetFocusedElement(this) as FrameworkElement;
            return;
        }

        if (e.NewValue is true && this._lastFocusedElement is not null)
        {
            // Runs at Loaded priority so the re-enabled content is ready before focusing.
            // Visibility is checked again because the element may have been hidden in the
            // meantime.
            this.Dispatcher
                .BeginInvoke(
                    DispatcherPriority.Loaded, new Action(() =>
                    {
                        if (this._lastFocusedElement is not null && this._lastFocusedElement.IsVisible)
                        {
                            this._lastFocusedElement.Focus();
                        }
                    }));
        }
    }
}
