using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

/// <summary>
/// Name and MigrationsAssemblyName start as null! and depend on the Required and MinLength
/// validation. An unset DatabaseType means MicrosoftSQLServer.
/// </summary>
public class ProviderOptions
{
    /// <summary>
    /// Set the name you want to use for a provider
    /// </summary>
    [Required]
    [MinLength(2)]
    public string Name { get; set; } = null!;

    /// <summary>
    /// The assembly name for the migration files
    /// </summary>
    [Required]
    [MinLength(2)]
    public string MigrationsAssemblyName { get; set; } = null!;

    /// <summary>
    /// The type of database server
    /// </summary>
    public DatabaseType DatabaseType { get; set; }

    /// <summary>
    /// Set optional to true, to suppress exceptions if there is no valid connection string associated with this provider
    /// </summary>
    public bool Optional { get; set; } = false;
}
