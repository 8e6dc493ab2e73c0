/*
 * Translates colours between the GDI+ and WPF colour structs and text, copying alpha, red, green
 * and blue as they are. String input goes through ParseColor, which reads the forms a drawing
 * colour prints, WPF hex or scRGB notation, or a colour name.
 */
using System;
using Color = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Converts between System.Drawing.Color, System.Windows.Media.Color and colour names, copying the
/// four ARGB channels unchanged.
/// </summary>
public class ColorTypeConverter : System.ComponentModel.TypeConverter
{
    #region Methods

    /// <summary>
    /// Lists the same three source types that ConvertFrom handles without falling back to the base
    /// class.
    /// </summary>
    public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType) => sourceType == typeof(MediaColor) || sourceType == typeof(System.Drawing.Color) || sourceType == typeof(string);

    /// <summary>
    /// ConvertFrom swaps colour families: a media colour becomes a drawing colour and the reverse,
    /// while a string always yields a drawing colour.
    /// </summary>
    public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) =>
        value is string str
            ? ParseColor(str)
            : value is MediaColor mediaColor? Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B)
            : value is System.Drawing.Color drawingColor
            ? MediaColor.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B)
            : base.ConvertFrom(context, culture, value);

    public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType) => destinationType == typeof(MediaColor) || destinationType == typeof(System.Drawing.Color) || destinationType == typeof(string);

    public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
    {
        if (destinationType is not null)
        {
            // Each target type accepts only the source types listed in its switch; anything else
            // throws NotSupportedException instead of reaching the base class.
            if (destinationType == typeof(string))
            {
                // WPF colours format through the culture, normally as "#AARRGGBB". Drawing colours
                // print as "Color [Name]" or "Color [A=.., R=.., G=.., B=..]", and ParseColor
                // reads both back.
                return value switch
                {
                    MediaColor v => v.ToString(culture),
                    System.Drawing.Color v => v.ToString(),
                    _ => throw new NotSupportedException()
                };
            }

            if (destinationType == typeof(System.Drawing.Color))
            {
                return value switch
                {
                    string v => ParseColor(v),
                    MediaColor v => Color.FromArgb(v.A, v.R, v.G, v.B),
                    _ => throw new NotSupportedException()
                };
            }

            if (destinationType == typeof(MediaColor))
            {
                return value switch
                {
                    string v => System.Windows.Media.ColorConverter.ConvertFromString(v),
                    System.Drawing.Color v => MediaColor.FromArgb(v.A, v.R, v.G, v.B),
                    _ => throw new NotSupportedException()
                };
            }
        }

        // Only a null destination type reaches the base implementation.
        return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Surrounding whitespace is ignored, and every prefix test is ordinal, so matching is
    /// case-sensitive.
    /// </summary>
    private static Color ParseColor(string str)
    {
        var text = str.Trim();
        if (text.StartsWith("Color [", StringComparison.Ordinal) && text.EndsWith("]", StringComparison.Ordinal))
        {
            // Drops the 7-character "Color [" prefix and the closing bracket, so "Color [Red]"
            // becomes "Red".
            text = text.Substring(7, text.Length - 8);
        }

        if (text.StartsWith("A=", StringComparison.Ordinal))
        {
            var parts = text.Split(',');
            // Channels are read by position, not by label, so the fourth comma-separated part is
            // always taken as blue. A missing part or a non-integer value throws, and
            // Color.FromArgb rejects values outside 0 to 255.
            int Channel(int i) => int.Parse(parts[i].Split('=')[1].Trim(), System.Globalization.CultureInfo.InvariantCulture);
            return Color.FromArgb(Channel(0), Channel(1), Channel(2), Channel(3));
        }

        // Hex forms and "sc#" scRGB forms are parsed by WPF, then copied channel by channel.
        if (text.StartsWith("#", StringComparison.Ordinal) || text.StartsWith("sc#", StringComparison.Ordinal))
        {
            var m = (MediaColor)System.Windows.Media.ColorConverter.ConvertFromString(text);
            return Color.FromArgb(m.A, m.R, m.G, m.B);
        }

        // Anything else is treated as a colour name.
        return Color.FromName(text);
    }

    #endregion
}
