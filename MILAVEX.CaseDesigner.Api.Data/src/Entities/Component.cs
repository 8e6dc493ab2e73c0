/*
 * Defines the stored shape of a flightcase model component. It holds an article code and a unique
 * component identifier, plus pricing, timing, weight and 3D-editing flags, and references to
 * category and binary records. Instances come from three places: the parameterless constructor,
 * which fills only the defaults, or the full constructor or its static Create wrapper, which also
 * require a code and an identifier. Scalar foreign-key ids sit beside navigation properties of
 * type Binary and Category, and data annotations cap string lengths and mark required columns.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Common;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    /// <summary>
    /// Implements IEntity, as ErrorLogEntry and Template do.
    /// </summary>
    [Description("Components to create a Flightcase Model")]
    public class Component : IEntity
    {
        /// <summary>
        /// Gives the numeric and flag fields the same defaults as the optional parameters of the
        /// full constructor, so both paths start from equal values. Code and ComponentId stay null
        /// until they are assigned.
        /// </summary>
        public Component()
        {
            Weight = 0;
            CalculationUnit = 0;
            Operation3D = 0;
            Movable = false;
            Deletable = false;
            Rotatable = false;
            DefaultBasePrice = 0;
            UnitFactor = 1;
            DefaultMachiningTime = 0;
            DefaultAssemblyTime = 0;
            DefaultExecuteDrillings = true;
        }

        /// <summary>
        /// Every argument after componentid is optional, so Component("A1", "A1-01") yields weight
        /// 0, unit factor 1 and drilling execution turned on. An empty string throws
        /// ArgumentNullException, the same as null.
        /// </summary>
        public Component(
          string code
          , string componentid
          , double weight = 0
          , int calculationunit = 0
          , int operation3d = 0
          , bool movable = false
          , bool deletable = false
          , bool rotatable = false
          , double defaultbaseprice = 0
          , double unitfactor = 1
          , double defaultmachiningtime = 0
          , double defaultassemblytime = 0
          , bool defaultexecutedrillings = true)
        {
            if (string.IsNullOrEmpty(code)) throw new ArgumentNullException(nameof(code));

            Code = code;
            Weight = weight;
            CalculationUnit = calculationunit;
            Operation3D = operation3d;
            Movable = movable;
            Deletable = deletable;
            Rotatable = rotatable;
            DefaultBasePrice = defaultbaseprice;
            UnitFactor = unitfactor;
            DefaultMachiningTime = defaultmachiningtime;
            DefaultAssemblyTime = defaultassemblytime;
            DefaultExecuteDrillings = defaultexecutedrillings;
            // ComponentId is checked only after the other fields are assigned, but the constructor
            // then throws, so the half-filled instance is never handed to the caller.
            if (string.IsNullOrEmpty(componentid)) throw new ArgumentNullException(nameof(componentid));

            ComponentId = componentid;
        }

        /// <summary>
        /// Static factory that forwards every argument in the same order to the full constructor
        /// with identical defaults. It therefore validates and throws exactly as the constructor
        /// does.
        /// </summary>
        public static Component Create(
          string code
          , string componentid
          , double weight = 0
          , int calculationunit = 0
          , int operation3d = 0
          , bool movable = false
          , bool deletable = false
          , bool rotatable = false
          , double defaultbaseprice = 0
          , double unitfactor = 1
          , double defaultmachiningtime = 0
          , double defaultassemblytime = 0
          , bool defaultexecutedrillings = true)
        {
            return new Component(
              code
              , componentid
              , weight
              , calculationunit
              , operation3d
              , movable
              , deletable
              , rotatable
              , defaultbaseprice
              , unitfactor
              , defaultmachiningtime
              , defaultassemblytime
              , defaultexecutedrillings);
        }

        /// <summary>
        /// Nullable, so a component may be active, inactive or have no state recorded at all.
        /// </summary>
        [Description("Active state")]
        public bool? Active { get; set; }

        [Description("Component additional properties")]
        public string AdditionalProperties { get; set; }

        /// <summary>
        /// MaxLength and StringLength both cap the value at 400 characters.
        /// </summary>
        [Description("Allowed parent types and components")]
        [MaxLength(400)]
        [StringLength(400)]
        public string AllowedParents { get; set; }

        /// <summary>
        /// Holds the key of the Binary referenced by Asset3D; null means the component has no 3D
        /// asset.
        /// </summary>
        [Description("Foreign key for Component.Binary --> Binary. ")]
        public int? Asset3DId { get; set; }

        /// <summary>
        /// A plain int that both constructors set, defaulting to 0.
        /// </summary>
        [Required]
        [Description("Component CalcultionUnit of price calculation")]
        public int CalculationUnit { get; set; }

        [Description("Foreign key for Component.Category --> Category. ")]
        public int? CategoryId { get; set; }

        [Required]
        [Description("Component Article code")]
        [MaxLength(50)]
        [StringLength(50)]
        public string Code { get; set; }

        /// <summary>
        /// Required and capped at 90 characters; the full constructor rejects a null or empty value
        /// before storing it.
        /// </summary>
        [Required]
        [Description("Component unique Identifier")]
        [MaxLength(90)]
        [StringLength(90)]
        public string ComponentId { get; set; }

        [Description("Customer Id")]
        [MaxLength(200)]
        [StringLength(200)]
        public string CustomerIds { get; set; }

        [Required]
        [Description("Default Assmbly time")]
        public double DefaultAssemblyTime { get; set; }

        [Required]
        [Description("Default component price")]
        public double DefaultBasePrice { get; set; }

        /// <summary>
        /// The only flag that defaults to true in both constructors.
        /// </summary>
        [Required]
        [Description("Execute Drillings")]
        public bool DefaultExecuteDrillings { get; set; }

        [Required]
        [Description("Default Machining time")]
        public double DefaultMachiningTime { get; set; }

        [Required]
        [Description("Determines if the component can be deleted")]
        public bool Deletable { get; set; }

        [Description("Component Article Description")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Description { get; set; }

        [Description("Drillings")]
        public string Drillings { get; set; }

        [Description("Fastener Component Code")]
        [MaxLength(50)]
        [StringLength(50)]
        public string FastenerCode { get; set; }

        /// <summary>
        /// Shares the 90-character cap of ComponentId, pairing with the 50-character FastenerCode
        /// the same way ComponentId pairs with Code.
        /// </summary>
        [Description("FastenerComponentId")]
        [MaxLength(90)]
        [StringLength(90)]
        public string FastenerComponentId { get; set; }

        /// <summary>
        /// Key column; neither constructor sets it, so it keeps its default until it is assigned.
        /// </summary>
        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        [Description("Update counter for sync purpose")]
        public long? LastModifiedStamp { get; set; }

        [Description("Max Allowed number")]
        public int? MaxAllowed { get; set; }

        [Required]
        [Description("Determines if component can be moved")]
        public bool Movable { get; set; }

        [Required]
        [Description("Component Scaling type ")]
        public int Operation3D { get; set; }

        [Description("Parent Snappoint")]
        public string ParentSnapPoint { get; set; }

        [Description("Possible replacement components")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Replacements { get; set; }

        [Required]
        [Description("Determines if the component can be rotated")]
        public bool Rotatable { get; set; }

        [Description("Sales region availability")]
        [MaxLength(200)]
        [StringLength(200)]
        public string SalesRegions { get; set; }

        [Description("Component 3D Asset size")]
        [MaxLength(100)]
        [StringLength(100)]
        public string Size { get; set; }

        /// <summary>
        /// Pairs with SubCategory, which references a Category just as CategoryId does, so a
        /// component may point to two different categories.
        /// </summary>
        [Description("Foreign key for Component.SubCategory --> Category. Foreign key for Component.Category_1 --> Category. ")]
        public int? SubCategoryId { get; set; }

        [Description("Component Tags")]
        public string Tags { get; set; }

        [Description("Foreign key for Component.Thumb --> Binary. ")]
        public int? ThumbId { get; set; }

        [Description("Toolshapes")]
        public string Toolshapes { get; set; }

        /// <summary>
        /// Defaults to 1, while the other numeric fields set by the constructors default to 0.
        /// </summary>
        [Required]
        [Description("Factor for calculation Price and Weight")]
        public double UnitFactor { get; set; }

        /// <summary>
        /// Capped at 200 characters like the other descriptive strings.
        /// </summary>
        [Description("URL to Fabrikam Website")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Url { get; set; }

        [Required]
        [Description("Component weight")]
        public double Weight { get; set; }


        // Navigation Properties

        [Description("Component 3D Asset")]
        public virtual Binary Asset3D { get; set; }

        /// <summary>
        /// Category and SubCategory both have type Category; CategoryId and SubCategoryId hold
        /// their keys.
        /// </summary>
        [Description("Component Category")]
        public virtual Category Category { get; set; }

        [Description("Component SubComponent")]
        public virtual Category SubCategory { get; set; }

        /// <summary>
        /// A second Binary reference besides Asset3D, keyed by ThumbId.
        /// </summary>
        [Description("Component Binary")]
        public virtual Binary Thumb { get; set; }

    }

}
