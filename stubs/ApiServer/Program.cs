// Stand-in for the product's HTTP API server: small working replacement serving the routes 003's ApiClient calls,
// with 013's contracts, on 007's CaseDesignerApiModel over SQLite. Listens on 127.0.0.1 only.
// dotnet run --project stubs/ApiServer -- --port 5080 --db /tmp/api.db --apikey <key the app sends as X-LICENSE-API-KEY>
//   [--seed seed.json: rows a new database starts with; dotnet run starts it in this folder]
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using ApiServer;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using MILAVEX.CaseDesigner.Api.Contracts.Request;
using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Api.Data.Context;
using MILAVEX.CaseDesigner.Api.Data.Entities;

const string ApiKeyHeader = "X-LICENSE-API-KEY";
var builder = WebApplication.CreateBuilder(args);
var apiKey = builder.Configuration["apikey"] ?? throw new ArgumentException("--apikey is required");
var dbOptions = new DbContextOptionsBuilder<CaseDesignerApiModel>()
    .UseSqlite(new SqliteConnectionStringBuilder { DataSource = builder.Configuration["db"] ?? "api.db" }.ToString()).Options;
// A new signing key each start: tokens of an earlier run are refused and the client logs in again.
var signingKey = new SymmetricSecurityKey(RandomNumberGenerator.GetBytes(32));

builder.Services.AddScoped(_ => new ServerModel(dbOptions));
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.Converters.Add(new JsonStringEnumConverter()));
builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o => o.TokenValidationParameters =
    new TokenValidationParameters { IssuerSigningKey = signingKey, ValidateIssuer = false, ValidateAudience = false });
builder.Services.AddAuthorization();
var app = builder.Build();

using (var db = new ServerModel(dbOptions))
{
    var created = db.Database.EnsureCreated();
    // The model declares triggers that stamp changed rows (SQL Server side); SQLite gets the same: next stamp of the table.
    foreach (var entity in db.Model.GetEntityTypes())
    foreach (var trigger in entity.GetDeclaredTriggers())
    {
        var (name, table) = (trigger.GetDatabaseName(), entity.GetTableName());
        // Names come from the model (DDL takes no parameters).
        var stamp = $"UPDATE \"{table}\" SET LastModifiedStamp = (SELECT IFNULL(MAX(LastModifiedStamp), 0) + 1 FROM \"{table}\") WHERE rowid = NEW.rowid;";
        string[] ddl = [$"CREATE TRIGGER IF NOT EXISTS \"{name}\" AFTER INSERT ON \"{table}\" BEGIN {stamp} END",
            $"CREATE TRIGGER IF NOT EXISTS \"{name}OnUpdate\" AFTER UPDATE ON \"{table}\" WHEN NEW.LastModifiedStamp IS OLD.LastModifiedStamp BEGIN {stamp} END"];
        foreach (var sql in ddl) db.Database.ExecuteSqlRaw(sql);
    }
    // --seed: a JSON object of ServerModel table names (Categories, AppVersions, …), each a list of rows as stored.
    if (created && builder.Configuration["seed"] is { } seed)
    {
        foreach (var table in JsonDocument.Parse(File.ReadAllText(seed), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip }).RootElement.EnumerateObject())
            db.AddRange((IEnumerable<object>)table.Value.Deserialize(typeof(List<>).MakeGenericType(
                typeof(ServerModel).GetProperty(table.Name)!.PropertyType.GetGenericArguments()[0]))!);
        db.SaveChanges();
    }
}

// Sync reads send the API key header (ApiClient.EnsureAuthorizedWithApiKey); the rest needs the bearer token from login.
var byKey = app.MapGroup("").AddEndpointFilter(async (c, next) =>
    c.HttpContext.Request.Headers[ApiKeyHeader] == apiKey ? await next(c) : Results.Unauthorized());
var byToken = app.MapGroup("").RequireAuthorization();

// The client logs in before it sets its API key header, so login takes no key.
app.MapPost("identity/login", (AuthorizeRequest r) =>
{
    var claims = new[] { ("ActivationKey", r.ActivationKey), ("ComputerKey", r.ComputerKey) }
        .Where(c => !string.IsNullOrEmpty(c.Item2)).Select(c => new Claim(c.Item1, c.Item2));
    return Results.Ok(new TokenResponse(new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
    {
        Subject = new ClaimsIdentity(claims),
        Expires = DateTime.UtcNow.AddHours(1),
        SigningCredentials = new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256)
    })));
});

byKey.MapGet("binaries/ids/", (ServerModel db, long lastmodifiedstamp) =>
    Changed(db.Binaries, lastmodifiedstamp).Select(b => b.Id).ToListAsync());
byKey.MapGet("binaries/{id:int}", async (ServerModel db, int id) =>
    await db.Binaries.FindAsync(id) is { } b ? Results.Ok(Copy(b, new BinaryResponse())) : Results.NotFound());
byKey.MapGet("categories/", (ServerModel db, long lastmodifiedstamp) => Respond<CategoryResponse, Category>(db.Categories, lastmodifiedstamp));
byKey.MapGet("components/", (ServerModel db, long lastmodifiedstamp) => Respond<ComponentResponse, Component>(db.Components, lastmodifiedstamp));
byKey.MapGet("templates/", (ServerModel db, long lastmodifiedstamp) => Respond<TemplateResponse, Template>(db.Templates, lastmodifiedstamp));
byKey.MapGet("reports/", (ServerModel db, long lastmodifiedstamp) => Respond<ReportResponse, Report>(db.Reports, lastmodifiedstamp));
byKey.MapGet("appupdates/version/{branch}", async (ServerModel db, string branch) =>
    (await db.AppVersions.Where(v => v.Branch == branch).ToListAsync()).MaxBy(v => Version.Parse(v.Version)) is { } v
        ? Results.Ok(new AppVersionResponse { Version = Version.Parse(v.Version), DownloadUrl = new Uri(v.DownloadUrl), Md5Hash = v.Md5Hash })
        : Results.NotFound());

byToken.MapPut("binaries", async (ServerModel db, UpdateBinaryRequest r) => (await Upsert<Binary>(db, r.Binary, r.Binary.Id)).Entity.Id);
byToken.MapPut("components", async (ServerModel db, UpdateComponentRequest r) =>
{
    var (component, added) = await Upsert<Component>(db, r.Component, r.Component.Id);
    return new UpdateComponentResponse { Id = component.Id, UpdateType = added ? UpdateType.Added : UpdateType.Updated };
});
byToken.MapPut("reports", async (ServerModel db, UpdateReportRequest r) => { await Upsert<Report>(db, r.Report, r.Report.Id); return Results.Ok(); });
byToken.MapPost("errorlog", async (ServerModel db, CreateLogEntryRequest r, ClaimsPrincipal user) =>
{
    var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(r.Message + r.ExceptionDetails)));
    db.ErrorLogEntries.Add(new ErrorLogEntry(r.Message, hash)
    {
        ExceptionDetails = r.ExceptionDetails, TimeStamp = DateTimeOffset.UtcNow,
        ActivationKey = user.FindFirstValue("ActivationKey"), ComputerKey = user.FindFirstValue("ComputerKey")
    });
    await db.SaveChangesAsync();
    return Results.Ok();
});
byToken.MapGet("pimapi/prices/", async (ServerModel db) =>
{
    var prices = await db.Prices.OrderBy(p => p.Id).ToListAsync();
    return new PriceResponse
    {
        Currency = prices.FirstOrDefault()?.Currency ?? "", CustomerId = prices.FirstOrDefault()?.CustomerId ?? "",
        Prices = prices.Select(p => Copy(p, new ProductPriceResponse())).ToList()
    };
});
byToken.MapGet("pimapi/translations/", async (ServerModel db, string cultureInfo, long lastmodifiedstamp) =>
{
    var rows = await db.Translations.Where(t => t.CultureInfo == cultureInfo && t.LastModifiedStamp > lastmodifiedstamp).ToListAsync();
    return new TranslationsResponse
    {
        CultureInfo = cultureInfo, LastModifiedStamp = rows.Max(t => (long?)t.LastModifiedStamp) ?? lastmodifiedstamp,
        Translations = rows.Select(t => Copy(t, new TranslationResponse())).ToList()
    };
});

app.Run($"http://127.0.0.1:{app.Configuration["port"] ?? "5080"}");

// Rows whose stamp is newer than the client's, oldest first.
static IQueryable<T> Changed<T>(IQueryable<T> rows, long stamp) where T : class => rows
    .Where(e => EF.Property<long?>(e, "LastModifiedStamp") > stamp).OrderBy(e => EF.Property<long?>(e, "LastModifiedStamp"));

static async Task<List<TResponse>> Respond<TResponse, T>(IQueryable<T> rows, long stamp) where T : class where TResponse : new() =>
    (await Changed(rows, stamp).AsNoTracking().ToListAsync()).Select(e => Copy(e, new TResponse())).ToList();

// Stores what the client sent: updates the row with its key, else adds it (a zero/empty key gets a new one).
static async Task<(T Entity, bool Added)> Upsert<T>(ServerModel db, object sent, object key) where T : class, new()
{
    var entity = await db.FindAsync<T>(key);
    var added = entity is null;
    if (added) db.Add(entity = Copy(sent, new T()));
    else Copy(sent, entity, "Id");
    await db.SaveChangesAsync();
    return (entity, added);
}

// Copies same-named properties (case ignored) whose value fits; null values leave the target as it is.
static T Copy<T>(object from, T to, params string[] skip)
{
    foreach (var p in from.GetType().GetProperties())
        if (!skip.Contains(p.Name) && p.GetValue(from) is { } value
            && typeof(T).GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) is { CanWrite: true } target
            && target.PropertyType.IsInstanceOfType(value))
            target.SetValue(to, value);
    return to;
}
