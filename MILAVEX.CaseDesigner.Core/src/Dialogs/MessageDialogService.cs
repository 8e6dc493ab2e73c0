/*
 * Shows modal WPF message boxes with a chosen button set and icon. Each call blocks until the box
 * is closed. The icon is converted going in and the clicked result coming out through the
 * extension methods, and any result other than OK, Yes, No or Cancel becomes None.
 */
using System.Windows;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// Service used to show message dialogs.
/// </summary>
internal class MessageDialogService : IMessageDialogService
{
    public MessageDialogResult Show(string message,
                                     string caption,
                                     MessageBoxIcon icon = MessageBoxIcon.None)
    {
        // OK is passed as the default result for this single-button box, while the other methods
        // pass Cancel.
        return MessageBox.Show(message, caption, MessageBoxButton.OK,
            icon.ToMessageBoxImage(), MessageBoxResult.OK).ToMessageDialogResult();
    }

    public MessageDialogResult ShowOkCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.None)
    {
        return MessageBox.Show(message, caption, MessageBoxButton.OKCancel,
             icon.ToMessageBoxImage(), MessageBoxResult.Cancel).ToMessageDialogResult();
    }

    public MessageDialogResult ShowYesNo(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.None)
    {
        return MessageBox.Show(message, caption, MessageBoxButton.YesNo,
             icon.ToMessageBoxImage(), MessageBoxResult.Cancel).ToMessageDialogResult();
    }

    public MessageDialogResult ShowYesNoCancel(string message, string caption, MessageBoxIcon icon = MessageBoxIcon.None)
    {
        return MessageBox.Show(message, caption, MessageBoxButton.YesNoCancel,
             icon.ToMessageBoxImage(), MessageBoxResult.Cancel).ToMessageDialogResult();
    }
}
