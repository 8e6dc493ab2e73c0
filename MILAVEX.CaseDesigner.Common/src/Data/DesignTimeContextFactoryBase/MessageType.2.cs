/*
 * Message severities; None is zero, so it is the default value.
 */
namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

public enum MessageType
{
    None = 0,
    Error,
    Warn,
    Info,
    Ok
}
