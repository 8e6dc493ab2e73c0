/*
 * WPF converter that keeps only selected corners of a CornerRadius and sets the others to zero. It
 * is used, for example, so that an inner element rounds only the outer corners of its container.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MahApps.Metro.Converters;

namespace MILAVEX.CaseDesigner.Core;

[ValueConversion(typeof(CornerRadius), typeof(CornerRadius), ParameterType = typeof(RadiusType))]

// https://github.com/MahApps/MahApps.Metro.IconPacks/wiki/Rounded--Button-with-an-Icon-and-Text--HamburgerButton
public class CornerRadiusInverseBindingConverter : IValueConverter
{
    #region Properties

    /// <summary>
    /// This is the default corner selection. It applies whenever the binding's ConverterParameter
    /// is not a RadiusType value.
    /// </summary>
    public RadiusType IncludeRadii { get; set; }

    #endregion

    #region Methods

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is CornerRadius radius)
        {
            var type = IncludeRadii;
            // Only a real RadiusType object overrides the default. A plain string parameter such
            // as "Left" is not a RadiusType, so IncludeRadii is used instead.
            if (parameter is RadiusType radiusType)
            {
                type = radiusType;
            }

            // The CornerRadius constructor order is top-left, top-right, bottom-right,
            // bottom-left. For example, radius (4,6,8,10) with Left gives (4,0,0,10), and with
            // BottomRight gives (0,0,8,0). Any other enum value returns the radius unchanged.
            return type switch
            {
                RadiusType.None => new CornerRadius(0),
                RadiusType.Left => new CornerRadius(radius.TopLeft, 0, 0, radius.BottomLeft),
                RadiusType.Top => new CornerRadius(radius.TopLeft, radius.TopRight, 0, 0),
                RadiusType.Right => new CornerRadius(0, radius.TopRight, radius.BottomRight, 0),
                RadiusType.Bottom => new CornerRadius(0, 0, radius.BottomRight, radius.BottomLeft),
                RadiusType.TopLeft => new CornerRadius(radius.TopLeft, 0, 0, 0),
                RadiusType.TopRight => new CornerRadius(0, radius.TopRight, 0, 0),
                RadiusType.BottomRight => new CornerRadius(0, 0, radius.BottomRight, 0),
                RadiusType.BottomLeft => new CornerRadius(0, 0, 0, radius.BottomLeft),
                _ => radius
            };
        }

        // An input that is not a CornerRadius gives an all-zero radius, not UnsetValue.
        return new CornerRadius();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => DependencyProperty.UnsetValue;

    #endregion
}
