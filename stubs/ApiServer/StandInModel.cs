// Stand-in for the product's HTTP API server: 007's CaseDesignerApiModel plus the tables the server reads from its
// other sources (PIM prices and translations, app releases), so every route answers from one SQLite database.
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Api.Data.Context;

namespace ApiServer;

public class ServerModel(DbContextOptions<CaseDesignerApiModel> options) : CaseDesignerApiModel(options)
{
    public DbSet<AppVersion> AppVersions => Set<AppVersion>();
    public DbSet<PimPrice> Prices => Set<PimPrice>();
    public DbSet<PimTranslation> Translations => Set<PimTranslation>();
}

/// <summary>A release on a branch; DownloadUrl is the installer's blob URL (Azurite here).</summary>
public class AppVersion
{
    public int Id { get; set; }
    public string Branch { get; set; } = "";
    public string Version { get; set; } = "";
    public string DownloadUrl { get; set; } = "";
    public string Md5Hash { get; set; } = "";
}

public class PimPrice
{
    public int Id { get; set; }
    public string CustomerId { get; set; } = "";
    public string Currency { get; set; } = "";
    public string PartCode { get; set; } = "";
    public double Price { get; set; }
    public double Factor { get; set; }
}

public class PimTranslation
{
    public int Id { get; set; }
    public string CultureInfo { get; set; } = "";
    public string Key { get; set; } = "";
    public string Title { get; set; } = "";
    public long LastModifiedStamp { get; set; }
}
