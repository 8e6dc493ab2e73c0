/*
 * Converter between an int source and a double target, such as a slider value. Values of the wrong
 * type give null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

public class IntToDoubleConverter : IValueConverter
{
    #region Methods

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not double val)
        {
            return null;
        }

        // Convert.ToInt32 rounds to the nearest integer with ties going to even (2.5 gives 2, 3.5
        // gives 4). A value outside the int range throws OverflowException.
        return System.Convert.ToInt32(val);
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not int val)
        {
            return null;
        }

        return System.Convert.ToDouble(val);
    }

    #endregion
}
