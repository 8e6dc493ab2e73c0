/*
 * Reads categories from the database as detached model objects, taking a context from the injected
 * factory for each query and projecting each row through ToModel. Top-level categories are rows
 * with no parent, subcategories are matched by parent id, and an enum value is searched for only
 * among top-level rows or only among child rows.
 */
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Data.Context;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
    class CategoryDataService : ICategoryDataService
    {
        /// <summary>
        /// Factory called once per query; each method works on whatever context it returns.
        /// </summary>
        private readonly Func<CaseDesignerModel> _appContext;

        public CategoryDataService(Func<CaseDesignerModel> appContext)
        {
            _appContext = appContext;
        }

        public Task<List<Category>> GetAllCategories()
        {
            // Only this query orders its rows, by Sort; the other list queries apply no ordering.
            return _appContext().Categories.OrderBy(c => c.Sort).AsNoTracking().Select(c => c.ToModel()).ToListAsync();
        }

        public Task<List<Category>> GetMainCategories()
        {
            return _appContext().Categories.AsNoTracking().Where(c => (c.ParentCategoryId == null)).Select(c => c.ToModel()).ToListAsync();
        }

        public Task<List<Category>> GetSubCategories(int categoryId)
        {
            return _appContext().Categories.AsNoTracking().Where(c => (c.ParentCategoryId == categoryId)).Select(c => c.ToModel()).ToListAsync();
        }

        public async Task<Category?> GetByCategoryType(ComponentCategory category)
        {
            // SingleOrDefaultAsync throws if more than one top-level row carries the same
            // EnumValue; rows with a null EnumValue never match.
            var dbCategory = await _appContext().Categories.AsNoTracking()
                .SingleOrDefaultAsync(c => c.EnumValue.HasValue && c.EnumValue.Value == (int)category && (c.ParentCategoryId == null ));
            
            return dbCategory.ToModel();
        }
        public async Task<Category?> GetBySubCategoryType(ComponentSubCategory category)
        {
            var dbCategory = await _appContext().Categories.AsNoTracking()
                .SingleOrDefaultAsync(c => c.EnumValue.HasValue && c.EnumValue.Value == (int)category && (c.ParentCategoryId != null));

            return dbCategory.ToModel();
        }


        /// <summary>
        /// Synchronous lookup by primary key; SingleOrDefault gives null when no row has the id.
        /// </summary>
        public Category? GetById(int categoryId)
        {
            var dbCategory = _appContext().Categories.AsNoTracking()
                .SingleOrDefault(c => c.Id == categoryId);

            return dbCategory.ToModel();
        }
    }
}
