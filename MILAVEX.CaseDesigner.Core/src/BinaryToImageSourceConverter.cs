/*
 * WPF one-way converter that turns a Binary's byte content into an ImageSource for display. A null
 * value or empty bytes give UnsetValue, so the binding falls back to its FallbackValue. A value
 * that is not a Binary, or has null Content, throws an exception.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(Binary), typeof(ImageSource))]
public class BinaryToImageSourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is null)
            return DependencyProperty.UnsetValue;

        var bytes = (value as Binary)?.Content ?? throw new ArgumentException("Expected value to be of type byte[].", nameof(value));

        if (bytes.Length == 0)
            return DependencyProperty.UnsetValue;

        // ImageSourceConverter decodes the image format from the bytes themselves, so any format
        // it recognizes works without a format hint.
        var imageSource = new ImageSourceConverter().ConvertFrom(bytes);
        return imageSource ?? (object)DependencyProperty.UnsetValue;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // The converter is one-way, so it must only be used in bindings that never write back.
        throw new NotSupportedException("Converting from image source to Binary is not implemented.");
    }
}
