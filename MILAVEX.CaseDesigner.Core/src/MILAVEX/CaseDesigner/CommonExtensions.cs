/*
 * Provides stateless extension helpers used across the designer. They cover null and emptiness
 * checks for nullable structs, strings and sequences, tolerance and rounding arithmetic on doubles
 * and decimals, and list mutation helpers. They also cover URL validation through a
 * source-generated regular expression, parsing and formatting of corner radii, enum reflection
 * lookups, and conversion of a WPF brush colour to a System.Drawing colour. The methods share no
 * state and can be called in any order. The corner-radius parser and formatter use the same
 * BottomLeft, BottomRight, TopLeft, TopRight order.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;

namespace MILAVEX.CaseDesigner;

public static partial class CommonExtensions
{
    public static bool IsDefault<T>(this T value)
       where T : struct
    {
        // Compares against default(T) through Equals, for example 0 for int, false for bool, or
        // all-zero fields for a custom struct.
        return value.Equals(default(T));
    }

    public static bool IsUsable<T>(this T? value) where T : struct
    {
        // Null and a value equal to default both count as unusable, so an int? holding 0 returns
        // false.
        return value != null && !EqualityComparer<T>.Default.Equals(value.Value, default(T));
    }

    public static bool IsNotUsable<T>(this T? value) where T : struct
    {
        // Only null is checked here, so a present default value such as 0 makes this return false.
        return value is null;
    }

    public static double AsDouble(this double? d)
    {
        // A missing value maps to 0.0 so callers can do arithmetic without a null check.
        if (d is null)
        {
            return 0.0;
        }

        return Convert.ToDouble(d);
    }

    public static bool InRange(this double value, double min, double max)
    {
        // Both bounds are exclusive: 5 with min 5 and max 10 returns false.
        return value > min && value < max;
    }

    public static bool InOrAtRange(this double value, double min, double max)
    {
        // Both bounds are inclusive, and the edges are tested with exact floating-point equality.
        return value == min || value == max || (value > min && value < max);
    }

    public static bool AddIfNotExists<T>(this IList<T> list, T value)
    {
        // Duplicates are decided by the list's own equality for T; when a match is found, nothing
        // is added and the result is false.
        if (list.Contains(value))
        {
            return false;
        }

        list.Add(value);
        return true;
    }

    public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
    {
        ArgumentNullException.ThrowIfNull(list);
        ArgumentNullException.ThrowIfNull(items);

        // A concrete List<T> uses its own bulk AddRange, while any other IList<T> receives the
        // items one at a time.
        if (list is List<T> asList)
        {
            asList.AddRange(items);
        }
        else
        {
            // ToList takes a snapshot of items first, so passing the same list as items does not
            // change the collection while it is being enumerated.
            foreach (var item in items.ToList())
            {
                list.Add(item);
            }
        }
    }

    public static bool IsNotUsable<T>([NotNullWhen(false)] this IEnumerable<T>? lst)
    {
        return !lst.IsUsable();
    }

    public static bool IsUsable<T>([NotNullWhen(true)] this IEnumerable<T>? lst)
    {
        // Any() starts enumerating the sequence, so a lazy query runs up to its first element
        // here.
        return lst != null && lst.Any();
    }

    public static bool IsNullOrEmpty<T>([NotNullWhen(false)] this IEnumerable<T>? enumerable)
    {
        if (enumerable is null)
        {
            return true;
        }

        // Plain sequences are probed with Any(), while collections answer from Count without being
        // enumerated.
        if (enumerable is not ICollection<T> collection)
        {
            return !enumerable.Any();
        }

        return collection.Count < 1;
    }

    public static int Reduce<T>(this IList<T> sourceList, Func<T, bool> filterExpression)
    {
        int countOfRemovedItems = 0;

        if (sourceList == null)
        {
            return countOfRemovedItems;
        }

        // Filtering a copy keeps the deferred Where off sourceList, so the removals below do not
        // break its enumeration.
        var itemsToRemove = new List<T>(sourceList).Where(filterExpression);

        foreach (var item in itemsToRemove)
        {
            // Remove deletes the first equal element, so each matched item removes one occurrence;
            // the count only grows when something was actually removed.
            if (sourceList.Remove(item))
            {
                countOfRemovedItems++;
            }
        }

        return countOfRemovedItems;
    }

    public static IList<T> Reduce<T>(this IEnumerable<T>? sourceList, Func<T, bool> filterExpression)
    {
        // Returns the items that do not match the filter as a new list and leaves the source
        // untouched; a null source yields an empty list.
        return sourceList != null ? new List<T>(sourceList).Where(item => !filterExpression(item)).ToList() : new List<T>();
    }

    public static IEnumerable<TSource> WhereIf<TSource>(this IEnumerable<TSource> source,
        bool condition, Func<TSource, bool> predicate)
    {
        // When condition is false the source comes back unfiltered, which lets callers chain
        // optional filters.
        return condition ? source.Where(predicate) : source;
    }

    public static IQueryable<TSource> WhereIf<TSource>(this IQueryable<TSource> source, bool condition,
        Expression<Func<TSource, bool>> predicate)
    {
        return condition ? source.Where(predicate) : source;
    }

    public static bool IsValidUrl(this string urlstring)
    {
        // Blank input is invalid here, whereas IsValidUrlOrEmpty accepts it.
        return !string.IsNullOrWhiteSpace(urlstring) && ValidUriRegex().IsMatch(urlstring);
    }

    public static bool IsValidUrlOrEmpty(this string urlstring)
    {
        return string.IsNullOrWhiteSpace(urlstring) || ValidUriRegex().IsMatch(urlstring);
    }

    public static string StripPath(this string fileName)
    {
        // Path.GetFileName drops the directory part, so "dir\report.pdf" yields "report.pdf"; null
        // yields an empty string.
        return fileName != null ? Path.GetFileName(fileName) : string.Empty;
    }

    /// <summary>
    /// Accepts the http, https, ftp and ftps schemes, one or more host labels followed by a
    /// letter-only top level of two or more characters, an optional port from 0 to 65535 and an
    /// optional path, all matched case-insensitively.
    /// </summary>
    [GeneratedRegex(@"^(https?|ftps?):\/\/(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z]{2,}(?::(?:0|[1-9]\d{0,3}|[1-5]\d{4}|6[0-4]\d{3}|65[0-4]\d{2}|655[0-2]\d|6553[0-5]))?(?:\/(?:[-a-zA-Z0-9@%_\+.~#?&=]+\/?)*)?$", RegexOptions.IgnoreCase, "nl-NL")]
    private static partial Regex ValidUriRegex();

    public static string FirstCharToUpper(this string input)
    {
        // Uppercases the first character and lowercases the rest using current-culture casing, so
        // "hELLO wORLD" becomes "Hello world"; null and empty input throw.
        return input switch
        {
            null => throw new ArgumentNullException(nameof(input)),
            "" => throw new ArgumentException(message: "input cannot be empty", nameof(input)),
            _ => input.First().ToString().ToUpper() + input[1..].ToLower()
        };
    }

    public static bool IsNotUsable([NotNullWhen(false)] this string? str)
    {
        return !str.IsUsable();
    }

    public static bool IsUsable([NotNullWhen(true)] this string? str)
    {
        // Whitespace-only strings count as unusable because the trimmed length is what gets
        // checked.
        return str != null && str.Trim().Length > 0;
    }

    public static bool Contains(this string? source, string toCheck, StringComparison comp)
    {
        // With a null source the lifted comparison null >= 0 is false.
        return source?.IndexOf(toCheck, comp) >= 0;
    }

    public static bool DoesNotContain(this string? source, string toCheck)
    {
        // A null source yields null, which is not true, so the result is true; the underlying
        // check is ordinal and case-sensitive.
        return source?.Contains(toCheck) != true;
    }

    public static (int BottomLeft, int BottomRight, int TopLeft, int TopRight) ToCornerRadiusTuple(this string radiusString)
    {
        if (radiusString.IsNotUsable())
        {
            return (0, 0, 0, 0);
        }

        // Commas and periods both become spaces, so "4.5" reads as 4 and 5. Empty or non-integer
        // tokens are dropped, and at most four numbers are kept.
        int[] output = radiusString.Replace(",", " ").Replace(".", " ").
            Split(' ').Where(x => int.TryParse(x, out _))
            .Select(int.Parse).Take(4).ToArray();

        // Fewer than four values are spread over the corners: "4,8" gives (4, 8, 4, 8) and "1 2 3"
        // gives (1, 2, 3, 2). Input with no valid numbers gives all zeros.
        return output.Length switch
        {
            1 => (output[0], output[0], output[0], output[0]),
            2 => (output[0], output[1], output[0], output[1]),
            3 => (output[0], output[1], output[2], output[1]),
            4 => (output[0], output[1], output[2], output[3]),
            _ => (0, 0, 0, 0)
        };
    }

    public static string ToString(this (int BottomLeft, int BottomRight, int TopLeft, int TopRight) cornerTuple)
    {
        int[] cornerArray =
        [
            cornerTuple.BottomLeft, cornerTuple.BottomRight, cornerTuple.TopLeft, cornerTuple.TopRight
        ];

        // Writes the values space-separated in the order the parser reads them, so (1, 2, 3, 4)
        // becomes "1 2 3 4" and parses back unchanged.
        return string.Join(" ", cornerArray);
    }

    public static string ReplaceSingleQuotes(this string exprStr)
    {
        return exprStr.Replace("'", "\"");
    }

    public static string? NullIfEmpthyOrWhiteSpace(this string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return null;
        }

        return input;
    }

    public static bool IsNumeric(this string input)
    {
        // After trimming, empty or whitespace-only input has no characters, so All returns true.
        // char.IsNumber also accepts other Unicode numeric characters, but not a sign or a decimal
        // point.
        return input.Trim().All(char.IsNumber);
    }

    public static double Round(this double input, int digits = 0,
        MidpointRounding strategy = MidpointRounding.ToEven)
    {
        // Defaults to rounding half to even: 2.5 rounds to 2 and 3.5 rounds to 4.
        return Math.Round(input, digits, strategy);
    }

    public static double Ceiling(this double input)
    {
        return Math.Ceiling(input);
    }

    public static double Floor(this double input)
    {
        return Math.Floor(input);
    }

    public static double NormalizeRotationAngle(this double angle)
    {
        // Brings the angle into range by whole turns, so 725 becomes 5 and -30 becomes 330.
        while (angle > 360)
        {
            angle -= 360;
        }

        while (angle < 0)
        {
            angle += 360;
        }

        // A result within 0.001 of 360 snaps to 0; this includes exactly 360, which the loops
        // leave unchanged.
        if (Math.Abs(angle - 360) < 0.001)
        {
            angle = 0;
        }

        return angle;
    }

    public static bool AlmostEqualTo(this double left, double right, double tollerance)
    {
        // The comparison is strict, so a difference exactly equal to the tolerance does not count
        // as equal.
        return Math.Abs(left - right) < tollerance;
    }

    /// <summary>
    /// Determines whether the specified value approximates zero within a given tolerance.
    /// </summary>
    /// <param name="value">The value to test.</param>
    /// <param name="epsilon">The tolerance for approximation.</param>
    /// <returns>
    /// <value>True</value> if the value falls within the specified tolerance of zero; otherwise, <value>false</value>.
    /// </returns>
    public static bool AlmostEqualToZero(this double value, double epsilon)
    {
        return Math.Abs(value) < epsilon;
    }

    public static bool IsEven(this double value)
    {
        // Only whole even numbers pass: 4.0 is even, while 2.5 and 3.0 are not.
        return value % 2 == 0;
    }

    public static bool AlmostEqualToZero(this decimal value, decimal epsilon)
    {
        return Math.Abs(value) < epsilon;
    }

    public static bool IsEven(this decimal value)
    {
        return value % 2 == decimal.Zero;
    }

    #region Enums

    public static IEnumerable<T> GetEnumValues<T>()
       where T : Enum
    {
        return Enum.GetValues(typeof(T)).Cast<T>();
    }

    public static T? GetAttributeOfType<T>(this Enum? value)
       where T : Attribute
    {
        if (value is null)
        {
            return null;
        }

        var type = value.GetType();
        // Rejects undefined numbers and combined flag values, since neither has a single member to
        // read the attribute from.
        if (!Enum.IsDefined(type, value))
        {
            throw new ArgumentException(
               $"The value '{value}' is not defined in the enum '{type.Name}'. Or multiple enum values were passed in, while only a singel value is expected.");
        }

        // The member is looked up by the value's name, and the result is null when that member
        // lacks the attribute.
        return type.GetMember(value.ToString()).First().GetCustomAttribute<T>();
    }

    /// <summary>
    /// Gets description for an enum value
    /// </summary>
    public static string GetEnumDescription<TEnum>(this TEnum value)
       where TEnum : Enum
    {
        if (value is null)
        {
            return string.Empty;
        }

        // Get the Description attribute value for the enum value
        var fi = typeof(TEnum).GetField(value.ToString());
        // No field exists when the value has no single name, such as an undefined number or
        // combined flags, so the plain ToString text is returned.
        if (fi is null)
        {
            return value.ToString();
        }

        var attributes = fi.GetCustomAttributes<DescriptionAttribute>(false).FirstOrDefault();

        // Falls back to the member name when no Description attribute is present.
        return attributes != null ? attributes.Description : value.ToString();
    }

    public static T ToEnumValue<T>(this short value)
    where T : Enum
    {
        return (T)Enum.ToObject(typeof(T), value);
    }

    public static T ToEnumValue<T>(this string value)
        where T : Enum
    {
        // Parsing is case-sensitive and throws for unknown names; numeric strings parse to their
        // number even when no member is defined for it.
        return (T)Enum.Parse(typeof(T), value);
    }

    public static T ToEnumValue<T>(this int value)
        where T : Enum
    {
        return (T)Enum.ToObject(typeof(T), value);
    }

    public static T ToEnumValue<T>(this int? value) where T : Enum
    {
        // Null maps to the enum's zero value, even when no member is defined for 0.
        return (T)Enum.ToObject(typeof(T), value ?? 0);
    }

    public static bool IsDefined<T>(this string input) where T : Enum
    {
        // Member names are matched ignoring case, and numeric text never matches because only
        // names are compared.
        return input.IsUsable() && Enum.GetNames(typeof(T)).Any(x => string.Equals(x, input, StringComparison.OrdinalIgnoreCase));
    }

    #endregion Enums

    public static Color ToColor(this System.Windows.Media.Brush value)
    {
        // The cast throws InvalidCastException for any brush that is not a SolidColorBrush.
        var systemMediaColor = ((System.Windows.Media.SolidColorBrush)value).Color;
        // Copies the alpha, red, green and blue channels one to one into a System.Drawing colour.
        return Color.FromArgb(systemMediaColor.A, systemMediaColor.R, systemMediaColor.G, systemMediaColor.B);
    }
}
