/*
 * Company-scope pricing settings: a currency override and conversion rate, an assembly base price,
 * machining and assembly work-unit prices, three markups, and waste percentages for length and
 * surface units. Each editable value is kept in a backing field with a default and written through
 * SettingBase.SetProperty. Data-annotation attributes give each value its display name, allowed
 * range and format. Deconstruct hands eight of the numbers to internal calculation code in one
 * fixed order.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core.Calculation
{
  [DefaultSettingProps(SettingScope.Company, true)]
  public class PriceCalculationSettings : SettingBase
    {
      /// <summary>
      /// These are the defaults for a new instance. Markups and waste percentages are fractions, so
      /// 0.10 means 10% and 0.30 means 30%.
      /// </summary>
      private string _userCurrency = string.Empty;
      private double _userPriceConversionRate = 1.0;
      private double _assemblyBasePrice = 80;
      private double _materialPurchaseMarkup = 0.10;
      private double _materialMarkup = 0.10;
      private double _generalMarkup = 0.30;
      private double _machiningWorkUnitPrice = 35;
      private double _assemblyWorkUnitPrice = 35;
      private double _wastePercentageCalculationUnitLength = 0.1;
      private double _wastePercentageCalculationUnitSurface = 0.1;


      /// <summary>
      /// A plain auto-property marked ReadOnly(true) and not routed through SetProperty like the
      /// others. It has no default, so it is null until set.
      /// </summary>
      [ReadOnly(true)]
      [Display(Name = "License Based Price Currency")]
      public string LicensedCustomerCurrency { get; set; }

      [Display(Name = "Price Currency Symbol override")]
      public string UserCurrency
      {
        get => _userCurrency;
        set => SetProperty(ref _userCurrency, value);
      }

      /// <summary>
      /// Range allows 0.1 to 100000, so a zero or negative rate fails validation. The default is
      /// 1.0.
      /// </summary>
      [Display(Name = "License Based Price Conversion Rate")]
      [Range(0.1, 100_000.0)]
      public double UserPriceConversionRate
      {
        get => _userPriceConversionRate;
        set => SetProperty(ref _userPriceConversionRate, value);
      }


      [Display(Name = "Assembly Base Price")]
      [Range(0, 1000)]
      [DisplayFormat(DataFormatString = "c", ApplyFormatInEditMode = true)]
      public double AssemblyBasePrice
      {
        get => _assemblyBasePrice;
        set => SetProperty(ref _assemblyBasePrice, value);
      }


      /// <summary>
      /// The value is a fraction shown with the p0 format, so the Range upper bound of 100.0
      /// displays as 10000%, which is the figure the error message uses. The default 0.10 displays
      /// as 10%.
      /// </summary>
      [Display(Name = "Material Purchase Markup")]
      [Range(0, 100.0, ErrorMessage = "This value must be between 0 and 10000")]
      [DisplayFormat(DataFormatString = "p0", ApplyFormatInEditMode = true)]
      public double MaterialPurchaseMarkup
      {
        get => _materialPurchaseMarkup;
        set => SetProperty(ref _materialPurchaseMarkup, value);
      }


      /// <summary>
      /// Uses the same fraction-to-percent scaling as MaterialPurchaseMarkup. The default is 0.10.
      /// </summary>
      [Display(Name = "Material Markup")]
      [Range(0, 100.0, ErrorMessage = "This value must be between 0 and 10000")]
      [DisplayFormat(DataFormatString = "p0", ApplyFormatInEditMode = true)]
      public double MaterialMarkup
      {
        get => _materialMarkup;
        set => SetProperty(ref _materialMarkup, value);
      }


      [Display(Name = "General Markup")]
      [Range(0, 100.0, ErrorMessage = "This value must be between 0 and 10000")]
      [DisplayFormat(DataFormatString = "p0", ApplyFormatInEditMode = true)]
      public double GeneralMarkup
      {
        get => _generalMarkup;
        set => SetProperty(ref _generalMarkup, value);
      }


      [Display(Name = "Machining Hourly rate")]
      [Range(0, 1000)]
      [DisplayFormat(DataFormatString = "c", ApplyFormatInEditMode = true)]
      public double MachiningWorkUnitPrice
      {
        get => _machiningWorkUnitPrice;
        set => SetProperty(ref _machiningWorkUnitPrice, value);
      }


      
      [Display(Name ="Assembly Hourly rate")]
      [Range(0, 1000)]
      [CustomDisplayFormat(DataFormatString = "c", ApplyFormatInEditMode = true)]
      public double AssemblyWorkUnitPrice
      {
        get => _assemblyWorkUnitPrice;
        set => SetProperty(ref _assemblyWorkUnitPrice, value);
      }

      
      [Display(Name = "Waste Percentage Calculation Unit Length")]
      [Range(0, 100.0, ErrorMessage = "This value must be between 0 and 10000")]
      [DisplayFormat(DataFormatString = "p0", ApplyFormatInEditMode = true)]
      public double WastePercentageCalculationUnitLength
      {
        get => _wastePercentageCalculationUnitLength;
        set => SetProperty(ref _wastePercentageCalculationUnitLength, value);
      }


      [Display(Name = "Waste Percentage Calculation Unit Surface")]
      [Range(0, 100.0, ErrorMessage = "This value must be between 0 and 10000")]
      [DisplayFormat(DataFormatString = "p0", ApplyFormatInEditMode = true)]
      public double WastePercentageCalculationUnitSurface
      {
        get => _wastePercentageCalculationUnitSurface;
        set => SetProperty(ref _wastePercentageCalculationUnitSurface, value);
      }
    public override string Description => "Price Calculation Settings";
    public override int Sort { get; } = 15; 
    


    /// <summary>
    /// Lets internal callers write var (assemblyBase, wasteLength, wasteSurface, machining,
    /// assembly, purchaseMarkup, materialMarkup, generalMarkup) = settings. Outputs are matched by
    /// position, in an order that differs from the property declarations, so reordering the
    /// parameters silently swaps values in every such caller. Currency and conversion rate are not
    /// included.
    /// </summary>
    internal void Deconstruct(out double assemblyBasePrice, out double wastePercentageCalculationUnitLength, out double wastePercentageCalculationUnitSurface, out double machiningWorkUnitPrice, out double assemblyWorkUnitPrice, out double materialPurchaseMarkup, out double materialMarkup, out double generalMarkup)
      {
        assemblyBasePrice = AssemblyBasePrice;
        wastePercentageCalculationUnitLength = WastePercentageCalculationUnitLength;
        wastePercentageCalculationUnitSurface = WastePercentageCalculationUnitSurface;
        machiningWorkUnitPrice = MachiningWorkUnitPrice;
        assemblyWorkUnitPrice = AssemblyWorkUnitPrice;
        materialPurchaseMarkup = MaterialPurchaseMarkup;
        materialMarkup = MaterialMarkup;
        generalMarkup = GeneralMarkup;
      }

    public override SettingsSection Section => SettingSections.PricingSection;

    public override string this[string columnName] => "";

    /// <summary>
    /// Left empty because the class has no collection properties to clear.
    /// </summary>
    public override void ClearCollectionProperties()
    {
      
    }
  }
}
