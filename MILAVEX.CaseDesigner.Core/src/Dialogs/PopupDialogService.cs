/*
 * Shows timed success and error messages, and any other dialog content registered by name, as
 * non-modal popups. The message calls fill MessagePopupDialogParameters, using a default timeout
 * when none is given, and route through PopupNonModalDialog. On the UI thread, PopupNonModalDialog
 * resolves a window and the content view, makes sure the view has a view model, and hooks the
 * close request, deactivation, placement and closing checks before it shows the window. Place then
 * positions the window relative to the main window, the work area or the mouse.
 */
using System.Drawing;
using System.Numerics;
using System.Windows;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Shows dialog content registered by name in a non-modal IPopupDialogWindow placed by
/// PupupPosition; the popup closes when its view model asks or when it loses activation.
/// </summary>
internal class PopupDialogService : IPopupDialogService
{
    /// <summary>
    /// Passed to the message parameters when a caller gives no timeout.
    /// </summary>
    private const int DefaultDisplayTimeout = 3000;
    private readonly IContainerExtension _container;

    public PopupDialogService(IContainerExtension container)
    {
        _container = container;
    }

    public void PopupSuccessMessage(string message, int? displayTimeout = null) =>
        PopupMessage(MessagePopupDialogParameters.WithSuccess(message, displayTimeout ?? DefaultDisplayTimeout));

    public void PopupSuccessMessage(string message, string fileName, int? displayTimeout = null) =>
        PopupMessage(MessagePopupDialogParameters.WithSuccess(message, fileName, displayTimeout ?? DefaultDisplayTimeout));

    public void PopupSuccessMessage(string message, string fileName, byte[] image, int? displayTimeout = null) =>
        PopupMessage(MessagePopupDialogParameters.WithSuccess(message, image, fileName, displayTimeout ?? DefaultDisplayTimeout));

    public void PopupErrorMessage(string message, int? displayTimeout = null) =>
        PopupMessage(MessagePopupDialogParameters.WithError(message, displayTimeout ?? DefaultDisplayTimeout));

    /// <summary>
    /// Every message uses the BottomCenterWindow position with the popup's bottom-centre point on
    /// the anchor, and its callback does nothing with the result.
    /// </summary>
    private void PopupMessage(MessagePopupDialogParameters parameters) =>
        PopupNonModalDialog(nameof(MessagePopup), parameters, PupupPosition.BottomCenterWindow, ContentAlignment.BottomCenter, _ => Task.CompletedTask);

    public void PopupNonModalDialog(string name, IDialogParameters parameters, PupupPosition position, ContentAlignment alignment, Func<IDialogResult, Task> callback) =>
        DispatcherHelper.InvokeOnUIThread(() =>
        {
            var window = _container.Resolve<IPopupDialogWindow>();
            var content = (FrameworkElement)_container.Resolve<object>(name);
            // Auto-wiring is turned on only when the view has neither a DataContext nor an
            // explicit AutoWireViewModel setting, so a view model already given to the view is
            // kept.
            if (content.DataContext is null && ViewModelLocator.GetAutoWireViewModel(content) is null)
            {
                ViewModelLocator.SetAutoWireViewModel(content, true);
            }

            // The view's DataContext must be an IDialogAware at this point; otherwise the cast
            // throws.
            var viewModel = (IDialogAware)content.DataContext;
            // Becomes true once Closing goes through, so later close requests, such as the
            // deactivation that follows closing, do nothing.
            var closing = false;

            void RequestClose(IDialogResult result)
            {
                if (closing) return;
                window.Result = result;
                window.Close();
            }

            viewModel.RequestClose += RequestClose;
            // Losing activation, for example through a click elsewhere, closes the popup with
            // ButtonResult.None.
            window.Deactivated += (_, _) => RequestClose(new DialogResult(ButtonResult.None));
            // Placement waits for the content to render because Place needs the window's
            // ActualWidth and ActualHeight.
            window.ContentRendered += (_, _) => Place((Window)window, position, alignment);
            // The close is cancelled when the view model refuses; otherwise closing turns true and
            // RequestClose ignores further calls.
            window.Closing += (_, e) => closing = !(e.Cancel = !viewModel.CanCloseDialog());
            // Unhooks the request handler, tells the view model, then passes the callback the
            // result, or an empty DialogResult when none was set.
            window.Closed += async (_, _) =>
            {
                viewModel.RequestClose -= RequestClose;
                viewModel.OnDialogClosed();
                await callback(window.Result ?? new DialogResult());
            };

            window.Content = content;
            window.DataContext = viewModel;
            // The view model gets its parameters before Show, so they are in place when the window
            // first appears.
            viewModel.OnDialogOpened(parameters);
            window.Show();
        });

    /// <summary>
    /// The anchor is the mouse cursor, or one of nine points of the main window (10 to 18) or of the
    /// screen's work area (20 to 28); the popup's point named by alignment is put on the anchor.
    /// </summary>
    private static void Place(Window popup, PupupPosition position, ContentAlignment alignment)
    {
        var owner = Application.Current?.MainWindow;
        var index = (int)position % 10;
        // With no main window, positions 10 to 18 also fall back to the screen's work area.
        var area = (int)position >= 20 || owner is null ? SystemParameters.WorkArea : new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
        // Column is index % 3 and row is index / 3, each halved into 0, half or full size; for
        // example, position 17 gives index 7, column 1 and row 2, which is the centre of the
        // bottom edge.
        var anchor = new System.Windows.Point(area.Left + area.Width * (index % 3) / 2, area.Top + area.Height * (index / 3) / 2);

        // Without a main window the cursor has no reference point, so the area anchor computed
        // above stays.
        if (position == PupupPosition.MouseCursor && owner is not null)
        {
            // The position is relative to the main window, so the window's Left and Top are added
            // to it.
            var mouse = Mouse.GetPosition(owner);
            anchor = new System.Windows.Point(owner.Left + mouse.X, owner.Top + mouse.Y);
        }

        // ContentAlignment is one bit per cell of a 3x3 grid, four bits to a row.
        var cell = BitOperations.Log2((uint)alignment);
        // BottomCenter is bit 9, so cell 9 gives column 1 and row 2: the popup moves left by half
        // its width and up by its full height.
        popup.Left = anchor.X - popup.ActualWidth * (cell % 4) / 2;
        popup.Top = anchor.Y - popup.ActualHeight * (cell / 4) / 2;
    }
}
