using System.Collections.Generic;
using System.Threading.Tasks;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.DataServices;

/// <summary>
/// Describes a service for working with component categories
/// </summary>
public interface ICategoryDataService
{
    /// <summary>
    /// Gets the existing categories
    /// </summary>
    Task<List<Category>?> GetAllCategories();

    /// <summary>
    /// Gets the main categories
    /// </summary>
    Task<List<Category>?> GetMainCategories();

    /// <summary>
    /// Gets the sub categories
    /// </summary>
    /// <param name="categoryId">The id of the parent category</param>
    Task<List<Category>?> GetSubCategories(int categoryId);

    /// <summary>
    /// Gets a category by its generic enum value
    /// </summary>
    /// <param name="category">The enum type</param>
    Task<Category?> GetByCategoryType(ComponentCategory category);

    /// <summary>
    /// Gets a sub category by its generic enum value
    /// </summary>
    /// <param name="category">The enum type</param>
    Task<Category?> GetBySubCategoryType(ComponentSubCategory category);
        

    /// <summary>
    /// Gets a category by its id
    /// </summary>
    /// <param name="categoryId">The id of the category</param>
    Category? GetById(int categoryId);
}
