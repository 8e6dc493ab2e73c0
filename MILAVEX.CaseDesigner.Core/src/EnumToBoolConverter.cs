/*
 * Radio-button style converter: it reports true when a bound enum value equals the
 * ConverterParameter, and writes that parameter back when the button is checked.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(Enum), typeof(bool))]
public class EnumToBoolConverter : IValueConverter

{
    #region Methods

    /// <summary>
    /// object.Equals only matches when the parameter is the enum value itself. A string parameter
    /// never equals an enum, so the result would be false.
    /// </summary>
    public object Convert(object value, Type targetType, object trueValue, System.Globalization.CultureInfo culture) => value != null && value.GetType().IsEnum ? object.Equals(value, trueValue) : (object)DependencyProperty.UnsetValue;

    /// <summary>
    /// When unchecked, the converter returns UnsetValue, so only the checked button writes its
    /// value back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object trueValue, System.Globalization.CultureInfo culture) => value is bool isChecked && isChecked ? trueValue : (object)DependencyProperty.UnsetValue;

    #endregion
}
