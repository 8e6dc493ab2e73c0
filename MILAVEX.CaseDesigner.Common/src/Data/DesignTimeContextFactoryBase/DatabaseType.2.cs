/*
 * Database providers a design-time context factory can target.
 */
namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

public enum DatabaseType
{
    SqlServer,
    Sqlite
}
