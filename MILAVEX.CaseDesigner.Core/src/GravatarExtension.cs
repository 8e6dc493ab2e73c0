namespace MILAVEX.CaseDesigner.Core;

public static class GravatarExtension
{
    /// <param name="email">User email address</param>
    /// <param name="size">Avatar size in pixels (80px default)</param>
    /// <param name="defaultImage">The default image style, when no image is found for the email</param>
    /// <param name="customDefaultImage">Custom avatar URL when <see cref="defaultImage"/> is <see cref="GravatarDefaults.Custom"/></param>

    public static string ToGravatar(this string email, int size = 80, GravatarDefaults defaultImage = GravatarDefaults.None, string? customDefaultImage = null)
        => GravatarHelper.Generate(email, size, defaultImage, customDefaultImage);
}
