/*
 * Holds one user component: its code and component id, weight, pricing and time figures, placement
 * flags, layer names, and optional links to two UserBinary records. An instance comes from one of
 * two paths. CreateUserComponentUnsafe uses the internal parameterless constructor, which sets
 * value-type defaults only and leaves Code and ComponentId null. Create and the public constructor
 * reject a null or empty code or componentid. The data-annotation attributes declare the key, the
 * required members and the string length limits.
 */
using MILAVEX.CaseDesigner.Common;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace MILAVEX.CaseDesigner.Data.Entities
{
    [Description("User Component")]
    public class UserComponent
    {
        #region Constructor


        /// <summary>
        /// Sets the same defaults as the public constructor's optional parameters. Movable,
        /// Deletable and Rotatable keep false, Id keeps 0, and every string and nullable int stays
        /// null.
        /// </summary>
        internal UserComponent()
        {
            // Init value types
            this.Weight = 0;
            this.CalculationUnit = 0;
            this.Operation3D = 0;
            // ShowInSelectionLists, Active and ExecuteDrillings start true, and every numeric
            // field starts at zero.
            this.ShowInSelectionLists = true;
            this.BasePrice = 0;
            this.BasePriceSurcharge = 0;
            this.MachiningTime = 0;
            this.AssemblyTime = 0;
            this.Active = true;
            this.ExecuteDrillings = true;
        }


        /// <summary>
        /// Skips the code and componentid checks, so the caller must assign Code and ComponentId
        /// before the instance meets their Required attributes.
        /// </summary>
        public static UserComponent CreateUserComponentUnsafe()
        {
            return new UserComponent();
        }


        /// <summary>
        /// Code is checked before anything is assigned, while componentid is checked only after the
        /// other fields are set. Because the check throws inside the constructor, a partly filled
        /// object is never returned. For example, Create("A", true, false, true, "") assigns Code
        /// and the flags, then throws for componentid.
        /// </summary>
        public UserComponent(string code
            , bool movable
            , bool deletable
            , bool rotatable
            , string componentid
            , double weight = 0
            , int calculationunit = 0
            , int operation3d = 0
            , bool showinselectionlists = true
            , double baseprice = 0
            , double basepricesurcharge = 0
            , double machiningtime = 0
            , double assemblytime = 0
            , bool active = true
            , bool executedrillings = true)
        {
            // verify required fields
            if (string.IsNullOrEmpty(code))
            {
                // An empty string raises ArgumentNullException as well, not ArgumentException.
                throw new ArgumentNullException(nameof(code));
            }

            // Order - 0
            this.Code = code;

            // Order - 1
            this.Weight = weight;

            // Order - 2
            this.CalculationUnit = calculationunit;

            // Order - 3
            this.Operation3D = operation3d;

            // Order - 4
            this.Movable = movable;

            // Order - 5
            this.Deletable = deletable;

            // Order - 6
            this.Rotatable = rotatable;

            // Order - 7
            this.ShowInSelectionLists = showinselectionlists;

            // Order - 8
            this.BasePrice = baseprice;

            // Order - 9
            this.BasePriceSurcharge = basepricesurcharge;

            // Order - 10
            this.MachiningTime = machiningtime;

            // Order - 11
            this.AssemblyTime = assemblytime;

            // Order - 12
            this.Active = active;

            // Order - 13
            this.ExecuteDrillings = executedrillings;

            // verify required fields
            if (string.IsNullOrEmpty(componentid))
            {
                // This check covers the same null or empty cases as the code check.
                throw new ArgumentNullException(nameof(componentid));
            }

            // Order - 14
            this.ComponentId = componentid;

        }


        /// <summary>
        /// Passes every argument unchanged and in the same order, with identical defaults, so
        /// leaving out optional arguments gives the same result as calling the constructor.
        /// </summary>
        public static UserComponent Create(string code
            , bool movable
            , bool deletable
            , bool rotatable
            , string componentid
            , double weight = 0
            , int calculationunit = 0
            , int operation3d = 0
            , bool showinselectionlists = true
            , double baseprice = 0
            , double basepricesurcharge = 0
            , double machiningtime = 0
            , double assemblytime = 0
            , bool active = true
            , bool executedrillings = true)
        {
            return new UserComponent(code
                , movable
                , deletable
                , rotatable
                , componentid
                , weight
                , calculationunit
                , operation3d
                , showinselectionlists
                , baseprice
                , basepricesurcharge
                , machiningtime
                , assemblytime
                , active
                , executedrillings);
        }



        #endregion
        #region Properties


        [Required, Description("Active")]
        public bool Active { get; set; }


        [Required, Description("AssemblyTime")]
        public double AssemblyTime { get; set; }


        /// <summary>
        /// Nullable, so a component may have no 3D asset. The value pairs with the Asset3D
        /// navigation property.
        /// </summary>
        [Description("Foreign key for UserComponent.UserBinary --> UserBinary. Asset3DId")]
        public int? Asset3DId { get; set; }


        [Required, Description("BasePrice")]
        public double BasePrice { get; set; }


        [Required, Description("BasePriceSurcharge")]
        public double BasePriceSurcharge { get; set; }


        [Required, Description("CalculationUnit")]
        public int CalculationUnit { get; set; }


        [Description("CategoryId")]
        public int? CategoryId { get; set; }


        /// <summary>
        /// The constructor checks only that Code is non-empty, so a value over 50 characters is
        /// caught only by whatever enforces these attributes.
        /// </summary>
        [Required, MaxLength(50), StringLength(50), Description("Code")]
        public string Code { get; set; }


        /// <summary>
        /// ComponentId allows up to 90 characters, longer than the other limited strings.
        /// </summary>
        [Required, MaxLength(90), StringLength(90), Description("Component unique Identifier")]
        public string ComponentId { get; set; }


        [Required, Description("Deletable")]
        public bool Deletable { get; set; }


        [MaxLength(200), StringLength(200), Description("Description")]
        public string Description { get; set; }


        [MaxLength(50), StringLength(50), Description("Drilling Layer")]
        public string DrillingLayer { get; set; }


        /// <summary>
        /// Drillings, Size, Toolshapes and ParentSnapPoint carry no length limit.
        /// </summary>
        [Description("Drillings")]
        public string Drillings { get; set; }


        [Required, Description("Execute Drillings flag")]
        public bool ExecuteDrillings { get; set; }


        [MaxLength(50), StringLength(50), Description("Component Fastener Id")]
        public string FastenerCode { get; set; }


        /// <summary>
        /// No constructor sets Id, so it stays 0 until it is assigned elsewhere.
        /// </summary>
        [Key, Required, Description("Unique identifier")]
        public int Id { get; set; }


        [MaxLength(200), StringLength(200), Description("Search Keywords")]
        public string Keywords { get; set; }


        [Required, Description("MachiningTime")]
        public double MachiningTime { get; set; }


        /// <summary>
        /// Null here means no maximum has been set for this component.
        /// </summary>
        [Description("MaxAllowed")]
        public int? MaxAllowed { get; set; }


        [Required, Description("Movable")]
        public bool Movable { get; set; }


        [Required, Description("Operation3D")]
        public int Operation3D { get; set; }


        [Description("ParentSnapPoint")]
        public string ParentSnapPoint { get; set; }


        [Required, Description("Rotatable")]
        public bool Rotatable { get; set; }


        [MaxLength(50), StringLength(50), Description("Routing Layer")]
        public string RoutingLayer { get; set; }


        [Required, Description("ShowInSelectionLists")]
        public bool ShowInSelectionLists { get; set; }


        [Description("Size")]
        public string Size { get; set; }


        [Description("SubCategoryId")]
        public int? SubCategoryId { get; set; }


        /// <summary>
        /// Nullable key that pairs with the Thumb navigation property.
        /// </summary>
        [Description("Foreign key for UserComponent.Thumb --> UserBinary. ThumbId")]
        public int? ThumbId { get; set; }


        [MaxLength(50), StringLength(50), Description("Toolshape Layer")]
        public string ToolshapeLayer { get; set; }


        [Description("Toolshapes")]
        public string Toolshapes { get; set; }


        [Required, Description("Weight")]
        public double Weight { get; set; }


        /// <summary>
        /// Declared virtual, so a derived type can override the getter and setter. No constructor
        /// sets it.
        /// </summary>
        [Description("User Component 3D Asset")]
        public virtual UserBinary Asset3D { get; set; }


        /// <summary>
        /// Like Asset3D, this is virtual, starts null and points to a UserBinary.
        /// </summary>
        [Description("User Component Thumb Asset")]
        public virtual UserBinary Thumb { get; set; }




        #endregion
    }
}
