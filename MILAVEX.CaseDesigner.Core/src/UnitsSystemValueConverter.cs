using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Converter that converts a metric input to a value representing specified units system.
/// By default it returns the metric value.
/// This class needs to be used with a <see cref="MultiBinding" />
/// to achieve it's results.
/// The order of databinding is IMPORTANT, expected order is:
/// 1) metric value on which we'll operate
/// 2) <see cref="IUnit">Unit</see>
/// 3) <see cref="UnitSystem">UnitSystem</see>
/// </summary>
public class UnitsSystemValueConverter : MarkupExtension, IMultiValueConverter
{
    #region Fields

    /// <summary>
    /// Remembered from the last Convert so ConvertBack can turn the edited value back to metric;
    /// these are shared by every binding that uses the same instance.
    /// </summary>
    private IUnit _unit;

    private UnitSystem _unitSystem;

    #endregion

    #region Methods

    /// <summary>
    /// Converts given data to specified unit system.
    /// Expected values are:
    /// 1) data to convert
    /// 2) <see cref="IUnit">Unit</see>
    /// 3) <see cref="UnitSystem">UnitSystem</see>
    /// Other settings will be ignored
    /// </summary>
    /// <param name="values"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        if (values == null)
            return DependencyProperty.UnsetValue;

        const int EXPECTED_ARGUMENT_COUNT = 3;

        if (values.Length != EXPECTED_ARGUMENT_COUNT)
            ThrowInvalidArgumentCountException(EXPECTED_ARGUMENT_COUNT);

        // SingleOrDefault throws if more than one bound value is a double, and none at all gives
        // 0.
        double inputMetricValue = values.OfType<double>().SingleOrDefault();

        // Any failure in the unit lookup or conversion shows the metric value unchanged instead of
        // breaking the binding.
        try
        {
            _unitSystem = values.OfType<UnitSystem>().FirstOrDefault();

            var unit = values.OfType<IUnit>().FirstOrDefault();

            // With no unit bound the value stays metric.
            if (unit == null)
                return inputMetricValue;

            _unit = unit;
            return _unit.FromMetric(inputMetricValue, _unitSystem);
        }
        catch (Exception)
        {
            return inputMetricValue;
        }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Slots left null when the value cannot be read as a number.
        object[] returnValue = new object[targetTypes.Length];

        if (!TryConvertToDouble(value, out double valueToConvert))
            return returnValue;

        for (int i = 0; i < targetTypes.Length; i++)
        {
            Type type = targetTypes[i];

            // The unit and unit-system bindings are left untouched; every other target gets the
            // metric value.
            if (type == typeof(IUnit) || type == typeof(UnitSystem))
                returnValue[i] = Binding.DoNothing;
            else if (type is not null)
                returnValue[i] = _unit.AsMetric(valueToConvert, _unitSystem);
            else
                returnValue[i] = Binding.DoNothing;
        }

        return returnValue;
    }

    private static void ThrowInvalidArgumentCountException(int expectedAmount) => throw new ArgumentException($"{nameof(UnitsSystemValueConverter)} expects to have exactly {expectedAmount} values databound. See class documentation for details");

    private static bool TryConvertToDouble(object value, out double newValue)
    {
        if (value is double val)
        {
            newValue = val;
            return true;
        }

        if (value is not IConvertible conv)
        {
            // Non-convertible values are parsed from their text with the current culture.
            return double.TryParse(value?.ToString(), out newValue);
        }

        try
        {
            newValue = System.Convert.ToDouble(conv);
            return true;
        }
        catch
        {
            newValue = double.NaN;
            return false;
        }
    }

    /// <summary>
    /// Returning itself lets the converter be written inline in XAML as a markup extension.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    #endregion
}
