using MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;
using MILAVEX.CaseDesigner.Data.Context;

namespace MILAVEX.CaseDesigner.Data.Design;

/// <summary>
/// Used by EF tooling at design time; the provider name chosen selects the database type and
/// migrations assembly.
/// </summary>
public class CaseDesignerModelDesignTimeFactory : DesignTimeContextFactoryBase<CaseDesignerModel>
{
    #region Overrides of DesignTimeContextFactoryBase<CaseDesignerModel>

    /// <inheritdoc />
    protected override CaseDesignerModel CreateDbContext(DbContextOptions<CaseDesignerModel> options)
    {
        return new CaseDesignerModel(options);
    }

    /// <inheritdoc />
    protected override void SetSupportedProviders(List<ProviderOptions> providers)
    {
        // The SQL Server company database keeps its own migrations, separate from the SQLite ones.
        providers.Add(new ProviderOptions(Name: "companyDb", MigrationsAssemblyName: "MILAVEX.CaseDesigner.CompanyDbMigrations", Type: DatabaseType.SqlServer, IsDevelopmentName: false));
        providers.Add(new ProviderOptions(Name: "localDb", MigrationsAssemblyName: "MILAVEX.CaseDesigner.Data", Type: DatabaseType.Sqlite, IsDevelopmentName: false));
        // The local migrations live in this assembly, where the run-time local options (no migrations
        // assembly named) look for them; devLocalDb shares them, so both SQLite targets always get
        // the same schema history.
        providers.Add(new ProviderOptions(Name: "devLocalDb", MigrationsAssemblyName: "MILAVEX.CaseDesigner.Data", Type: DatabaseType.Sqlite, IsDevelopmentName: true));
    }

    #endregion
}
