/*
 * Entity for a component category that can nest under a parent category, with an admin-only flag,
 * a sort order and an optional enum value; both constructors default AdminOnly to false and Sort
 * to 0.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Data.Entities;

[Description("Component category")]
public class Category
{
    public Category()
    {
        AdminOnly = false;
        Sort = 0;
    }

    public Category(int id, bool adminonly = false, int sort = 0)
    {
        Id = id;
        AdminOnly = adminonly;
        Sort = sort;
    }

    public static Category Create(int id, bool adminonly = false, int sort = 0)
    {
        return new(id: id, adminonly: adminonly, sort: sort);
    }

    [Required]
    [Key]
    [Description("Unique identifier")]
    public int Id { get; set; }

    [MaxLength(200)]
    [StringLength(200)]
    [Description("Corresponds with the CategoryEnum")]
    public string Description { get; set; }

    [Required]
    [Description("Admin only Category")]
    public bool AdminOnly { get; set; }

    [Required]
    [Description("Category sorting")]
    public int Sort { get; set; }

    /// <summary>
    /// Nullable and set by neither constructor.
    /// </summary>
    [Description("Category Enum value for CaseDesigner")]
    public int? EnumValue { get; set; }

    [Description("Used for sync")]
    public long? LastModifiedStamp { get; set; }

    /// <summary>
    /// Self-reference: ParentCategoryId holds the key of another Category row, and both stay null
    /// for a top-level category.
    /// </summary>
    [Description("Optional Parent Category")]
    public virtual Category? ParentCategory { get; set; }

    [Description("Foreign key for Category.ParentCategory --> Category. ")]
    public int? ParentCategoryId { get; set; }

}
