using System.Windows;

namespace MILAVEX.CaseDesigner.Core.Dialogs;

/// <summary>
/// These methods convert between the WPF MessageBox types and the application's own dialog enums.
/// </summary>
public static class MessageDialogResultExtensions
{
    /// <summary>
    /// Checks weather the result is a yes result.
    /// </summary>
    /// <param name="result">The result.</param>
    /// <returns>True if yes was pressed, otherwise false.</returns>
    public static bool IsYes(this MessageDialogResult result)
    {
        return result == MessageDialogResult.Yes;
    }

    /// <summary>
    /// Checks weather the result is a no result.
    /// </summary>
    /// <param name="result">The result.</param>
    /// <returns>True if no was pressed, otherwise false.</returns>
    public static bool IsNo(this MessageDialogResult result)
    {
        return result == MessageDialogResult.No;
    }

    /// <summary>
    /// Checks weather the result is a cancel result.
    /// </summary>
    /// <param name="result">The result.</param>
    /// <returns>True if cancel was pressed, otherwise false.</returns>
    public static bool IsCancel(this MessageDialogResult result)
    {
        return result == MessageDialogResult.Cancel;
    }

    internal static MessageBoxImage ToMessageBoxImage(this MessageBoxIcon icon)
    {
        // Any icon not listed here falls back to None, so the box then appears without an image.
        return icon switch
        {
            MessageBoxIcon.Error => MessageBoxImage.Error,
            MessageBoxIcon.Question => MessageBoxImage.Question,
            MessageBoxIcon.Warning => MessageBoxImage.Warning,
            MessageBoxIcon.Information => MessageBoxImage.Information,
            _ => MessageBoxImage.None,
        };
    }

    internal static MessageDialogResult ToMessageDialogResult(this MessageBoxResult result)
    {
        // Any WPF result not listed here, such as None, maps to MessageDialogResult.None.
        return result switch
        {
            MessageBoxResult.OK => MessageDialogResult.Ok,
            MessageBoxResult.Yes => MessageDialogResult.Yes,
            MessageBoxResult.No => MessageDialogResult.No,
            MessageBoxResult.Cancel => MessageDialogResult.Cancel,
            _ => MessageDialogResult.None,
        };
    }
}
