/*
 * Describes an available application version with its download URL and MD5 hash.
 */
using System;

namespace MILAVEX.CaseDesigner.Api.Contracts.Response;

public class AppVersionResponse
{
    public required Version Version { get; init; }

    public required Uri DownloadUrl { get; init; }
    
    public required string Md5Hash { get; init; }
    
    /// <summary>
    /// Uses a null-forgiven null URL as the empty marker that IsEmpty detects.
    /// </summary>
    public static AppVersionResponse Empty() => new()
    {
        Version = new Version(),
        DownloadUrl = null!,
        Md5Hash = string.Empty
    };
    
    /// <summary>
    /// Version is ignored, so any null URL paired with an empty hash counts as empty.
    /// </summary>
    public bool IsEmpty => DownloadUrl == null && Md5Hash == string.Empty;
}
