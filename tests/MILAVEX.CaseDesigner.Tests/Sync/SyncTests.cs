/*
 * Runs the app's data sync, API publishing, updater and server error-log code against a real
 * ApiServer process and an Azurite blob server. The test class starts both itself. InitializeAsync
 * starts the API on a free port with its own SQLite file and API key. It stores an app version row
 * on the test branch that equals the app's current version, and builds the app services pointed at
 * that URL. DisposeAsync kills every process that was started and deletes the temporary folder.
 * Tests seed the server through Server(), which opens that SQLite file directly, and read results
 * back through the app's local context from Local().
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using ApiServer;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Api.Data.Context;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.AppUpdater;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Providers;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Tests.TestSupport;
using static MILAVEX.CaseDesigner.Tests.TestSupport.TestReflection;
using Prism.Ioc;
using LocalRow = MILAVEX.CaseDesigner.Data.Entities;
using ServerRow = MILAVEX.CaseDesigner.Api.Data.Entities;

namespace MILAVEX.CaseDesigner.Tests.Sync;

/// <summary>
/// The app's sync, publishing, update and error-log paths against the API stand-in (stubs/ApiServer) and Azurite,
/// both started here on 127.0.0.1. The data-update branch is "test", the updater's "beta".
/// </summary>
[Collection(AppServices.Collection)]
public sealed class SyncTests : IAsyncLifetime
{
    /// <summary>
    /// The same key is given to ApiServer on its command line and returned by TestLoginData. The
    /// app's requests therefore carry the key the server expects.
    /// </summary>
    private const string ApiKey = "test-api-key";
    /// <summary>Azurite's blob server as .ci/run installs it (npm azurite); AZURITE_BLOB names another.</summary>
    private static readonly string AzuriteBlob = Environment.GetEnvironmentVariable("AZURITE_BLOB") ?? "/tmp/azurite-tool/node_modules/.bin/azurite-blob";

    /// <summary>
    /// xUnit builds a new instance for each test. Every test therefore gets its own folder, API
    /// database and empty servers.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("sync-tests-").FullName;
    /// <summary>
    /// Every process StartAsync launches is recorded here so DisposeAsync can kill it.
    /// </summary>
    private readonly List<Process> _started = new();
    private AppServices _app = null!;

    public async Task InitializeAsync()
    {
        // Port 0 lets the server choose a free port. StartAsync returns the URL captured from its
        // "Now listening on" line.
        var url = await StartAsync("dotnet", [Path.Combine(AppContext.BaseDirectory, "ApiServer.dll"), "--port", "0",
            "--db", Path.Combine(_folder, "api.db"), "--apikey", ApiKey], "Now listening on: (http://\\S+)");
        await using (var db = Server())
        {
            // This row is the app's own version on the branch the data sync uses.
            // ServerVersionOtherThanTheAppsStopsTheSync changes this row so the versions differ.
            db.AppVersions.Add(new AppVersion { Branch = "test", Version = ApplicationConstants.CurrentVersion.ToString(), DownloadUrl = url });
            await db.SaveChangesAsync();
        }

        // TestLoginData replaces the licensed login. The updater is configured for the beta
        // branch, while the data sync stays on test.
        _app = await AppServices.CreateAsync(url + "/", r => r
            .RegisterInstance<ILoginDataProvider>(new TestLoginData())
            .RegisterInstance(new AppUpdaterConfiguration { Branch = "beta" }));
    }

    public Task DisposeAsync()
    {
        foreach (var process in _started)
        {
            // Each process is killed together with its child processes. Waiting for it to exit
            // lets the folder be deleted afterwards.
            process.Kill(entireProcessTree: true);
            process.WaitForExit();
        }
        Directory.Delete(_folder, true);
        return Task.CompletedTask;
    }

    [Fact]
    public async Task AppDataSyncFillsLocalDatabaseThenFetchesOnlyWhatChanged()
    {
        var reportId = Guid.NewGuid();
        await using (var db = Server())
        {
            // Category 2 names category 1 as its parent, which shows up below as the pair (2, 1).
            db.Categories.AddRange(new ServerRow.Category { Id = 1, Description = "Hardware", Sort = 1 },
                new ServerRow.Category { Id = 2, Description = "Handles", Sort = 2, ParentCategoryId = 1 });
            db.Binaries.Add(new ServerRow.Binary { Id = 1, Extension = "png", Content = [1, 2, 3] });
            // Component 1 uses binary 1 as its thumbnail. Component 2 has no thumbnail.
            db.Components.AddRange(new ServerRow.Component("H-1", "handle-1") { Id = 1, CategoryId = 2, ThumbId = 1, Description = "Handle", Active = true },
                new ServerRow.Component("H-2", "handle-2") { Id = 2, CategoryId = 2, Description = "Handle small", Active = true });
            db.Templates.Add(new ServerRow.Template("Case") { Id = 1, ThumbId = 1 });
            db.Reports.Add(new ServerRow.Report("Calculation", [9, 8], 1) { Id = reportId });
            await db.SaveChangesAsync();
        }
        var sync = _app.Resolve<IAllAppDataUpdateService>();

        // The first run fills the empty local database.
        Assert.True(await sync.UpdateLocalAppData());

        await using (var local = Local())
        {
            Assert.Equal([(1, null), (2, 1)], local.Categories.OrderBy(c => c.Id).Select(c => new ValueTuple<int, int?>(c.Id, c.ParentCategoryId)));
            Assert.Equal([1, 2, 3], local.Binaries.Single().Content);
            Assert.Equal(["H-1", "H-2"], local.Components.OrderBy(c => c.Id).Select(c => c.Code));
            Assert.Equal(1, local.Components.Find(1)!.ThumbId);
            Assert.Equal("Case", local.Templates.Single().Name);
            Assert.Equal([9, 8], local.Reports.Single(r => r.Id == reportId).Layout);
            // A local change to a row the server leaves alone survives the next run only if that run skips the row.
            local.Components.Find(2)!.Description = "edited here";
            await local.SaveChangesAsync();
        }
        await using (var db = Server())
        {
            // Component 1 gets a new description, and the new template has no Id, so the server
            // assigns one. The second run has to bring both across.
            db.Components.Find(1)!.Description = "Handle, long";
            db.Templates.Add(new ServerRow.Template("Rack"));
            await db.SaveChangesAsync();
        }

        Assert.True(await sync.UpdateLocalAppData());

        await using (var local = Local())
        {
            // "Handle, long" shows that the changed row was fetched. "edited here" shows that the
            // unchanged row was not overwritten.
            Assert.Equal(["Handle, long", "edited here"], local.Components.OrderBy(c => c.Id).Select(c => c.Description));
            Assert.Equal(["Case", "Rack"], local.Templates.OrderBy(t => t.Id).Select(t => t.Name));
        }
    }

    [Fact]
    public async Task ServerVersionOtherThanTheAppsStopsTheSync()
    {
        await using (var db = Server())
        {
            // A major version one above the app's makes the server's version differ from the
            // app's.
            db.AppVersions.Single().Version = new Version(ApplicationConstants.CurrentVersion.Major + 1, 0).ToString();
            // There is something to sync here, so an empty Categories table afterwards means the
            // sync stopped rather than found nothing.
            db.Categories.Add(new ServerRow.Category { Id = 1, Description = "Hardware" });
            await db.SaveChangesAsync();
        }
        var sync = _app.Resolve<IAllAppDataUpdateService>();

        Assert.False(await sync.UpdateLocalAppData());
        // The user data sync stops on the same version check.
        Assert.False(await sync.UpdateLocalUserData(null!));

        await using var local = Local();
        Assert.Empty(local.Categories);
    }

    [Fact]
    public async Task FailedStepRollsTheSyncBackAndReportsFailure()
    {
        await using (var local = Local())
        {
            // A local component whose code, H-1, will clash with the server's component.
            local.Components.Add(new LocalRow.Component(50, "H-1", true, "own-handle"));
            await local.SaveChangesAsync();
        }
        await using (var db = Server())
        {
            db.Categories.Add(new ServerRow.Category { Id = 1, Description = "Hardware" });
            db.Components.Add(new ServerRow.Component("H-1", "handle-1") { Id = 1, CategoryId = 1 }); // same code as the local one
            await db.SaveChangesAsync();
        }

        // The server's H-1 clashes with the local H-1, so one step fails and the run returns
        // false.
        Assert.False(await _app.Resolve<IAllAppDataUpdateService>().UpdateLocalAppData());

        await using var after = Local();
        // The categories from the same run are gone and the local component is untouched, so the
        // whole run was undone.
        Assert.Empty(after.Categories);
        Assert.Equal("own-handle", after.Components.Single().ComponentId);
    }

    [Fact]
    public async Task UserPricesAreSyncedIntoTheUserDatabaseAndCleared()
    {
        await using (var db = Server())
        {
            // A price of 12.5 with factor 2 is stored as 6.25, and 3 with factor 1 as 3.0. The
            // stored price is Price divided by Factor.
            db.Prices.AddRange(new PimPrice { CustomerId = "C-7", Currency = "CHF", PartCode = "H-1", Price = 12.5, Factor = 2 },
                new PimPrice { CustomerId = "C-7", Currency = "CHF", PartCode = "H-2", Price = 3, Factor = 1 });
            await db.SaveChangesAsync();
        }
        var sync = _app.Resolve<IAllAppDataUpdateService>();

        Assert.True(await sync.UpdateLocalUserData(null!));

        await using (var user = _app.Resolve<UserDataModel>())
            Assert.Equal([("H-1", 6.25), ("H-2", 3.0)], user.ComponentPrices.OrderBy(p => p.Code).Select(p => new ValueTuple<string, double>(p.Code, p.Price)));
        // The synced prices' currency is also written into the price calculation settings.
        Assert.Equal("CHF", _app.Resolve<List<ISettings>>().GetByTypeOrDefault<PriceCalculationSettings>().LicensedCustomerCurrency);

        // Clearing removes every price row from the user database.
        await sync.ClearLocalUserData();

        await using (var user = _app.Resolve<UserDataModel>())
            Assert.Empty(user.ComponentPrices);
    }

    [Fact]
    public async Task PublishedComponentAndSavedReportComeBackOnTheNextSync()
    {
        var api = _app.Resolve<IApiClient>();
        byte[] asset = [7, 7, 7];

        // As the component manager publishes: the 3D asset, then the component that names it.
        var assetId = await api.UpdateBinaryAsync(new Binary(asset, "case-lock"));
        // The server assigns the stored binary a positive id.
        Assert.True(assetId > 0);
        // The component refers to the asset by that id, which is what links the published
        // component to the binary.
        var component = new Component { ComponentId = "case-lock", Code = "L-1", Description = "Lock", Active = true, Asset3D = new Binary(asset, "case-lock", assetId) };
        var (published, response) = await api.UpdateComponentAsync(component);
        Assert.True(published);
        // A ComponentId the server has not seen before is reported as an addition.
        Assert.Equal(UpdateType.Added, response!.UpdateType);
        // As the reports screen saves a layout.
        var report = new Report { Id = Guid.NewGuid(), Name = "Offer", Type = ReportType.Calculation, Layout = [4, 2] };
        Assert.True(await api.UpdateReportAsync(report));

        // The local app data sync fetches the published rows back into the local database.
        Assert.True(await _app.Resolve<ILocalAppDataUpdateService>().UpdateLocalAppData());

        await using var local = Local();
        var stored = local.Components.Single(c => c.ComponentId == "case-lock");
        // Asset3DId equals the id the server assigned to the binary.
        Assert.Equal(("L-1", "Lock", (int?)assetId), (stored.Code, stored.Description, stored.Asset3DId));
        Assert.Equal(asset, local.Binaries.Find(assetId)!.Content);
        // ReportDataProvider gets the Local method, so it opens a context of its own.
        var storedReport = new ReportDataProvider(Local).GetById(report.Id.Value);
        Assert.Equal(("Offer", (int?)ReportType.Calculation), (storedReport.Name, storedReport.Type));
        Assert.Equal([4, 2], storedReport.Layout);
    }

    [Fact]
    public async Task NewerVersionIsFoundDownloadedFromAzuriteAndCheckedForTheRunner()
    {
        // A random 64-byte key, Base64 encoded, for the releases account that Azurite creates from
        // AZURITE_ACCOUNTS.
        var key = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
        // Port 0 again. StartAsync captures the blob endpoint from Azurite's listening line.
        var blobs = await StartAsync(AzuriteBlob, ["--blobHost", "127.0.0.1", "--blobPort", "0", "--location", Path.Combine(_folder, "azurite"),
            "--skipApiVersionCheck", "--silent"], "successfully listens on (http://\\S+)", ("AZURITE_ACCOUNTS", $"releases:{key}"));
        // Azurite serves each account under its own path, so BlobEndpoint includes /releases.
        var container = new BlobContainerClient($"DefaultEndpointsProtocol=http;AccountName=releases;AccountKey={key};BlobEndpoint={blobs}/releases;", "setup");
        // Blob-level public access lets the updater download the installer by its URL without
        // credentials.
        await container.CreateAsync(PublicAccessType.Blob);
        // 200,000 random bytes serve as the installer, so a wrong or partial download fails the
        // byte comparison.
        var installer = RandomNumberGenerator.GetBytes(200_000);
        var blob = container.GetBlobClient("CaseDesignerSetup.exe");
        await blob.UploadAsync(new BinaryData(installer));
        await using (var db = Server())
        {
            db.AppVersions.Add(new AppVersion { Branch = "beta", Version = new Version(ApplicationConstants.CurrentVersion.Major + 1, 2, 3, 4).ToString(),
                DownloadUrl = blob.Uri.ToString(), Md5Hash = Convert.ToHexString(MD5.HashData(installer)) });
            await db.SaveChangesAsync();
        }
        // AppUpdaterService raises each state through the WPF dispatcher and closes the app through Application, which
        // do not load without the desktop runtime; so its steps run here one by one, on the service's own members.
        var updater = _app.Resolve<IAppUpdaterService>();
        // Both paths are read from the service's private fields, so the checks use the same files
        // the updater itself uses.
        string setupFile = Member<string>(updater, "_fileName"), runner = Member<string>(updater, "_updateRunner");

        // The API is asked for the newest version on the updater's branch, beta, not on the data
        // sync's test branch.
        var found = await _app.Resolve<IApiClient>().CheckForUpdatesAsync(_app.Resolve<AppUpdaterConfiguration>().Branch);
        Assert.True(found!.Version > ApplicationConstants.CurrentVersion);
        // The download goes through the service's own HTTP client object, reached by reflection,
        // and writes to the updater's setup file path.
        Assert.True(await Member<Task<bool>>(Member<object>(updater, "_httpClient"), "DownloadUpdateAsync", found.DownloadUrl, setupFile, null));

        Assert.Equal(installer, await File.ReadAllBytesAsync(setupFile));
        // The correct hash passes. The MD5 of a single byte does not match the file.
        Assert.True(Member<bool>(updater, "IsValidInstaller", found.Md5Hash));
        Assert.False(Member<bool>(updater, "IsValidInstaller", Convert.ToHexString(MD5.HashData([1]))));
        // The runner beside the app, started with no arguments, runs the setup file from the same company folder.
        Assert.Equal(Path.Combine(PathConstants.LocalApplicationFolderPath, "UpdateRunner.exe"), runner);
        // Builds the runner's CommandLineOptions by reflection and reads its default SetupFile.
        var runnerDefault = Member<string>(Activator.CreateInstance(typeof(UpdateRunner.PathConstants).Assembly.GetType("CommandLineOptions")!)!, "SetupFile");
        // Each path is taken relative to its own ProgramData root, the test app's and the
        // system's. Equal results mean both name the same file.
        Assert.Equal(Path.GetRelativePath(Path.Combine(AppServices.Root, "ProgramData"), setupFile),
            Path.GetRelativePath(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), runnerDefault));
    }

    [Fact]
    public async Task LoggedErrorsReachTheServersErrorLog()
    {
        var api = _app.Resolve<IApiClient>();

        // The awaited entry logs the client in first; EventLogger's hook (after its event-log entry, which is not
        // there on Linux) sends without waiting, and two first logins at once would race on the client's headers.
        await api.CreateServerLogEntry(new InvalidOperationException("Snapshot failed"));
        // Sends through EventLogger's OnLog, which ServerLogger makes reachable.
        new ServerLogger(api).Send("Export failed");

        var entries = new List<ServerRow.ErrorLogEntry>();
        // Polls up to 50 times, 100 ms apart, because the second entry is sent without being
        // awaited.
        for (var i = 0; i < 50 && entries.Count < 2; i++, await Task.Delay(100))
        {
            await using var db = Server();
            entries = await db.ErrorLogEntries.OrderBy(e => e.Message).ToListAsync();
        }
        Assert.Equal(["Export failed", "Snapshot failed"], entries.Select(e => e.Message));
        // The entries are sorted by message, so entries[0] is "Export failed", which was logged
        // without an exception.
        Assert.Null(entries[0].ExceptionDetails);
        Assert.StartsWith("System.InvalidOperationException: Snapshot failed", entries[1].ExceptionDetails);
        // Both entries carry the keys TestLoginData supplies.
        Assert.All(entries, e => Assert.Equal(("ACT-1", "PC-1"), (e.ActivationKey, e.ComputerKey)));
    }

    /// <summary>
    /// Opens the API's SQLite file directly, without going through the API. The options are built
    /// for CaseDesignerApiModel.
    /// </summary>
    private ServerModel Server() =>
        new(new DbContextOptionsBuilder<CaseDesignerApiModel>().UseSqlite($"Data Source={Path.Combine(_folder, "api.db")}").Options);

    /// <summary>
    /// Each call resolves a new local context from the app's container, which the caller disposes.
    /// </summary>
    private CaseDesignerModel Local() => _app.Resolve<CaseDesignerModel>();

    /// <summary>Starts a server process and returns the first group of the line that says it listens.</summary>
    private async Task<string> StartAsync(string file, string[] args, string readyLine, params (string Name, string Value)[] environment)
    {
        // Both output streams are redirected, and every line is kept for the error raised if the
        // process exits early.
        var info = new ProcessStartInfo(file) { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var arg in args) info.ArgumentList.Add(arg);
        foreach (var (name, value) in environment) info.Environment[name] = value;
        // Continuations run asynchronously, so the awaiting test does not continue on the
        // process's output-reading thread.
        var ready = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        var process = new Process { StartInfo = info, EnableRaisingEvents = true };
        var output = new List<string>();
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data is null) return;
            lock (output) output.Add(e.Data);
            if (Regex.Match(e.Data, readyLine) is { Success: true } match) ready.TrySetResult(match.Groups[1].Value);
        };
        process.ErrorDataReceived += (_, e) => { if (e.Data is not null) lock (output) output.Add(e.Data); };
        // If the process exits before becoming ready, the task fails with all the output gathered
        // so far. Once a result is set, this does nothing.
        process.Exited += (_, _) => ready.TrySetException(new InvalidOperationException($"{file} exited: " + string.Join('\n', output)));
        process.Start();
        // The process is recorded before any waiting, so DisposeAsync kills it even when the wait
        // fails.
        _started.Add(process);
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // Throws a TimeoutException when no ready line arrives within 60 seconds.
        return await ready.Task.WaitAsync(TimeSpan.FromSeconds(60));
    }

    /// <summary>Logs in behind LicensedLoginDataProvider, which needs a valid licence (the licence stand-in refuses all).</summary>
    private sealed class TestLoginData : ILoginDataProvider
    {
        public string? ActivationKey => "ACT-1";
        public string? ComputerKey => "PC-1";
        public string? ApiKey => SyncTests.ApiKey;
        /// <summary>
        /// Always reports valid data, so the client logs in with these keys.
        /// </summary>
        public bool HasValidLoginData() => true;
    }

    /// <summary>
    /// A subclass used only to reach EventLogger's protected OnLog.
    /// </summary>
    private sealed class ServerLogger(IApiClient apiClient) : EventLogger(apiClient)
    {
        /// <summary>
        /// Passes an empty property dictionary.
        /// </summary>
        public void Send(string message) => OnLog(message, new Dictionary<string, string>());
    }
}
