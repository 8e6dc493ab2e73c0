/*
 * Reads template definitions from the application database and manages per-template overrides in
 * the user database. Template reads are no-tracking queries, either ordered by Sort or filtered by
 * Id, and are projected into models or display items. Overrides are keyed by TemplateId: they can
 * be checked, read, upserted from a case designer file and bulk-deleted. Each method gets a new
 * context from a factory.
 */
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using MILAVEX.CaseDesigner.Models;
using Template = MILAVEX.CaseDesigner.Models.Template;

namespace MILAVEX.CaseDesigner.Core.DataServices
{
    internal class TemplateDataService : ITemplateDataService
    {
        private readonly Func<CaseDesignerModel> _appContext;
        private readonly Func<UserDataModel> _userContext;

        public TemplateDataService(Func<CaseDesignerModel> appContext, Func<UserDataModel> userContext)
        {
            _appContext = appContext;
            _userContext = userContext;
        }

        /// <summary>
        /// Returns null when no template has this id, and SingleOrDefaultAsync throws if more than
        /// one matches.
        /// </summary>
        public Task<Template> GetAsync(int id)
        {
            return _appContext.Invoke().Templates
                .AsNoTracking()
                .Where(t => t.Id.Equals(id))
                .Select(t => t.ToModel())
                .SingleOrDefaultAsync();
        }

        public Task<List<TemplateDisplayItem>> GetAllForDisplayAsync()
        {
            // Templates whose thumbnail content is null get the NoImageCameraIcon48 fallback
            // image, and the list follows the Sort column.
            return  _appContext.Invoke().Templates
                .AsNoTracking()
                .OrderBy(x => x.Sort)
                .Select(t => new TemplateDisplayItem
                {
                    Description = t.Description,
                    Id = t.Id,
                    Name = t.Name,
                    Thumbnail = t.Thumb.Content ?? FallBackImages.NoImageCameraIcon48,
                    AdminOnly = t.AdminOnly
                })
                .ToListAsync();
        }

        public Task<List<Template>> GetAllAsync()
        {
            return _appContext.Invoke().Templates
                .AsNoTracking()
                .OrderBy(x => x.Sort)
                .Select(t => t.ToModel())
                .ToListAsync();
        }

        /// <summary>
        /// Yields only the raw Menu string, or null when no template has this id.
        /// </summary>
        public Task<string> GetMenuJsonByTemplateIdAsync(int id)
        {
            return _appContext.Invoke().Templates
                .AsNoTracking()
                .Where(t => t.Id.Equals(id))
                .Select(t => t.Menu)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// This synchronous check runs the query at once and is true when at least one override row
        /// exists for the template.
        /// </summary>
        public bool HasTemplateOverride(int templateId)
        {
            return _userContext.Invoke().TemplateOverrides.Any(x => x.TemplateId == templateId);
        }

        public async Task<TemplateOverride> GetTemplateOverrideAsync(int templateId)
        {
            UserDataModel userCtx = _userContext.Invoke();
            try
            {
                // Returns null when no override exists for the template; otherwise the first
                // matching row is converted to the model.
                var entity = await userCtx.TemplateOverrides.FirstOrDefaultAsync(x => x.TemplateId == templateId);
                return entity?.ToModel();
            }
            finally
            {
                if (userCtx is not null)
                    await userCtx.DisposeAsync();
            }
        }

        public async Task<TemplateOverride> SaveTemplateOverrideAsync(ICaseDesignerFile caseDesignerFile)
        {
            UserDataModel userCtx = _userContext.Invoke();
            try
            {
                var templateId = caseDesignerFile.Document.TemplateId;
                // The result is built up front with Id 0. It is returned unchanged when nothing is
                // saved or an exception is swallowed below, and with the stored Id otherwise.
                var result = new TemplateOverride(0, templateId, caseDesignerFile);
                try
                {
                    var userTemplateOverrideEntity =
                        await userCtx.TemplateOverrides.FirstOrDefaultAsync(x => x.TemplateId == templateId);

                    if (userTemplateOverrideEntity is not null)
                    {
                        // An existing row keeps its Id and TemplateId, and only its Document is
                        // replaced with the one converted from the file.
                        Data.Entities.TemplateOverride tempOverride = caseDesignerFile.ToTemplateOverrideEntity();
                        userTemplateOverrideEntity.Document = tempOverride.Document;
                        userCtx.Update(userTemplateOverrideEntity);
                    }
                    else
                    {
                        // No row exists yet for this TemplateId, so the converted entity is
                        // inserted and its Id is read after the save.
                        userTemplateOverrideEntity = caseDesignerFile.ToTemplateOverrideEntity();
                        await userCtx.AddAsync(userTemplateOverrideEntity);
                    }

                    // SaveChangesAsync returns the number of rows written. Only a positive count
                    // copies the entity Id into the returned record through a with expression.
                    if (await userCtx.SaveChangesAsync() > 0)
                    {
                        return result with { Id = userTemplateOverrideEntity.Id };
                    }
                }
                catch (Exception ex)
                {
                    // do nothing but return result
                }

                return result;
            }
            finally
            {
                if (userCtx is not null)
                    await userCtx.DisposeAsync();
            }
        }

        public async Task<bool> RemoveTemplateOverrideAsync(int templateId)
        {
            // ExecuteDeleteAsync runs one DELETE in the database without loading or tracking the
            // rows and returns how many were removed. True means at least one override existed.
            var entitiesDeletes = await _userContext.Invoke().TemplateOverrides
                .Where(x => x.TemplateId == templateId)
                .ExecuteDeleteAsync(); 


            return entitiesDeletes > 0;
        }
    }
}
