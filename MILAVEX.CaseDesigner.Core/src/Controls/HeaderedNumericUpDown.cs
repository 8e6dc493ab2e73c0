using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core.Controls;

/// <summary>
/// Represents a UpDown control with a header.
/// It uses MahApps.Metro.Controls.NumericUpDown as the internal control.
/// </summary>
[TemplatePart(Name = "PART_NumericUpDown", Type = typeof(NumericUpDown))]
public partial class HeaderedNumericUpDown : HeaderedInputControlBase, IDataErrorInfo
{
    /// <summary>
    /// Defines the string format property for the dependency property system.
    /// </summary>
    [Category("Common")]
    public static readonly DependencyProperty StringFormatProperty =
        DependencyProperty.Register(
            "StringFormat",
            typeof(string),
            typeof(HeaderedNumericUpDown),
            new PropertyMetadata(StrDefaultStringFormat));

    /// <summary>
    /// Defines max value property for dependency property system.
    /// </summary>
    [Category("Common")]
    [DefaultValue(double.MaxValue)]
    public static readonly DependencyProperty MaxValueProperty =
        DependencyProperty.Register(
            "MaxValue",
            typeof(double),
            typeof(HeaderedNumericUpDown),
            new PropertyMetadata(double.MaxValue, OnMinMaxValueChanged));

    /// <summary>
    /// Defines the min value property for the dependency property system.
    /// </summary>
    [Category("Common")]
    [DefaultValue(double.MinValue)]
    public static readonly DependencyProperty MinValueProperty =
        DependencyProperty.Register(
            "MinValue",
            typeof(double),
            typeof(HeaderedNumericUpDown),
            new PropertyMetadata(double.MinValue, OnMinMaxValueChanged));

    /// <summary>
    /// Defines the NumericInputMode property for the dependency property system.
    /// </summary>
    [Category("Common")]
    [DefaultValue(NumericInput.All)]
    public static readonly DependencyProperty NumericInputModeProperty =
        DependencyProperty.Register(
            "NumericInputMode",
            typeof(NumericInput),
            typeof(HeaderedNumericUpDown),
            new PropertyMetadata(NumericInput.All, NumericInputModeChanged));

    /// <summary>
    /// Defines the HideButtons property for the dependency property system.
    /// </summary>
    [Category("Common")]
    [DefaultValue(false)]
    public static readonly DependencyProperty HideButtonsProperty =
        DependencyProperty.Register(
            "HideButtons",
            typeof(bool),
            typeof(HeaderedNumericUpDown),
            new PropertyMetadata((d, _) =>
            {
                // Applied at once only after the inner control has loaded; otherwise the Loaded
                // handler applies it.
                if (d is HeaderedNumericUpDown c)
                    c.UpdateButtonVisibilityState();
            }));

    public HeaderedNumericUpDown()
    {
        InitializeComponent();
    }
    
    #region Helper functions

    private static void OnMinMaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not HeaderedNumericUpDown headeredNumericUpDown)
            return;

        headeredNumericUpDown.SetMinMaxOnUpdownControl();
    }

    /// <summary>
    /// Handles numeric input mode change.
    /// </summary>
    private static void NumericInputModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Numbers mode shows whole values with no format; every other mode goes back to "0.0###".
        if (d is not HeaderedNumericUpDown hc || e.NewValue == e.OldValue || e.NewValue is not NumericInput numericInput)
            return;

        hc.StringFormat = numericInput is not NumericInput.Numbers ? StrDefaultStringFormat : string.Empty;
    }

    #endregion

    /// <summary>
    /// Gets or sets whether the up and down buttons are hidden.</summary>
    [Category("Common")]
    [DefaultValue(false)]
    public bool HideButtons
    {
        get => (bool)GetValue(HideButtonsProperty);
        set => SetValue(HideButtonsProperty, value);
    }

    /// <summary>
    /// Defines the MaxValue property for the dependency property system.
    /// </summary>
    public double MaxValue
    {
        get => (double)GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    /// <summary>
    /// Defines the min value property for the dependency property system.
    /// </summary>
    public double MinValue
    {
        get => (double)GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    private void SetMinMaxOnUpdownControl()
    {
        // Limits are pushed only after loading; the Loaded handler pushes them again after
        // template setup.
        if (_numericUpDownControl is null || !_numericUpDownControl.IsLoaded)
            return;

        // MinValue and MaxValue are kept in metric and converted to the current unit system for
        // display.
        _numericUpDownControl.Minimum = UnitExtensions.FromMetric(Unit, MinValue, UnitSystem);
        _numericUpDownControl.Maximum = UnitExtensions.FromMetric(Unit, MaxValue, UnitSystem);
    }

    /// <summary>
    /// Defines the NumericInput property for the dependency property system.</summary>
    public NumericInput NumericInputMode
    {
        get => (NumericInput)GetValue(NumericInputModeProperty);
        set => SetValue(NumericInputModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the string format property for the dependency property system.</summary>
    public string StringFormat
    {
        get => (string)GetValue(StringFormatProperty);
        set => SetValue(StringFormatProperty, value);
    }
}
