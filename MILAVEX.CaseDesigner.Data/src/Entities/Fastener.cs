/*
 * Describes a hardware part that can be fitted to a case model. It carries many of the same fields
 * as Component, plus a price surcharge, a rivet count and a flag for showing it in selection
 * lists. The empty constructor sets numeric and flag defaults, while the full constructor and
 * Create also reject a missing code. Unlike Component, it has no separate component id and no
 * drilling or tool-shape text, and none of its string properties carries the EncryptProperty
 * marker.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{
    [Description("Components to create a Flightcase Model")]
    public class Fastener : IEntity
    {
        /// <summary>
        /// DefaultShowInSelectionLists is the one default set to true. The other values set here
        /// are 0 or false, matching the optional parameters of the full constructor, and Code stays
        /// null.
        /// </summary>
        public Fastener() 
        {
            Weight = 0;
            CalculationUnit = 0;
            Operation3D = 0;
            Movable = false;
            Deletable = false;
            Rotatable = false;
            DefaultShowInSelectionLists = true;
            DefaultBasePrice = 0;
            DefaultBasePriceSurcharge = 0;
            DefaultMachiningTime = 0;
            DefaultAssemblyTime = 0;
            DefaultNumberOfRivets = 0;
        }

        /// <summary>
        /// Code is the only argument checked. A null or empty code throws ArgumentNullException
        /// before any property other than Id is assigned. There is no UnitFactor, so no value here
        /// starts at 1.
        /// </summary>
        public Fastener(int id, string code, bool active, double weight = 0, int calculationunit = 0, int operation3d = 0, bool movable = false, bool deletable = false, bool rotatable = false, bool defaultshowinselectionlists = true, double defaultbaseprice = 0, double defaultbasepricesurcharge = 0, double defaultmachiningtime = 0, double defaultassemblytime = 0, int defaultnumberofrivets = 0) 
        {
            Id = id;
            if (string.IsNullOrEmpty(code))
                throw new ArgumentNullException("code");
            Code = code;
            Weight = weight;
            CalculationUnit = calculationunit;
            Operation3D = operation3d;
            Movable = movable;
            Deletable = deletable;
            Rotatable = rotatable;
            DefaultShowInSelectionLists = defaultshowinselectionlists;
            DefaultBasePrice = defaultbaseprice;
            DefaultBasePriceSurcharge = defaultbasepricesurcharge;
            DefaultMachiningTime = defaultmachiningtime;
            DefaultAssemblyTime = defaultassemblytime;
            DefaultNumberOfRivets = defaultnumberofrivets;
            Active = active;
        }

        /// <summary>
        /// Passes all arguments through unchanged, so its defaults and exceptions are those of the
        /// full constructor.
        /// </summary>
        public static Fastener Create(int id, string code, bool active, double weight = 0, int calculationunit = 0, int operation3d = 0, bool movable = false, bool deletable = false, bool rotatable = false, bool defaultshowinselectionlists = true, double defaultbaseprice = 0, double defaultbasepricesurcharge = 0, double defaultmachiningtime = 0, double defaultassemblytime = 0, int defaultnumberofrivets = 0)
        {
            return new Fastener(id, code, active, weight, calculationunit, operation3d, movable, deletable, rotatable, defaultshowinselectionlists, defaultbaseprice, defaultbasepricesurcharge, defaultmachiningtime, defaultassemblytime, defaultnumberofrivets);
        }
        
	
        /// <summary>
        /// As in Component, Required on a bool or double property accepts false and 0, because a
        /// value type always has a value.
        /// </summary>
        [Description("Active state")]
        [Required()]
        public bool Active { get; set; }
	
        [Description("Component additional properties")]
        public string AdditionalProperties { get; set; }
	
        [Description("Foreign key for Component.Binary --> Binary. ")]
        public int? Asset3DId { get; set; }
	
        [Description("Component CalcultionUnit of price calculation")]
        [Required()]
        public int CalculationUnit { get; set; }
	
        [Description("Foreign key for Component.Category --> Category. ")]
        public int? CategoryId { get; set; }
	
        [MaxLength(50)]
        [StringLength(50)]
        [Description("Component Article code")]
        [Required()]
        public string Code { get; set; }
	
        /// <summary>
        /// Its description gives the unit as minutes. Nothing in this type converts or limits the
        /// value.
        /// </summary>
        [Description("Contains Default Assembly Time. e.g.  This is in minutes")]
        [Required()]
        public  double DefaultAssemblyTime { get; set; }
	
        [Description("Default component price")]
        [Required()]
        public  double DefaultBasePrice { get; set; }
	
        [Description("Default Base price surcharge")]
        [Required()]
        public  double DefaultBasePriceSurcharge { get; set; }
	
        [Description("Contains default Machining Time. e.g.  This is in minutes")]
        [Required()]
        public  double DefaultMachiningTime { get; set; }
	
        /// <summary>
        /// An int, unlike the double time and price defaults, so only whole rivet counts can be
        /// stored.
        /// </summary>
        [Description("Contains default Number of Rivets.")]
        [Required()]
        public int DefaultNumberOfRivets { get; set; }
	
        [Description("Determines if this hardware component must be shown in the hardware configuration tool palette")]
        [Required()]
        public  bool DefaultShowInSelectionLists { get; set; }
	
        [Description("Determines if the component can be deleted")]
        [Required()]
        public bool Deletable { get; set; }
	
        [MaxLength(200)]
        [StringLength(200)]
        [Description("Component Article Description")]
        public string Description { get; set; }
	
        /// <summary>
        /// Nullable reference to another Fastener row, per its description. This type declares no
        /// navigation property for it, so the link is held only as this id.
        /// </summary>
        [Description("Foreign key for Fastener.Component (AutoInclude) --> Fastener. ")]
        public  int? FastenerId { get; set; }
	
        /// <summary>
        /// Primary key, set by the full constructor from its id argument.
        /// </summary>
        [Key()]
        [Description("Unique identifier")]
        [Required()]
        public int Id { get; set; }
	
        /// <summary>
        /// Null until a stamp is assigned, since neither constructor sets it.
        /// </summary>
        [Description("Used for sync")]
        public long? LastModifiedStamp { get; set; }
	
        /// <summary>
        /// Nullable, so a missing value is kept apart from 0.
        /// </summary>
        [Description("Max allowed number")]
        public int? MaxAllowed { get; set; }
	
        [Description("Determines if component can be moved")]
        [Required()]
        public bool Movable { get; set; }
	
        [Description("Component Scaling type ")]
        [Required()]
        public int Operation3D { get; set; }
	
        [MaxLength(200)]
        [StringLength(200)]
        [Description("Possible replacement components")]
        public string Replacements { get; set; }
	
        [Description("Determines if the component can be rotated")]
        [Required()]
        public bool Rotatable { get; set; }
	
        [MaxLength(100)]
        [StringLength(100)]
        [Description("Component 3D Asset size")]
        public string Size { get; set; }
	
        [Description("Foreign key for Component.SubCategory --> Category. Foreign key for Component.Category_1 --> Category. ")]
        public int? SubCategoryId { get; set; }
	
        [Description("Component Tags")]
        public string Tags { get; set; }
	
        [Description("Foreign key for Component.Thumb --> Binary. ")]
        public int? ThumbId { get; set; }

        [Description("Component weight")]
        [Required()]
        public double Weight { get; set; }
		
        /// <summary>
        /// Virtual navigation properties paired with Asset3DId, CategoryId, SubCategoryId and
        /// ThumbId. Category and SubCategory are two links to the same type, told apart by their id
        /// properties.
        /// </summary>
        [Description("Component 3D Asset")]
        public virtual global::MILAVEX.CaseDesigner.Data.Entities.Binary Asset3D { get; set; }
	
        [Description("Component Category")]
        public virtual Category Category { get; set; }
	
        [Description("Component SubComponent")]
        public virtual Category SubCategory { get; set; }
	
        [Description("Component Binary")]
        public virtual global::MILAVEX.CaseDesigner.Data.Entities.Binary Thumb { get; set; }
    }
}
