/*
 * Builds a Gravatar avatar URL from an email address by hashing it with MD5 and appending the size
 * and optional default-image query parameters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MILAVEX.CaseDesigner.Core;

internal static class GravatarHelper
{
    public static string Generate(string? email, int size = 100, GravatarDefaults defaultImage = GravatarDefaults.None, string? customDefaultImage = null)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return string.Empty;
        }

        // The address is hashed exactly as given, without trimming or lower-casing, and each byte
        // becomes two hex digits.
        byte[] emailHash = MD5.HashData(Encoding.ASCII.GetBytes(email));
        StringBuilder hash = new();
        foreach (byte hashByte in emailHash)
        {
            hash.Append(hashByte.ToString("X2"));
        }

        // Built-in styles use the lower-cased enum name, so IdentIcon becomes &d=identicon; None,
        // and Custom without a URL, add nothing.
        string? defaultImageUrl = defaultImage switch
        {
            GravatarDefaults.NotFound => "&d=404",
            GravatarDefaults.Mp or
            GravatarDefaults.IdentIcon or
            GravatarDefaults.MonsterId or
            GravatarDefaults.Wavatar or
            GravatarDefaults.RoboHash or
            GravatarDefaults.Blank => "&d=" + Enum.GetName(typeof(GravatarDefaults), defaultImage)?.ToLower(),
            GravatarDefaults.Custom when customDefaultImage != null => "&d=" + Uri.EscapeDataString(customDefaultImage),
            _ => null,
        };

        return $"https://www.gravatar.com/avatar/{hash.ToString().ToLower()}?s={size}{defaultImageUrl}";
    }
}
