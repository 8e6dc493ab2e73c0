using System.Diagnostics;
using Microsoft.Data.SqlClient;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Data;
using MILAVEX.CaseDesigner.Data.Context;
using Prism.Ioc;
using Prism.Logging;

#nullable enable
namespace MILAVEX.CaseDesigner.Core.Database;

/// <summary>
/// Static entry point for the local SQLite user database and the version checks against the company
/// SQL Server database; every file operation here resolves relative paths against the user database
/// folder.
/// </summary>
public static class DbManager
{
  /// <summary>
  /// The logger set by ReplaceDefaultLogger, else the container's, looked up at each use so it is
  /// found once the container exists; before that it is null, and every log call is null-conditional.
  /// </summary>
  private static ILogger? _replacedLogger;
  private static ILogger? _logger => _replacedLogger ?? ContainerLocator.Container?.Resolve<ILogger>();

  /// <summary>
  /// Sets an explicit logger to the DbManager. This should only be used until dependency injection has been configured.
  /// </summary>
  /// <param name="logger"></param>
  public static void ReplaceDefaultLogger(ILogger logger)
  {
    _replacedLogger = logger;
  }

  /// <summary>
  /// Compares server database version with client database version
  /// </summary>
  /// <param name="companyDbConnectionString"></param>
  public static async Task<bool> IsUpdateRequiredAsync(string companyDbConnectionString)
  {
    // Any failure, such as an unreachable server or a missing ApplicationInfo row, reports no
    // update required instead of throwing.
    try
    {
      // If ApplicationInfo.Updating is True on the server, an update is considered required
      if (await GetIsUpdating(companyDbConnectionString))
      {
        return true;
      }

      // Only a strictly higher server version counts, so equal versions or a client ahead of the
      // server give false.
      int serverVersion = await GetServerVersion(companyDbConnectionString);

      // ReSharper disable once ConditionIsAlwaysTrueOrFalse
      var clientVersion = await GetClientVersion(GetLocalDbConnectionString());

      return serverVersion > clientVersion;

    }
    catch (Exception)
    {
      return false;
    }
  }

  /// <summary>
  /// Executes migrations on the database and clears all connection pools
  /// </summary>
  /// <param name="logger">Logger to be supplied if existing logger is not resolvable from <see cref="ContainerLocator"/>. This should only happen in situations where there is no dependency injection context available yet.</param>
  public static async Task ExecuteUserDbMigrations(ILogger? logger = null)
  {
    // The directory must exist before migrating, because the ReadWriteCreate connection string can
    // create the database file but not its folder.
    PathHelper.EnsureDirectoryExists(PathConstants.UserDataPath);
    await MigrateUserDb.RunAsync(GetUserDbConnectionString(), logger ?? _logger);
    // Pools are cleared after migrating so that no pooled connection keeps the freshly migrated
    // file locked.
    CloseSqliteDbConnections();
  }

  /// <summary>
  /// Creates the local application database if it is missing and applies its migrations, so that
  /// the ReadWrite connections of <see cref="GetLocalDbConnectionString"/> find a working schema.
  /// Failures are logged, not thrown, as for the user database, so start-up goes on.
  /// </summary>
  public static async Task ExecuteLocalDbMigrations(string? dbPath = null, ILogger? logger = null)
  {
    var builder = new SqliteConnectionStringBuilder(GetLocalDbConnectionString(dbPath)) { Mode = SqliteOpenMode.ReadWriteCreate };
    PathHelper.EnsureDirectoryExists(Path.GetDirectoryName(builder.DataSource)!);
    await using var context = new CaseDesignerModel(new DbContextOptionsBuilder<CaseDesignerModel>().UseSqlite(builder.ToString()).Options);
    try
    {
      await context.Database.MigrateAsync();
    }
    catch (Exception ex)
    {
      (logger ?? _logger)?.Log(ex);
    }
    finally
    {
      CloseSqliteDbConnections();
    }
  }

  public static string GetUserDbConnectionString()
  {
    return GetSqliteConnectionStringFor(PathConstants.UserDbPath);
  }

  public static async Task EnsureChangeTrackingIsEnabled(string connectionString)
  {
    // Checking first avoids running ALTER DATABASE, which needs elevated rights, when tracking is
    // already on.
    if (await IsChangeTrackingEnabled(connectionString))
    {
      return;
    }

    // Create SQL connection
    await using var conn = new SqlConnection(connectionString);
    conn.Open();

    // The database name is fixed in the statement, so this only affects a database named
    // CaseDesigner whatever the connection string's initial catalog; retention is one minute, so
    // change rows are cleaned up quickly.
    var setCommand = new SqlCommand(@"    ALTER DATABASE CaseDesigner
    SET CHANGE_TRACKING = ON
    (CHANGE_RETENTION = 1 MINUTES, AUTO_CLEANUP = ON)", conn);
    await setCommand.ExecuteScalarAsync();
  }
  /// <example>Use with valid connection path using <see cref="GetSqliteConnectionStringFor"></see> e.g. GetSqliteConnectionStringFor(PathConstants.UserDbPath)</example>
  public static string GetLocalDbConnectionString(string? dbPath = null)
  {
    // ReadWrite mode, unlike the user database, never creates the file, so opening fails if it
    // does not exist.
    var builder = new SqliteConnectionStringBuilder()
    {
      DataSource = dbPath ?? Path.Combine(PathConstants.SharedUserDataPath, "LocalDb.db"),
      Mode = SqliteOpenMode.ReadWrite
    };

    // Only the default path is redirected under a debugger; an explicit dbPath is always honoured.
    if (Debugger.IsAttached && dbPath == null)
    {
      builder.DataSource = Path.Combine(PathConstants.LocalApplicationFolderPath, "LocalStorage", "LocalDb.db");
    }

    return builder.ToString();
  }

  /// <summary>
  /// Clones current file path of the user database to a new location, useful for creating a backup or migrating a user database elsewhere.
  /// </summary>
  /// <param name="destinationFileName">An absolute file path of the location for the clone to be created or a relative path of where the file should be created relative to the user database location</param>
  public static bool CloneUserDbTo(string destinationFileName)
  {
    try
    {
      // A relative destination is placed beside the user database, e.g. "copy.db" becomes the user
      // data folder plus copy.db.
      destinationFileName = EnsureRootedPath(destinationFileName, PathConstants.UserDbPath);

      // Delete file if it already exists
      File.Delete(destinationFileName);

      using var connectionInternal = new SqliteConnection(GetUserDbConnectionString());
      connectionInternal.Open();
      using var vacuumCommand = connectionInternal.CreateCommand();
      // VACUUM INTO fails if the target file exists, which is why the delete above comes first; it
      // writes a consistent copy while the source stays open.
      vacuumCommand.CommandText = "VACUUM INTO $destination";
      vacuumCommand.Parameters.AddWithValue("$destination", destinationFileName);
      vacuumCommand.ExecuteNonQuery();

      return true;
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      return false;
    }
  }

  /// <summary>
  /// Gets a representation of the latest applied migration in the context of this software instance 
  /// to identify migrations that are unrecognized in case a down migration has previously been applied. 
  /// This is an indicator that the database will require a restore or import since downgrades are not supported.
  /// </summary>
  /// <param name="dbFilePath">The database file to compare with the current user database. This can be relative to the user database location</param>
  public static bool CurrentUserDbHasNewerMigrationsThan(string dbFilePath)
  {
    // Only the timestamp prefix of the MigrationId is compared, so a file with fewer or older
    // migrations than the current database returns true; both files must have at least one history
    // row or this throws.
    dbFilePath = EnsureRootedPath(dbFilePath, PathConstants.UserDbPath);

    var providedDbLatestMigrationId = GetLatestMigrationVersion(dbFilePath);
    var currentLatestMigrationId = GetLatestMigrationVersion();

    return providedDbLatestMigrationId < currentLatestMigrationId;
  }

  /// <summary>
  /// Copies the user database to the <see cref="PathConstants.UserDataPath">user data path</see>
  /// </summary>
  public static bool BackupUserDb()
  {
    return CloneUserDbTo(Path.ChangeExtension(PathConstants.UserDbPath, ".bak"));
  }

  /// <summary>
  /// Overwrites a user database
  /// </summary>
  /// <returns>True if database was successfully replaced, otherwise false.</returns>
  public static bool RestoreUserDb()
  {
    try
    {
      // The backup path is the user database path with its extension replaced by .bak, the same
      // file BackupUserDb writes.
      string restoreFilePath = Path.ChangeExtension(PathConstants.UserDbPath, ".bak");

      // Close any connections to SQLite database before moving the current file to the new location
      CloseSqliteDbConnections();

      // Overwrite is true and the .bak file is moved, not copied, so after a successful restore no
      // backup remains.
      File.Move(restoreFilePath, PathConstants.UserDbPath, true);

      return true;
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      return false;
    }
  }

  /// <summary>
  /// Moves the user database to a new location and overwrites it if needed.
  /// </summary>
  /// <param name="destinationPath">The destination path of the new file to be moved to. This can be relative and will be relative to the database.</param>
  /// <param name="overwrite">Setthing this to false will throw an ArgumentException if the file already exists at the <c>destinationPath</c></param>
  /// <returns>True if the file was moved successfully, otherwise false</returns>
  public static bool MoveUserDbTo(string destinationPath, bool overwrite = false)
  {
    // Path resolution is outside the try, so a non-rooted UserDbPath throws instead of returning
    // false.
    destinationPath = EnsureRootedPath(destinationPath, PathConstants.UserDbPath);

    try
    {
      // Close any connections to the file anywhere to minimize chance of locked file
      CloseSqliteDbConnections();

      // The result of CloseSqliteDbConnections is ignored; if the file is still locked, the move
      // itself fails and false is returned.
      File.Move(PathConstants.UserDbPath, destinationPath, overwrite);
      return true;
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      return false;
    }
  }

  /// <summary>
  /// Deletes the specified file at the given path.
  /// </summary>
  /// <param name="dbFilePath">The path to the file to be deleted. This can be a full path or a relative path.</param>
  /// <returns><see langword="true"/> if the file was successfully deleted; otherwise, <see langword="false"/>.</returns>
  public static bool DeleteDbFile(string dbFilePath)
  {
    // Despite the name, any file path can be deleted here; relative paths resolve next to the user
    // database.
    dbFilePath = EnsureRootedPath(dbFilePath, PathConstants.UserDbPath);

    try
    {
      CloseSqliteDbConnections();
      File.Delete(dbFilePath);
      return true;
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      return false;
    }
  }

  public static bool DbFileInUse(string dbFilePath)
  {
    dbFilePath = EnsureRootedPath(dbFilePath, PathConstants.UserDbPath);

    return FileHelper.IsFileLocked(dbFilePath);
  }

  /// <summary>
  /// Return a well formed absolute path based on a potentially non rooted reference path and a potentially relative destination path.
  /// </summary>
  /// <param name="destinationPath">The potential relative path to resolve if <paramref name="destinationPath"/> is not rooted.</param>
  /// <param name="referencePath">The relative path reference.</param>
  /// <returns>The newly rooted path.</returns>
  /// <exception cref="ArgumentException">Throws an ArgumentException if the <paramref name="referencePath"/> is not rooted</exception>
  private static string EnsureRootedPath(string destinationPath, string referencePath)
  {
    // A rooted reference is required because its directory becomes the base for relative
    // destinations.
    if (!Path.IsPathRooted(referencePath))
    {
      throw new ArgumentException("Reference path must be rooted");
    }

    if (!Path.IsPathRooted(destinationPath))
    {
      // Path.Combine returns destinationPath unchanged if it is rooted, but the explicit check
      // keeps the intent clear.
      destinationPath = Path.Combine(Path.GetDirectoryName(referencePath) ?? string.Empty, destinationPath);
    }

    return destinationPath;
  }

  private static async Task<bool> IsChangeTrackingEnabled(string connectionString)
  {
    // Create SQL connection
    await using var conn = new SqlConnection(connectionString);
    conn.Open();

    var setCommand = new SqlCommand(@"    SELECT *
    FROM sys.change_tracking_databases
    WHERE database_id=DB_ID('CaseDesigner')", conn);
    // ExecuteScalar returns the first column, the database_id, when a row exists and null
    // otherwise; Convert.ToBoolean maps null to false and any nonzero id to true.
    var b = await setCommand.ExecuteScalarAsync();
    return Convert.ToBoolean(b);
  }

  private static async Task<bool> GetIsUpdating(string connectionString)
  {
    // Create SQL connection
    await using var conn = new SqlConnection(connectionString);
    conn.Open();
    var setCommand = new SqlCommand("SELECT Updating FROM ApplicationInfo", conn);
    // A missing row yields null, which converts to false.
    var b = await setCommand.ExecuteScalarAsync();
    return Convert.ToBoolean(b);
  }

  private static async Task<int> GetServerVersion(string connectionString)
  {
    // Create SQL connection
    await using var conn = new SqlConnection(connectionString);
    conn.Open();
    var setCommand = new SqlCommand("SELECT DatabaseVersion FROM ApplicationInfo", conn);
    var result = await setCommand.ExecuteScalarAsync();
    // A missing row yields null, which Convert.ToInt32 turns into 0.
    return Convert.ToInt32(result);
  }

  private static async Task<int> GetClientVersion(string connectionString)
  {
    // Create SQL connection
    await using var conn = new SqliteConnection(connectionString);
    conn.Open();
    var setCommand = new SqliteCommand("SELECT DatabaseVersion FROM ApplicationInfo", conn);
    var result = await setCommand.ExecuteScalarAsync();
    return Convert.ToInt32(result);
  }

  /// <summary>
  /// Clears all SQLite connection pools
  /// </summary>
  private static bool CloseSqliteDbConnections()
  {
    // Returns false rather than throwing when the file stays locked, so callers carry on and let
    // the file operation report the failure.
    try
    {
      // Ensures this database is not marked as locked due to unclosed connections
      SqliteConnection.ClearAllPools();

      // Only the user database file is checked, even when the caller works on another file.
      if (!FileHelper.IsFileLocked(PathConstants.UserDbPath))
      {
        return true;
      }
      
      // Just in case, do a once over GC run to release stubborn references
      GC.Collect();
      GC.WaitForPendingFinalizers();

      if (!FileHelper.IsFileLocked(PathConstants.UserDbPath))
      {
        return true;
      }

      throw new Exception("Failed to close user database prior to moving it. Please make sure it is not in use.");
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      return false;
    }
  }

  /// <summary>
  /// Retrieves the latest migration version
  /// </summary>
  /// <param name="dbFileName">If null, the user database version will be retrieved</param>
  private static long GetLatestMigrationVersion(string? dbFileName = null)
  {
    try
    {
      using var connection = new SqliteConnection(GetSqliteConnectionStringFor(dbFileName ?? PathConstants.UserDbPath));
      connection.Open();
      using var latestMigrationCommand = new SqliteCommand("SELECT MAX(MigrationId) FROM __EFMigrationsHistory", connection);
      // MAX over the string ids gives the latest one only because ids begin with a fixed-width
      // timestamp that sorts lexically; an empty history table returns DBNull, which the as cast
      // turns into this exception.
      string latestMigrationVersion = latestMigrationCommand.ExecuteScalar() as string ?? throw new Exception($"Failed to get latest migration version from '{dbFileName}'");

      // Parse version from migrationId - ie 20240528014322_Initial -> 20240528014322
      string[] migrationDetails = latestMigrationVersion.Split('_');

      // Example: "20240528014322_Initial" gives 20240528014322, which needs a long because it is
      // larger than int.MaxValue.
      return long.Parse(migrationDetails[0]);
    }
    catch (Exception ex)
    {
      _logger?.Log(ex);
      // Unlike the other helpers, this logs and rethrows, so CurrentUserDbHasNewerMigrationsThan
      // throws on unreadable files.
      throw;
    }
  }

  private static string GetSqliteConnectionStringFor(string dbFileName)
  {
    var usersDbConnectionBuilder = new SqliteConnectionStringBuilder()
    {
      DataSource = dbFileName,
      Mode = SqliteOpenMode.ReadWriteCreate
    };
    return usersDbConnectionBuilder.ToString();
  }
}
