/*
 * Icon kinds a message box can show, with None first.
 */
namespace MILAVEX.CaseDesigner.Core.Dialogs;

public enum MessageBoxIcon
{
    None,
    Error,
    Warning,
    Question,
    Information
}
