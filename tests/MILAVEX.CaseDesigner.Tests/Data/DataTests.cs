/*
 * Tests the database layer directly on SQLite files in a temporary folder. It covers user database
 * migration through MigrateUserDb, local database migration through DbManager, encrypted columns,
 * and moving one rename migration up and down. Query runs raw SQL to show what is actually stored,
 * while contexts built by UserDb and LocalDb read the same rows back through Entity Framework.
 * Dispose clears SQLite's connection pools before deleting the folder.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using MILAVEX.CaseDesigner.Common.Encryption;
using MILAVEX.CaseDesigner.Core.Database;
using MILAVEX.CaseDesigner.Data;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using MILAVEX.CaseDesigner.Tests.TestSupport;

namespace MILAVEX.CaseDesigner.Tests.Data;

public sealed class DataTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    /// <summary>
    /// The default ReadWriteCreate mode creates the file if it is missing; ReadWrite requires the
    /// file to exist.
    /// </summary>
    private string Cs(string file, SqliteOpenMode mode = SqliteOpenMode.ReadWriteCreate) =>
        new SqliteConnectionStringBuilder { DataSource = Path.Combine(_folder, file), Mode = mode }.ToString();

    /// <summary>
    /// Returns the first column of each row as text: NULL becomes an empty string, blobs become
    /// Base64, and other values use their ToString. Parameters are bound by name.
    /// </summary>
    private static List<string> Query(string cs, string sql, params (string Name, object Value)[] args)
    {
        using var connection = new SqliteConnection(cs);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
        using var reader = command.ExecuteReader();
        var result = new List<string>();
        while (reader.Read()) result.Add(reader.IsDBNull(0) ? "" : reader.GetValue(0) is byte[] b ? Convert.ToBase64String(b) : reader.GetValue(0).ToString()!);
        return result;
    }

    /// <summary>
    /// Builds a snapshot of the schema: each sqlite_master object's name and SQL, one per line,
    /// followed by the applied migration ids joined by commas.
    /// </summary>
    private static string Schema(string cs) =>
        string.Join("\n", Query(cs, "SELECT name || ':' || IFNULL(sql, '') FROM sqlite_master ORDER BY name"))
        + string.Join(",", Query(cs, "SELECT MigrationId FROM __EFMigrationsHistory ORDER BY MigrationId"));

    /// <summary>
    /// The migrations assembly is named so that this context finds the user database migrations.
    /// </summary>
    private static UserDataModel UserDb(string cs) =>
        new(new DbContextOptionsBuilder<UserDataModel>().UseSqlite(cs, x => x.MigrationsAssembly("MILAVEX.CaseDesigner.UserDbMigrations")).Options);

    // The options 003's DatabaseSetup.UseLocalDb builds: SQLite, no migrations assembly named.
    private static CaseDesignerModel LocalDb(string cs) => new(new DbContextOptionsBuilder<CaseDesignerModel>().UseSqlite(cs).Options);

    [Fact]
    public async Task MigrateUserDbCreatesEveryTableAndSecondRunChangesNothing()
    {
        var cs = Cs("UserDb.db");
        var logger = new TestLogger([]);

        await MigrateUserDb.RunAsync(cs, logger);
        var schema = Schema(cs);
        // The second run goes over an up-to-date file; the snapshot comparison below shows it
        // changed nothing.
        await MigrateUserDb.RunAsync(cs, logger);

        Assert.Empty(logger.Reported);
        var tables = Query(cs, "SELECT name FROM sqlite_master WHERE type = 'table'");
        // Subset only requires that the listed tables exist; other tables, such as the migration
        // history, may exist too.
        Assert.Subset(tables.ToHashSet(), new HashSet<string> { "ComponentPrice", "ComponentPropertyOverrides", "Preset", "TemplateOverride", "Translation", "UserBinary", "UserComponent" });
        Assert.Equal(schema, Schema(cs));
        await using var context = UserDb(cs);
        Assert.Empty(await context.Database.GetPendingMigrationsAsync());
        // HasPendingModelChanges being false means the applied migrations match the current model.
        Assert.False(context.Database.HasPendingModelChanges());
    }

    [Fact]
    public async Task MigrateUserDbLogsUnreachablePath()
    {
        var logger = new TestLogger([]);
        // The directories do not exist, so SQLite cannot create the file. RunAsync reports a
        // single SqliteException to the logger instead of throwing.
        var cs = new SqliteConnectionStringBuilder { DataSource = Path.Combine(_folder, "missing", "dir", "UserDb.db") }.ToString();

        await MigrateUserDb.RunAsync(cs, logger);

        Assert.IsType<SqliteException>(Assert.Single(logger.Reported));
    }

    [Fact]
    public async Task LocalDbMigrationLogsADamagedFileAndReturns()
    {
        // As App.OnStartup calls it before base.OnStartup: a file that is no database is logged, not thrown.
        var file = Path.Combine(_folder, "LocalDb.db");
        // The text replaces a real database file, so opening it as SQLite fails.
        File.WriteAllText(file, "not a database, but long enough to pass for a damaged header");
        var logger = new TestLogger([]);

        await DbManager.ExecuteLocalDbMigrations(file, logger);

        Assert.Equal(26, Assert.IsType<SqliteException>(Assert.Single(logger.Reported)).SqliteErrorCode);
    }

    [Fact]
    public async Task EncryptedPropertiesAreStoredEncryptedAndReadBackPlain()
    {
        var cs = Cs("UserDb.db");
        await MigrateUserDb.RunAsync(cs, new TestLogger([]));
        byte[] content = [1, 2, 3, 4, 5];
        await using (var context = UserDb(cs))
        {
            context.Presets.Add(Preset.Create("Title", "Context", "secret components", 7));
            context.UserBinary.Add(UserBinary.Create(content, "png"));
            await context.SaveChangesAsync();
        }

        var rawComponents = Assert.Single(Query(cs, "SELECT PresetComponents FROM Preset WHERE Title = $title", ("$title", "Title")));
        var rawContent = Assert.Single(Query(cs, "SELECT Content FROM UserBinary WHERE Extension = $ext", ("$ext", "png")));
        Assert.NotEqual("secret components", rawComponents);
        // The stored value equals EncryptionHelper's output for the same input, so the same plain
        // text always gives the same stored text.
        Assert.Equal(EncryptionHelper.EncryptString("secret components"), rawComponents);
        Assert.NotEqual(Convert.ToBase64String(content), rawContent);
        // Query returns blobs as Base64, so the expected encrypted bytes are converted the same
        // way.
        Assert.Equal(Convert.ToBase64String(EncryptionHelper.EncryptBinary(content)!), rawContent);
        await using (var context = UserDb(cs))
        {
            Assert.Equal("secret components", (await context.Presets.SingleAsync()).PresetComponents);
            Assert.Equal(content, (await context.UserBinary.SingleAsync()).Content);
        }
    }

    [Fact]
    public async Task NewLocalDbGetsFullSchemaAndComponentRoundTrips()
    {
        // The app creates and migrates the file at start; then it opens it ReadWrite.
        await DbManager.ExecuteLocalDbMigrations(Path.Combine(_folder, "LocalDb.db"));
        // ReadWrite mode fails on a missing file, so opening the database shows that the migration
        // created it.
        var cs = Cs("LocalDb.db", SqliteOpenMode.ReadWrite);

        var tables = Query(cs, "SELECT name FROM sqlite_master WHERE type = 'table'");
        Assert.Subset(tables.ToHashSet(), new HashSet<string> { "ApplicationInfo", "Binary", "Category", "Component", "Report", "Template" });
        await using (var context = LocalDb(cs))
        {
            Assert.False(context.Database.HasPendingModelChanges());
            context.Categories.Add(Category.Create(3, sort: 2));
            context.Binaries.Add(Binary.Create(5, [9, 8, 7], "stl"));
            var component = Component.Create(11, "C-100", true, "cid-100", weight: 1.5);
            component.CategoryId = 3;
            component.Asset3DId = 5;
            component.Drillings = "[{\"x\":1}]";
            context.Components.Add(component);
            await context.SaveChangesAsync();
        }

        // The raw Drillings column differs from the JSON text, yet the context reads the JSON back
        // below.
        Assert.NotEqual("[{\"x\":1}]", Assert.Single(Query(cs, "SELECT Drillings FROM Component WHERE Id = $id", ("$id", 11))));
        await using (var context = LocalDb(cs))
        {
            var read = await context.Components.Include(c => c.Category).Include(c => c.Asset3D).SingleAsync(c => c.ComponentId == "cid-100");
            // Include loads Category and Asset3D; Sort 2 comes from category 3.
            Assert.Equal(("C-100", 1.5, true, "[{\"x\":1}]", 2), (read.Code, read.Weight, read.Active, read.Drillings, read.Category.Sort));
            Assert.Equal(new byte[] { 9, 8, 7 }, read.Asset3D.Content);
        }
    }

    [Fact]
    public async Task RenameMigrationKeepsStoredOverrideRowsUpAndDown()
    {
        var cs = Cs("UserDb.db");
        await using var context = UserDb(cs);
        var migrator = context.GetService<IMigrator>();
        // Given a target id, MigrateAsync applies or reverts migrations until the database is
        // exactly at that migration.
        await migrator.MigrateAsync("20231110140421_Initial");
        // The NULL BasePrice in row 9 checks that nulls, as well as values, survive the table
        // rename.
        await context.Database.ExecuteSqlRawAsync("INSERT INTO CustomComponentPropertyOverrides (Id, ComponentId, BasePrice, ShowInSelectionLists) VALUES (7, 42, 9.5, 0), (9, 43, NULL, 1)");
        // The {0} is filled with the table name. IFNULL turns NULL into an empty field, so row 9
        // reads "9:43::1".
        const string rows = "SELECT Id || ':' || ComponentId || ':' || IFNULL(BasePrice, '') || ':' || ShowInSelectionLists FROM {0} ORDER BY Id";

        await migrator.MigrateAsync("20231206160829_RenameCustomComponentPropertyOverrides");
        Assert.Equal(["7:42:9.5:0", "9:43::1"], Query(cs, string.Format(rows, "ComponentPropertyOverrides")));
        // Migrating back to Initial reverts the rename, and the same rows are found under the old
        // table name.
        await migrator.MigrateAsync("20231110140421_Initial");
        Assert.Equal(["7:42:9.5:0", "9:43::1"], Query(cs, string.Format(rows, "CustomComponentPropertyOverrides")));
    }

    public void Dispose()
    {
        // Pooled connections keep the database files open; clearing the pools lets the folder be
        // deleted.
        SqliteConnection.ClearAllPools();
        Directory.Delete(_folder, true);
    }
}
