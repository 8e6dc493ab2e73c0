/*
 * WPF converter between a double and a GridLength, used for binding row or column sizes to numeric
 * values.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(GridLength), typeof(double))]
public class DoubleToGridLengthConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only a boxed double is accepted. Any other type throws ArgumentException.
        var val = value is double ? (double)value : throw new ArgumentException("Value must be a double", nameof(value));
        var gridLengthConverter = new GridLengthConverter();
        // Converting a double through GridLengthConverter gives a pixel-based GridLength.
        return gridLengthConverter.ConvertFrom(val);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var val = value is GridLength ? (GridLength)value : throw new ArgumentException("Value must be a GridLength", nameof(value));
        // Only the number is returned and the unit type is dropped, so both 2* and 2 pixels give
        // 2.
        return val.Value;
    }

    #endregion
}
