/*
 * WPF one-way converter that decodes a raw byte array into an ImageSource for display. A null
 * value, a non-array value or an empty array gives UnsetValue, so the binding uses its
 * FallbackValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(byte[]), typeof(ImageSource))]
public class ByteArrayToImageSourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
            return DependencyProperty.UnsetValue;

        // Unlike the Binary-based converter, a value of the wrong type is treated like a missing
        // image instead of throwing an exception.
        var byteArray = value as byte[];
        if (byteArray is null)
            return DependencyProperty.UnsetValue;

        if (byteArray.Length == 0)
            return DependencyProperty.UnsetValue;

        // ImageSourceConverter works out the image format from the bytes.
        var imageSource = new ImageSourceConverter().ConvertFrom(byteArray);
        return imageSource ?? (object)DependencyProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException("Converting from image source to byte[] is not implemented.");
    }
}
