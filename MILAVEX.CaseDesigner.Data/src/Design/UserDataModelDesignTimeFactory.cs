/*
 * Tells the shared design-time factory base how to build a UserDataModel and which database it
 * targets: one SQLite provider, userDb, whose migrations live in the same assembly that
 * MigrateUserDb applies at run time.
 */
using MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;
using MILAVEX.CaseDesigner.Data.Context;

namespace MILAVEX.CaseDesigner.Data.Design;

internal class UserDataModelDesignTimeFactory : DesignTimeContextFactoryBase<UserDataModel>
{
    protected override UserDataModel CreateDbContext(DbContextOptions<UserDataModel> options)
    {
        return new UserDataModel(options);
    }

    protected override void SetSupportedProviders(List<ProviderOptions> providers)
    {
        providers.Add(new ProviderOptions(Name: "userDb", MigrationsAssemblyName: "MILAVEX.CaseDesigner.UserDbMigrations", Type: DatabaseType.Sqlite, IsDevelopmentName: false));
    }
}
