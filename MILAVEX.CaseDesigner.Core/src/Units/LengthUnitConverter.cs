/*
 * WPF value converter that shows lengths stored in metric in the selected unit system and converts
 * edited values back to metric. The unit system comes from the binding's ConverterParameter when
 * that is a UnitSystem, and otherwise from UnitSystemProvider.FromDiContainer.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MILAVEX.CaseDesigner.Core.Units;

[ValueConversion(typeof(double), typeof(double), ParameterType = typeof(UnitSystem))]
public class LengthUnitConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (!TryConvertToDouble(value, out double dblValue, culture))
        {
            throw new ArgumentException("Value must be a double or convertible to a double");
        }

        var unitSystem = parameter is UnitSystem system ? system : UnitSystemProvider.FromDiContainer;
        double result = UnitExtensions.FromMetric(UnitSets.Length, dblValue, unitSystem);
        return result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (!TryConvertToDouble(value, out double dblValue, culture))
        {
            throw new ArgumentException("Value must be a double or convertible to a double");
        }

        var unitSystem = parameter is UnitSystem system ? system : UnitSystemProvider.FromDiContainer;
        double result = UnitExtensions.AsMetric(UnitSets.Length, dblValue, unitSystem);
        return result;
    }

    private static bool TryConvertToDouble(object value, out double dblValue, CultureInfo culture)
    {
        try
        {
            // Strings are parsed with the binding's culture, and a null value yields 0 instead of
            // failing; any value that cannot be converted makes Convert and ConvertBack throw
            // ArgumentException.
            dblValue = System.Convert.ToDouble(value, culture);
            return true;
        }
        catch
        {
            dblValue = double.NaN;
            return false;
        }
    }

    /// <summary>
    /// Returning itself lets XAML use the converter inline as a markup extension without declaring
    /// a resource.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

}
