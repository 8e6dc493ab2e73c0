/*
 * Per-component overrides of codes, description, prices, times, layers, drillings and fastener,
 * tied to a component through ComponentId. Nullable numbers and flags let a value stay unset.
 * Instances come from the internal parameterless constructor, the unchecked factory, or the
 * constructor and Create, which both require a component id. The static Equals compares most of
 * the fields.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Data.Entities;

[Description("Custom Component properties")]
public class ComponentPropertyOverrides
{
    [Required]
    [Key]
    [Description("Unique identifier")]
    public int Id { get; set; }

    [Description("Drillings")]
    public string Drillings { get; set; }

    [Description("Toolshapes")]
    public string Toolshapes { get; set; }

    [Description("Custom WorkUnits field")]
    public double? MachiningTime { get; set; }

    [Description("Assembly time")]
    public double? AssemblyTime { get; set; }

    [Description("Parent Snappoint")]
    public string ParentSnapPoint { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Description("Routing Layer")]
    public string RoutingLayer { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Description("Toolshape Layer")]
    public string ToolshapeLayer { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Description("Drilling Layer")]
    public string DrillingLayer { get; set; }

    [Description("Custom Price field")]
    public double? BasePrice { get; set; }

    [Description("Base Price Surcharge")]
    public double? BasePriceSurcharge { get; set; }

    [Description("Show this Component in any of the Selection Lists")]
    public bool? ShowInSelectionLists { get; set; }

    [Description("Execute Drillings flag")]
    public bool? ExecuteDrillings { get; set; }

    /// <summary>
    /// Required and at most 90 characters; only the checking constructor makes sure it is non-empty
    /// when the object is created.
    /// </summary>
    [Required]
    [MaxLength(90)]
    [StringLength(90)]
    [Description("Foreign key for Component.CustomComponentProperties --> CustomComponentProperties. ")]
    public string ComponentId { get; set; }

    /// <summary>
    /// FastenerId and FastenerCode are separate fields, and Equals compares only FastenerCode.
    /// </summary>
    [Description("Override for default fastener")]
    public int? FastenerId { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Description("Fastener Component Code")]
    public string FastenerCode { get; set; }

    [MaxLength(50)]
    [StringLength(50)]
    [Description("Component Code override")]
    public string ComponentCode { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Description("Component Description override")]
    public string ComponentDescription { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Description("Search Keywords")]
    public string Keywords { get; set; }

    #region Constructors

    // This constructor is for EF
    internal ComponentPropertyOverrides()
    {
    }

    // This static method can be used to create this component type from outside the assembly without using a constructor
    public static ComponentPropertyOverrides CreateComponentPropertyOverridesUnsafe()
    {
        // The instance has no ComponentId, so a caller must set one before saving, because the
        // column is required.
        return new();
    }

    public ComponentPropertyOverrides(string componentid)
    {
        // An empty string is rejected as well as null, and both throw ArgumentNullException.
        ComponentId = (string.IsNullOrEmpty(componentid)) ? throw new ArgumentNullException(nameof(componentid)) : componentid;
    }

    // This static method can be used to create this component type from outside the assembly without calling the contstructor
    public static ComponentPropertyOverrides Create(string componentid)
    {
        // Same check as the constructor: a null or empty componentid throws.
        return new(componentid: componentid);
    }

    #endregion

    #region Equals

    /// <summary>
    /// Two nulls count as equal and one null counts as unequal. Otherwise Id and every listed field
    /// must match: strings are compared with ==, which is ordinal and case-sensitive, and nullable
    /// doubles and flags match only when both are null or both hold the same value. ComponentId,
    /// FastenerId, ParentSnapPoint and Toolshapes are not compared, so two instances that differ
    /// only there count as equal.
    /// </summary>
    public static bool Equals(ComponentPropertyOverrides a, ComponentPropertyOverrides b)
    {
        if (a == null && b == null)
            return true;
        else if (a == null || b == null)
            return false;
        else if (a.Id == b.Id && a.ComponentCode == b.ComponentCode && a.ComponentDescription == b.ComponentDescription && a.BasePrice == b.BasePrice && a.BasePriceSurcharge == b.BasePriceSurcharge && a.MachiningTime == b.MachiningTime && a.AssemblyTime == b.AssemblyTime && a.ShowInSelectionLists == b.ShowInSelectionLists && a.RoutingLayer == b.RoutingLayer && a.ToolshapeLayer == b.ToolshapeLayer && a.DrillingLayer == b.DrillingLayer && a.ExecuteDrillings == b.ExecuteDrillings && a.FastenerCode == b.FastenerCode && a.Drillings == b.Drillings && a.Keywords == b.Keywords)
            return true;
        else
            return false;
    }
    #endregion
}
