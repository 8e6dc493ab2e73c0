/*
 * Two-way converter between a fraction and a percentage: 0.25 displays as 25, and 25 is stored
 * back as 0.25.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

public class DecimalToPercentageConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed double is accepted. An int, decimal or string value throws
        // InvalidCastException.
        var val = value is double ? (double)value : throw new InvalidCastException("value is not of the expected type");

        return val * 100.0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var val = value is double ? (double)value : throw new InvalidCastException("value is not of the expected type");

        return val / 100.0;
    }

    #endregion
}
