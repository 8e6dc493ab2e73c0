/*
 * Defines attached properties that an Expander style or template can read to size its header, show
 * an image in it and mark it collapsible. None of them has a change callback, so the class only
 * stores values, and they take effect where XAML binds to them.
 */
using MahApps.Metro.ValueBoxes;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MILAVEX.CaseDesigner.Core
{
    public static class CustomExpanderHelper
    {
        /// <summary>
        /// The one default of 50 serves both HeaderHeight and HeaderImageWidth.
        /// </summary>
        private const double DefaultHeaderHeight = 50D;

        /// <summary>
        /// Defaults to false; nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty CollapsibleProperty =
            DependencyProperty.RegisterAttached("Collapsible", typeof(bool), typeof(CustomExpanderHelper), new PropertyMetadata(default(bool)));

        /// <summary>
        /// The browsable attribute only limits which elements designers offer the property on;
        /// setting it on any DependencyObject still works.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static bool GetCollapsible(DependencyObject obj)
        {
            return (bool)obj.GetValue(CollapsibleProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static void SetCollapsible(DependencyObject obj, bool value)
        {
            obj.SetValue(CollapsibleProperty, value);
        }

        public static readonly DependencyProperty HeaderHeightProperty =
            DependencyProperty.RegisterAttached("HeaderHeight", typeof(double), typeof(CustomExpanderHelper), new PropertyMetadata(DefaultHeaderHeight));

        /// <summary>
        /// LengthConverter lets XAML give a unit, such as "0.5in", which becomes 48
        /// device-independent pixels, or "Auto", which becomes NaN.
        /// </summary>
        [AttachedPropertyBrowsableForType(typeof(Expander))]
        [TypeConverter(typeof(LengthConverter))]
        public static double GetHeaderHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(HeaderHeightProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        [TypeConverter(typeof(LengthConverter))]
        public static void SetHeaderHeight(DependencyObject obj, double value)
        {
            obj.SetValue(HeaderHeightProperty, value);
        }

        /// <summary>
        /// There is no default image, so GetHeaderImage returns null until one is set.
        /// </summary>
        public static readonly DependencyProperty HeaderImageProperty =
            DependencyProperty.RegisterAttached("HeaderImage", typeof(ImageSource), typeof(CustomExpanderHelper), new PropertyMetadata(default(ImageSource)));

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static ImageSource GetHeaderImage(DependencyObject obj)
        {
            return (ImageSource)obj.GetValue(HeaderImageProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static void SetHeaderImage(DependencyObject obj, ImageSource value)
        {
            obj.SetValue(HeaderImageProperty, value);
        }

        /// <summary>
        /// This default is the header-height constant, not the element's HeaderHeight, so an unset
        /// image width stays 50 even when the header height is changed.
        /// </summary>
        public static readonly DependencyProperty HeaderImageWidthProperty =
            DependencyProperty.RegisterAttached("HeaderImageWidth", typeof(double), typeof(CustomExpanderHelper), new PropertyMetadata(DefaultHeaderHeight));

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        [TypeConverter(typeof(LengthConverter))]
        public static double GetHeaderImageWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(HeaderImageWidthProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        [TypeConverter(typeof(LengthConverter))]
        public static void SetHeaderImageWidth(DependencyObject obj, double value)
        {
            obj.SetValue(HeaderImageWidthProperty, value);
        }

        /// <summary>
        /// Defaults to true through a shared boxed value, so the image shows unless it is turned
        /// off.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderImageProperty =
            DependencyProperty.RegisterAttached("ShowHeaderImage", typeof(bool), typeof(CustomExpanderHelper), new PropertyMetadata(BooleanBoxes.TrueBox));

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static bool GetShowHeaderImage(DependencyObject element)
        {
            return (bool)element.GetValue(ShowHeaderImageProperty);
        }

        [AttachedPropertyBrowsableForType(typeof(Expander))]
        public static void SetShowHeaderImage(DependencyObject element, bool value)
        {
            // BooleanBoxes.Box returns a cached boxed true or false instead of boxing anew on each
            // set.
            element.SetValue(ShowHeaderImageProperty, BooleanBoxes.Box(value));
        }
    }
}
