/*
 * Builds a rectangle at the origin from two bound numbers, so a multi-binding can size a
 * Rect-typed property.
 */
using System.Windows;
using System.Windows.Data;

namespace  MILAVEX.CaseDesigner.Modules.SplashScreen.Converters
{
    public class RectConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first value is the width and the second the height, so 300 and 200 give a
            // 300×200 rect; either cast throws unless its value is a boxed double.
            return new Rect(0, 0, (double)values[0], (double)values[1]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
