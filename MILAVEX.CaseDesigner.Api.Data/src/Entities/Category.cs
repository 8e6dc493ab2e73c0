/*
 * Database entity for a component category; rows can form a tree, since ParentCategoryId points at
 * another Category row and ParentCategory is its navigation property.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace MILAVEX.CaseDesigner.Api.Data.Entities
{
    [Description("Component category")]
    public class Category : IEntity
    {
        [Key]
        [Required]
        [Description("Unique identifier")]
        public int Id { get; set; }

        /// <summary>
        /// Not Required, so the column may be null; MaxLength and StringLength both cap it at 200
        /// characters.
        /// </summary>
        [Description("Corresponds with the CategoryEnum")]
        [MaxLength(200)]
        [StringLength(200)]
        public string Description { get; set; }

        [Required]
        [Description("Admin only Category")]
        public bool AdminOnly { get; set; }

        [Required]
        [Description("Category sorting")]
        public int Sort { get; set; }

        /// <summary>
        /// Nullable here, unlike the EnumValue of the Models Category record, which is a plain int.
        /// </summary>
        [Description("Category Enum value for CaseDesigner")]
        public int? EnumValue { get; set; }

        [Description("Update counter for sync purpose")]
        public long? LastModifiedStamp { get; set; }

        /// <summary>
        /// Null means the category has no parent.
        /// </summary>
        [Description("Foreign key for Category.ParentCategory --> Category. ")]
        public int? ParentCategoryId { get; set; }


        // Navigation Properties

        [Description("Optional Parent Category")]
        public virtual Category ParentCategory { get; set; }
    }
}
