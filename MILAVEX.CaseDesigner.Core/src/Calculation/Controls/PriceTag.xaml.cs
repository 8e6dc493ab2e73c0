/*
 * Shows a price and a weight with its unit, formatted for a chosen culture and unit system. Each
 * dependency property's change callback calls UpdateLabels, which rewrites all three text blocks
 * and the price visibility together, so the order in which properties are set does not matter.
 * Without a UnitSystem, the culture's region decides between metric and imperial.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core.Calculation.Controls;

/// <summary>
/// Interaction logic for PriceTag.xaml
/// </summary>
public partial class PriceTag : UserControl, IComponentConnector
{
    /// <summary>
    /// The default culture is read once, when the type initializes, and is shared by every instance
    /// that never sets Culture.
    /// </summary>
    public static readonly DependencyProperty CultureProperty = DependencyProperty.Register(
        nameof(Culture), typeof(CultureInfo), typeof(PriceTag), new PropertyMetadata(CultureInfo.CurrentCulture, CultureChanged));

    public static readonly DependencyProperty PriceProperty = DependencyProperty.Register(
        nameof(Price), typeof(double), typeof(PriceTag), new PropertyMetadata(510.0, PriceChanged));

    public static readonly DependencyProperty IsPriceHiddenProperty = DependencyProperty.Register(
        nameof(IsPriceHidden), typeof(bool), typeof(PriceTag), new PropertyMetadata(false, PriceVisibilityChanged));

    public static readonly DependencyProperty WeightProperty = DependencyProperty.Register(
        nameof(Weight), typeof(double), typeof(PriceTag), new PropertyMetadata(29.0, WeightChanged));

    public static readonly DependencyProperty UnitSystemProperty = DependencyProperty.Register(
        nameof(UnitSystem), typeof(Units.UnitSystem?), typeof(PriceTag), new PropertyMetadata(null, UnitSystemChanged));

    /// <summary>
    /// Shares the UnitSystemChanged callback, so setting it re-runs UpdateLabels.
    /// </summary>
    public static readonly DependencyProperty CurrencySymbolProperty = DependencyProperty.Register(
        nameof(CurrencySymbol), typeof(string), typeof(PriceTag),
        new PropertyMetadata(null, UnitSystemChanged));

    public PriceTag()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Like the other callbacks, it ignores objects that are not a PriceTag.
    /// </summary>
    private static void UnitSystemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PriceTag tag)
        {
            tag.UpdateLabels();
        }
    }

    private static void CultureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not PriceTag tag)
        {
            return;
        }

        tag.UpdateLabels();
    }

    private static void PriceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PriceTag tag)
        {
            tag.UpdateLabels();
        }
    }

    private static void PriceVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PriceTag tag)
        {
            tag.UpdateLabels();
        }
    }

    /// <summary>
    /// Called only from change callbacks, which WPF does not invoke for default values, so the
    /// labels keep their XAML content until a property is set.
    /// </summary>
    private void UpdateLabels()
    {
        // RegionInfo needs a culture name that includes a region; for example "en-US" is not
        // metric and "de-DE" is.
        bool isMetric = new RegionInfo(Culture.Name).IsMetric;
        string weightUnit = isMetric ? "kg" : "lb";
        double displayWeight = Weight;

        if (UnitSystem.HasValue)
        {
            // An explicit unit system overrides the region's unit label.
            weightUnit = Units.UnitSets.Weight.GetAbbreviation(UnitSystem.Value);
        }

        // Without a unit system the culture's region decides, as it does for the unit label.
        if (UnitSystem.HasValue ? UnitSystem.Value == Units.UnitSystem.Imperial : !isMetric)
        {
            // The stored Weight is converted only for imperial display; for example en-US with no
            // UnitSystem shows ToImperial(Weight) labelled "lb".
            displayWeight = Units.UnitSets.Weight.ToImperial(Weight);
        }

        // Price uses Culture's currency format with two decimals, so 510 in de-DE gives "510,00
        // €"; Weight uses the thread's current culture because no provider is passed.
        PriceLabel.Text  = Price.ToString("C2", Culture.NumberFormat);
        WeightLabel.Text = displayWeight.ToString("0.00");
        WeightUnitLabel.Text = weightUnit;
        // Collapsed, so a hidden price takes no layout space.
        PriceLabel.Visibility = IsPriceHidden ? Visibility.Collapsed : Visibility.Visible;
    }
    
    private static void WeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PriceTag tag)
        {
            tag.UpdateLabels();
        }
    }

    /// <summary>
    /// Culture  used for price and metric-check
    /// </summary>
    public CultureInfo Culture
    {
        get => (CultureInfo) GetValue(CultureProperty);
        set => SetValue(CultureProperty, value);
    }

    public double Price
    {
        get => (double) GetValue(PriceProperty);
        set => SetValue(PriceProperty, value);
    }

    public bool IsPriceHidden
    {
        get => (bool) GetValue(IsPriceHiddenProperty);
        set => SetValue(IsPriceHiddenProperty, value);
    }

    public double Weight
    {
        get => (double) GetValue(WeightProperty);
        set => SetValue(WeightProperty, value);
    }

    public Units.UnitSystem? UnitSystem
    {
        get => (Units.UnitSystem?) GetValue(UnitSystemProperty);
        set => SetValue(UnitSystemProperty, value);
    }

    public string CurrencySymbol {
        get { return (string) GetValue(CurrencySymbolProperty);}
        set { SetValue(CurrencySymbolProperty, value);}
    }
}
