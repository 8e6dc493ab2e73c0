using System.Text.RegularExpressions;

namespace MILAVEX.CaseDesigner.Common;

public static class StringExtensions
{
    /// <summary>
    /// Puts a space between camel case words, e.g. "TopLid" gives "Top Lid"; null stays null (no
    /// navigation item is current before the first navigation).
    /// </summary>
    public static string SeparateCamelCaseWords(this string value)
        => value is null ? value! : Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
}
