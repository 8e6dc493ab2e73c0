/*
 * Holds one part used to build a case model as a data-annotated entity. The annotations give the
 * key, length limits and validation rules, and the virtual properties link the part to its
 * category, its subcategory and two binary records. Instances come from the empty constructor,
 * which fills numeric and flag defaults, or from the full constructor and its static Create
 * wrapper, which also reject a missing code or component id. Text columns such as drillings, tool
 * shapes and snap points are stored as single strings, and this type does not check their inner
 * format.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace MILAVEX.CaseDesigner.Data.Entities
{

    [Description("Components to create a Flightcase Model")]
    public class Component : IEntity
    {
        /// <summary>
        /// Used when no values are supplied. The defaults match the optional parameters of the full
        /// constructor, so UnitFactor starts at 1 and DefaultExecuteDrillings at true, while Code
        /// and ComponentId stay null until set.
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
        /// Both string.IsNullOrEmpty checks throw ArgumentNullException, so an empty string fails
        /// the same way as null: code "" throws with parameter name "code". Because componentid is
        /// checked last, a valid code with an empty componentid throws only after the other
        /// properties are assigned, and that half-filled object is never returned.
        /// </summary>
        public Component(int id, string code, bool active, string componentid, double weight = 0, int calculationunit = 0, int operation3d = 0, bool movable = false, bool deletable = false, bool rotatable = false, double defaultbaseprice = 0, double unitfactor = 1, double defaultmachiningtime = 0, double defaultassemblytime = 0, bool defaultexecutedrillings = true)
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
            DefaultBasePrice = defaultbaseprice;
            Active = active;
            UnitFactor = unitfactor;
            DefaultMachiningTime = defaultmachiningtime;
            DefaultAssemblyTime = defaultassemblytime;
            DefaultExecuteDrillings = defaultexecutedrillings;
            if (string.IsNullOrEmpty(componentid))
                throw new ArgumentNullException("componentid");
            ComponentId = componentid;
        }

        /// <summary>
        /// Forwards every argument unchanged, so it has the same defaults and throws the same
        /// exceptions as the full constructor.
        /// </summary>
        public static Component Create(int id, string code, bool active, string componentid, double weight = 0, int calculationunit = 0, int operation3d = 0, bool movable = false, bool deletable = false, bool rotatable = false, double defaultbaseprice = 0, double unitfactor = 1, double defaultmachiningtime = 0, double defaultassemblytime = 0, bool defaultexecutedrillings = true)
        {
            return new Component(id, code, active, componentid, weight, calculationunit, operation3d, movable, deletable, rotatable, defaultbaseprice, unitfactor, defaultmachiningtime, defaultassemblytime, defaultexecutedrillings);
        }

        /// <summary>
        /// Required on this and the other bool and double properties never rejects false or 0,
        /// since a value type always holds a value.
        /// </summary>
        [Description("Active state")]
        [Required()]
        public bool Active { get; set; }

        [Description("Component additional properties")]
        [EncryptProperty()]
        public string AdditionalProperties { get; set; }

        /// <summary>
        /// Both length attributes cap the text at 400 characters, the widest limit in this type.
        /// </summary>
        [MaxLength(400)]
        [StringLength(400)]
        [Description("Allowed parent types and components")]
        [EncryptProperty()]
        public string AllowedParents { get; set; }

        /// <summary>
        /// Nullable, so a component may have no 3D asset. The Id suffix on the Asset3D name follows
        /// the pattern EF uses to pair a navigation property with its foreign key.
        /// </summary>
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
        /// Allows up to 90 characters, against 50 for Code. The full constructor rejects either one
        /// when it is null or empty.
        /// </summary>
        [MaxLength(90)]
        [StringLength(90)]
        [Description("Component unique Identifier")]
        [Required()]
        public string ComponentId { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Description("Customer Id")]
        public string CustomerIds { get; set; }

        [Description("Default Assmbly time")]
        [Required()]
        public double DefaultAssemblyTime { get; set; }
        [Description("Default component price")]
        [Required()]
        public double DefaultBasePrice { get; set; }

        [Description("Execute Drillings")]
        [Required()]
        public bool DefaultExecuteDrillings { get; set; }

        [Description("Default Machining time")]
        [Required()]
        public double DefaultMachiningTime { get; set; }
        [Description("Determines if the component can be deleted")]
        [Required()]
        public bool Deletable { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Description("Component Article Description")]
        public string Description { get; set; }

        [Description("Drillings")]
        [EncryptProperty()]
        public string Drillings { get; set; }

        [MaxLength(50)]
        [StringLength(50)]
        [Description("Fastener Component Code")]
        public string FastenerCode { get; set; }

        [MaxLength(90)]
        [StringLength(90)]
        [Description("FastenerComponentId")]
        public string FastenerComponentId { get; set; }

        /// <summary>
        /// Primary key. The full constructor takes it as an argument, while the empty constructor
        /// leaves it at its default.
        /// </summary>
        [Key()]
        [Description("Unique identifier")]
        [Required()]
        public int Id { get; set; }

        /// <summary>
        /// Nullable, so a row that has never been stamped holds null rather than a number.
        /// </summary>
        [Description("Used for sync")]
        public long? LastModifiedStamp { get; set; }

        [Description("Max allowed number")]
        public int? MaxAllowed { get; set; }
        [Description("Determines if component can be moved")]
        [Required()]
        public bool Movable { get; set; }

        [Description("Component Scaling type ")]
        [Required()]
        public int Operation3D { get; set; }

        [Description("Parent Snappoint")]
        [EncryptProperty()]
        public string ParentSnapPoint { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Description("Possible replacement components")]
        [EncryptProperty()]
        public string Replacements { get; set; }

        [Description("Determines if the component can be rotated")]
        [Required()]
        public bool Rotatable { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Description("Sales region availability")]
        [EncryptProperty()]
        public string SalesRegions { get; set; }

        [MaxLength(100)]
        [StringLength(100)]
        [Description("Component 3D Asset size")]
        [EncryptProperty()]
        public string Size { get; set; }

        [Description("Foreign key for Component.SubCategory --> Category. Foreign key for Component.Category_1 --> Category. ")]
        public int? SubCategoryId { get; set; }

        [Description("Component Tags")]
        [EncryptProperty()]
        public string Tags { get; set; }

        [Description("Foreign key for Component.Thumb --> Binary. ")]
        public int? ThumbId { get; set; }

        [Description("Toolshapes")]
        [EncryptProperty()]
        public string Toolshapes { get; set; }
        [Description("Factor for calculation Price and Weight")]
        [Required()]
        public double UnitFactor { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Description("URL to Contoso Website")]
        [EncryptProperty()]
        public string Url { get; set; }
        [Description("Component weight")]
        [Required()]
        public double Weight { get; set; }

        /// <summary>
        /// Virtual navigation properties, which EF proxies can load on access when lazy loading is
        /// on. Asset3D and Thumb both point to Binary, and Category and SubCategory both point to
        /// Category, each through its own nullable id.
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
