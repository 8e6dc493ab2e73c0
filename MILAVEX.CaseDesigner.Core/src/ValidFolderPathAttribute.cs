using System.ComponentModel.DataAnnotations;
using System.IO;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Accepts a fully qualified folder path without invalid characters.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ValidFolderPathAttribute : ValidationAttribute
{
    public ValidFolderPathAttribute() => ErrorMessage = "{0} is expected to be a full folder path";

    public override bool IsValid(object? value)
        => value is string path && Path.IsPathFullyQualified(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
}
