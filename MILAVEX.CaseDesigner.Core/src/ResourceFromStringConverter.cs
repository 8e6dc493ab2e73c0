/*
 * Looks up an application resource by a display string after removing separator characters. If no
 * resource is found, a plain placeholder drawing is returned.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MILAVEX.CaseDesigner.Core;

public partial class ResourceFromStringConverter : IValueConverter
{
    #region Methods

    /// <summary>
    /// The character class removes spaces, commas, underscores and hyphens.
    /// </summary>
    [GeneratedRegex("[ ,_,-]")]
    private static partial Regex StripCharsRegex();

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // A new placeholder is built on each call: a 50 by 50 rectangle geometry with no brush or
        // pen set.
        var defaultImage = new GeometryDrawing
        {
            Geometry = new RectangleGeometry(new Rect(0, 0, 50, 50))
        };

        // Values that are not strings are returned as they are.
        if (value is not string stringValue)
        {
            return value;
        }

        // For example, "Front Panel_A" becomes "FrontPanelA", which is then used as the resource
        // key.
        var strippedValue = StripCharsRegex().Replace(stringValue, "");

        // TryFindResource returns null for a missing key, and that case selects the placeholder.
        return Application.Current.TryFindResource(strippedValue) ?? defaultImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value;

    #endregion
}
