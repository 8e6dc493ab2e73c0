using System.Runtime.CompilerServices;

namespace MILAVEX.CaseDesigner.Common.Data.DesignTimeContextFactoryBase;

// ReSharper disable once InconsistentNaming
public record ProviderOptions( string Name, string MigrationsAssemblyName, DatabaseType Type, bool IsDevelopmentName = false);
