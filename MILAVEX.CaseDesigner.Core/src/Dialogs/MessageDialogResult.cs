/*
 * The button a message box closed with; None is the default value.
 */
namespace MILAVEX.CaseDesigner.Core.Dialogs;

public enum MessageDialogResult
{
    None,
    Ok,
    Yes,
    No,
    Cancel
}
