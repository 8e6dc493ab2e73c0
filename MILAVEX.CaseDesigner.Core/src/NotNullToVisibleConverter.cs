/*
 * WPF one-way converter that shows an element when the bound value is not null. For null, it uses
 * the Visibility passed as parameter, or Collapsed if no such parameter is given.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(object), typeof(Visibility), ParameterType = typeof(Visibility))]
public class NotNullToVisibleConverter : IValueConverter
{
    #region Properties

    /// <summary>
    /// This fallback is static and fixed. A different state can only be chosen per binding, through
    /// the parameter.
    /// </summary>
    public static Visibility StateWhenNull => Visibility.Collapsed;

    #endregion

    #region Methods

    /// <summary>
    /// The parameter must be a Visibility value. Passing Hidden keeps the element's layout space
    /// when the value is null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => value != null ? Visibility.Visible : parameter is Visibility visibility ? visibility : (object)StateWhenNull;

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();

    #endregion
}
