/*
 * Styles a popup message as either an error or a success.
 */
namespace MILAVEX.CaseDesigner.Core.Dialogs;

public enum MessagePopupType
{
    Error,
    Success
}
