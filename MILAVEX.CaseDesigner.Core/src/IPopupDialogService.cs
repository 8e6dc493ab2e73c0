using System;
using System.Threading.Tasks;
using System.Drawing;
using Prism.Services.Dialogs;
using MILAVEX.CaseDesigner.Core.Dialogs;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Shows transient popups: non-modal dialogs and timed success or error messages.
/// </summary>
public interface IPopupDialogService
{
    /// <summary>
    /// Shows a non-modal dialog at the given position and alignment; the callback runs with the
    /// dialog result.
    /// </summary>
    void PopupNonModalDialog(string name, IDialogParameters parameters, PupupPosition position, ContentAlignment alignment, Func<IDialogResult, Task> callback);

    /// <summary>
    /// Popup message box for success
    /// </summary>
    void PopupSuccessMessage(string message, int? displayTimeout = null);

    /// <summary>
    /// Popup message box for success
    /// </summary>
    void PopupSuccessMessage(string message, string fileName, int? displayTimeout = null);

    /// <summary>
    /// Popup message box for success
    /// </summary>
    void PopupSuccessMessage(string message, string fileName, byte[] image, int? displayTimeout = null);

    /// <summary>
    /// Popup message box for failure
    /// </summary>
    void PopupErrorMessage(string message, int? displayTimeout = null);
}
