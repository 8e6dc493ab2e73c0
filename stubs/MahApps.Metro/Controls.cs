// Stand-in for MahApps.Metro (controls, converters' RadiusType, value boxes): plain WPF-derived controls that hold their properties and draw nothing of their own.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Converters")]

namespace MahApps.Metro.Controls
{
    public class MetroHeader : HeaderedContentControl { }

    public enum NumericInput { All, Numbers }

    public class NumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(double?), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, null, (d, v) => ((NumericUpDown)d).Clamp((double?)v)));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MinValue, (d, _) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MaxValue, (d, _) => d.CoerceValue(ValueProperty)));
        public static readonly DependencyProperty HideUpDownButtonsProperty = DependencyProperty.Register(nameof(HideUpDownButtons), typeof(bool), typeof(NumericUpDown));
        /// <summary>
        /// StringFormat, NumericInputMode and HideUpDownButtons are only stored, because this stub
        /// shows no text box or buttons, unlike MahApps, which uses them to format the shown value,
        /// filter typed characters and hide the buttons.
        /// </summary>
        public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register(nameof(StringFormat), typeof(string), typeof(NumericUpDown));
        public static readonly DependencyProperty NumericInputModeProperty = DependencyProperty.Register(nameof(NumericInputMode), typeof(NumericInput), typeof(NumericUpDown));

        public double? Value { get => (double?)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public bool HideUpDownButtons { get => (bool)GetValue(HideUpDownButtonsProperty); set => SetValue(HideUpDownButtonsProperty, value); }
        public string? StringFormat { get => (string?)GetValue(StringFormatProperty); set => SetValue(StringFormatProperty, value); }
        public NumericInput NumericInputMode { get => (NumericInput)GetValue(NumericInputModeProperty); set => SetValue(NumericInputModeProperty, value); }

        private double? Clamp(double? value) => value is { } v ? Math.Min(Math.Max(v, Minimum), Maximum) : null;
    }

    /// <summary>IsVisible true shows the element, false collapses it.</summary>
    public static class VisibilityHelper
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(VisibilityHelper),
            new PropertyMetadata(true, (d, e) => ((UIElement)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static bool GetIsVisible(UIElement element) => (bool)element.GetValue(IsVisibleProperty);
        public static void SetIsVisible(UIElement element, bool value) => element.SetValue(IsVisibleProperty, value);
    }
}

namespace MahApps.Metro.Converters
{
    public enum RadiusType { None, Left, Top, Right, Bottom, TopLeft, TopRight, BottomRight, BottomLeft }
}

namespace MahApps.Metro.ValueBoxes
{
    public static class BooleanBoxes
    {
        public static readonly object TrueBox = true;
        public static readonly object FalseBox = false;
        public static object Box(bool value) => value ? TrueBox : FalseBox;
    }
}
