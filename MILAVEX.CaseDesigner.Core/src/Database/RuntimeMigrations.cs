/*
 * Brings a server and a client CaseDesignerModel up to date with their pending Entity Framework
 * Core migrations, server first. Two private extension helpers check for pending migrations and
 * run the migrator. Each context is migrated only when it has any pending, and an exception from
 * the server step ends the call before the client is touched.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MILAVEX.CaseDesigner.Data.Context;

namespace MILAVEX.CaseDesigner.Core.Database;

internal static class RuntimeMigrations
{
  private static async Task ApplyMigrationsAsync(this DbContext context)
  {
    await context.Database.GetService<IMigrator>().MigrateAsync();
  }


  private static async Task<bool> HasPendingMigrationsAsync(this DbContext context)
  {
    return (await context.Database.GetPendingMigrationsAsync()).Any();
  }

  #nullable enable
  /// <summary>
  /// Executes migrations on both server and client databases
  /// </summary>
  public static async Task MigrateAsync(CaseDesignerModel serverContext, CaseDesignerModel clientContext)
  {
    if (await serverContext.HasPendingMigrationsAsync())
    {
      await serverContext.ApplyMigrationsAsync();
    }

    if (await clientContext.HasPendingMigrationsAsync())
    {
      try
      {
        await clientContext.ApplyMigrationsAsync();

      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
