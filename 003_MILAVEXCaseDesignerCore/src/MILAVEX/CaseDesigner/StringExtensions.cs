using System.Text.RegularExpressions;

namespace MILAVEX.CaseDesigner.Common;

public static class StringExtensions
{
    /// <summary>
    /// Puts a space between camel case words, e.g. "TopLid" gives "Top Lid".
    /// </summary>
    public static string SeparateCamelCaseWords(this string value)
        => Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
}
