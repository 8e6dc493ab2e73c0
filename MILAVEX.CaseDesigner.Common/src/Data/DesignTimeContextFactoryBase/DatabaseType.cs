/*
 * Names the two database engines a design-time provider can be configured for.
 */
namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

public enum DatabaseType
{
    MicrosoftSQLServer = 0,
    SqLite = 1
}
