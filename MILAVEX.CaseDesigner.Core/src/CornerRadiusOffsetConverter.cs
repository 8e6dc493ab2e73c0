/*
 * WPF converter that grows or shrinks each rounded corner of a CornerRadius by an integer offset
 * given as the ConverterParameter. Square corners are left at zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(CornerRadius), typeof(CornerRadius), ParameterType = typeof(int))]
class CornerRadiusOffsetConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not CornerRadius radius)
            return DependencyProperty.UnsetValue;

        // Only a string parameter is parsed. Any other parameter object, including a boxed int,
        // makes the converter return UnsetValue.
        if (!int.TryParse(parameter as string, out int offset))
            return DependencyProperty.UnsetValue;

        // Corners with a radius of zero stay zero, so square corners are not rounded. For example,
        // (4,0,4,0) with parameter "2" gives (6,0,6,0).
        double tl = radius.TopLeft != 0 ? radius.TopLeft + offset : 0;
        double tr = radius.TopRight != 0 ? radius.TopRight + offset : 0;
        double br = radius.BottomRight != 0 ? radius.BottomRight + offset : 0;
        double bl = radius.BottomLeft != 0 ? radius.BottomLeft + offset : 0;

        return new CornerRadius(tl, tr, br, bl);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();

    #endregion
}
