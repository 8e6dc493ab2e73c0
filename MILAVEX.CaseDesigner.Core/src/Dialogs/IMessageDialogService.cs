/*
 * Declares message boxes by button set (OK, OK/Cancel, Yes/No and Yes/No/Cancel), each returning a
 * MessageDialogResult.
 */
using Prism.Services.Dialogs;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

public interface IMessageDialogService
{
    /// <summary>
    /// Icon defaults differ per button set: Information here, Warning for OkCancel, and Question
    /// for both Yes variants.
    /// </summary>
    MessageDialogResult Show(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Information);

    MessageDialogResult ShowOkCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Warning);

    MessageDialogResult ShowYesNo(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Question);

    MessageDialogResult ShowYesNoCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.Question);
}
