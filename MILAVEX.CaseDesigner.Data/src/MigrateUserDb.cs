/*
 * Applies pending UserDataModel migrations to the SQLite database named by the connection string,
 * using the UserDbMigrations assembly; failures are logged, not thrown.
 */
using MILAVEX.CaseDesigner.Data.Context;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Data;

public static class MigrateUserDb
{
    /// <summary>
    /// Overwritten on every RunAsync call.
    /// </summary>
    private static ILogger _logger;

    public static async Task RunAsync(string connectionString, ILogger logger)
    {
        _logger = logger;

        DbContextOptionsBuilder<UserDataModel> optionsBuilder = new DbContextOptionsBuilder<UserDataModel>();

        optionsBuilder.UseSqlite(connectionString, x =>
        {
            x.MigrationsAssembly("MILAVEX.CaseDesigner.UserDbMigrations");
        });

        // Sensitive values and detailed errors are logged only while a debugger is attached.
        if (Debugger.IsAttached)
        {
            optionsBuilder.EnableSensitiveDataLogging(true);
            optionsBuilder.EnableDetailedErrors(true);
        }

        await using UserDataModel context = new UserDataModel(optionsBuilder.Options);

        try
        {
            await context.Database.MigrateAsync();
        }
        catch (Exception ex)
        {
            // The exception is swallowed, so the returned task completes normally even when
            // migration fails.
            _logger.Log(ex);
        }
        finally
        {
            await context.Database.CloseConnectionAsync();
        }
    }
}
