/*
 * Converts a color between System.Drawing.Color and System.Windows.Media.Color, in either
 * direction. The direction is chosen from the value's runtime type rather than from targetType, so
 * ConvertBack simply reuses Convert.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(System.Drawing.Color), typeof(System.Windows.Media.Color))]
[ValueConversion(typeof(System.Windows.Media.Color), typeof(System.Drawing.Color))]
public class DrawingColorConverter : IValueConverter
{
    #region Methods

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value == null)
            return DependencyProperty.UnsetValue;

        if (value is System.Drawing.Color drawingColor)
        {
            // All four channels are copied unchanged, including alpha. For example, a drawing
            // color with A=128 and R=255 becomes a media color with A=128 and R=255.
            return System.Windows.Media.Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
        }

        if (value is System.Windows.Media.Color mediaColor)
        {
            return System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
        }

        // Null gives UnsetValue, but any other non-color type fails here.
        throw new ArgumentException("Expected value to be of type DrawingColor or MediaColor.", nameof(value));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Convert(value, targetType, parameter, culture);

    #endregion
}
