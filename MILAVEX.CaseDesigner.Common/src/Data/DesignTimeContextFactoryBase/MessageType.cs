/*
 * Message severities; DisplayMessage prints the name as the banner label and picks colors from it.
 */
namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

public enum MessageType
{
    None,
    Ok,
    Info,
    Warn,
    Error
}
