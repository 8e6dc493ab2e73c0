/*
 * Converts any value to a bool that says whether it holds something. A bool or string parameter of
 * "true" inverts the result.
 */
using System;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(object), typeof(bool), ParameterType = typeof(bool))]
public class NullToBoolConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any parameter that does not parse as a bool leaves inverse false, so the result is not
        // inverted.
        _ = bool.TryParse(parameter?.ToString(), out bool inverse);
        // null gives false, a bool gives itself, a string gives true unless it is empty, and any
        // other object gives true. For example, "" with inverse true gives true.
        return (value is null ? false : value is bool boolean ? boolean : value is string stringValue ? !string.IsNullOrEmpty(stringValue) : true) ^ inverse;
    }

    /// <summary>
    /// ConvertBack returns the value unchanged.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value;

    #endregion
}
