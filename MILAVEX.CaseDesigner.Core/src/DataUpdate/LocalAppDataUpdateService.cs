/*
 * Pulls incremental changes from the parts server into the local database inside one transaction.
 * UpdateLocalAppData opens the transaction on the shared context and authorizes the API client. It
 * then runs the category, binary, component, template and report steps in that order. Each step
 * reads its table's highest LastModifiedStamp, requests records from the API by that stamp,
 * upserts them by Id and saves. An exception from any step reaches the single catch, which rolls
 * back all steps saved so far together and returns false; only a run without exceptions commits.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Core.ApiClient;
using Prism.Logging;
using MILAVEX.CaseDesigner.Data.Context;

namespace MILAVEX.CaseDesigner.Core.DataUpdate
{
    internal class LocalAppDataUpdateService : ILocalAppDataUpdateService
    {
        private readonly IApiClient _apiClient;
        /// <summary>
        /// One context shared by all steps, so every SaveChangesAsync runs inside the transaction
        /// opened on it and is undone together on rollback.
        /// </summary>
        private readonly CaseDesignerModel _caseDesignerDbContext;
        private readonly IMapper _mapper;
        protected readonly ILogger _logger;

        public LocalAppDataUpdateService(IApiClient apiClient, CaseDesignerModel caseDesignerDbContext, IMapper mapper, ILogger logger)
        {
            _apiClient = apiClient;
            _caseDesignerDbContext = caseDesignerDbContext;
            _mapper = mapper;
            _logger = logger;
        }
        protected IApiClient ApiClient { get { return _apiClient; } }
        /// <summary>
        /// It writes nothing to the logger; it only forwards the message to the callback when one
        /// was supplied, so a null callback is allowed.
        /// </summary>
        protected static void LogAndCallback( string message, Action<string> loadStatusMessageCallback )
        {
            if (loadStatusMessageCallback != null)
            {
                loadStatusMessageCallback( message );
            }
        }

        /// <summary>
        /// Returns true when the update committed, false when it was rolled back.
        /// </summary>
        public virtual async Task<bool> UpdateLocalAppData(Action<string> loadStatusMessageCallback = null)
        {
           
            try
            {
                // Wrap all operations in a single transaction
                _logger.Log("Updating parts...");
                // Must come before the steps, so that their SaveChangesAsync calls write inside
                // this transaction instead of committing on their own.
                await _caseDesignerDbContext.Database.BeginTransactionAsync();

                LogAndCallback("Connecting to parts server...", loadStatusMessageCallback);
                // Authorization happens inside the try, so a failure here also rolls back and
                // returns false.
                await ApiClient.EnsureAuthorizedWithApiKey();

                LogAndCallback("Updating parts categories...", loadStatusMessageCallback);
                // Steps run strictly one after another on the same context, and each saves before
                // the next starts.
                await AddOrUpdateCategoriesAsync();

                LogAndCallback("Updating parts binaries...", loadStatusMessageCallback);
                await AddOrUpdateBinariesAsync();

                LogAndCallback("Updating parts components...", loadStatusMessageCallback);
                await AddOrUpdateComponentsAsync();

                LogAndCallback("Updating parts templates...", loadStatusMessageCallback);
                await AddOrUpdateTemplatesAsync();

                LogAndCallback("Updating parts reports...", loadStatusMessageCallback);
                await AddOrUpdateReportsAsync();

                LogAndCallback("Finalizing parts update...", loadStatusMessageCallback);
                // Reached only when every step succeeded; the changes saved by the steps become
                // permanent here.
                await _caseDesignerDbContext.Database.CommitTransactionAsync();
                _logger.Log("UpdateLocalAppData completed successfully.");
            }
            catch (Exception ex)
            {
                _logger.Log("Error in UpdateLocalAppData with error " + ex.Message);
                // Roll back the transaction in case of error
                await _caseDesignerDbContext.Database.RollbackTransactionAsync();
                return false;
            }
                
            return true;
        }

        private async Task AddOrUpdateCategoriesAsync()
        {
            // Max skips rows whose stamp is null; an empty table or all-null stamps give null,
            // which is replaced by 0. Example: stamps 5, 12 and null give 12, and 12 is what the
            // API receives.
            var maxLastModifiedStamp = _caseDesignerDbContext.Categories.Max(e => e.LastModifiedStamp) ?? 0;
            var apiCategories = await _apiClient.GetUpdatedCategoriesAsync(maxLastModifiedStamp);

            // Records are processed by ascending ParentCategoryId, then by LastModifiedStamp
            // within the same parent.
            foreach (var apiCategory in apiCategories.OrderBy(x => x.ParentCategoryId).ThenBy(x => x.LastModifiedStamp))
            {
                var updatedEntity = _mapper.Map<MILAVEX.CaseDesigner.Data.Entities.Category>(apiCategory);

                // FindAsync returns an entity this context already tracks or queries the database
                // by key; a hit is overwritten in place, a miss is added as a new row.
                var existingCategory = await _caseDesignerDbContext.Categories.FindAsync(apiCategory.Id);
                if (existingCategory != null)
                {
                    // Update existing entity's values
                    _caseDesignerDbContext.Entry(existingCategory).CurrentValues.SetValues(updatedEntity);
                }
                else
                {
                    // Add new entity to the context
                    await _caseDesignerDbContext.AddAsync(updatedEntity);
                }
            }

            // One save covers all categories of this run; unlike the later steps, a failure here
            // propagates without being wrapped.
            await _caseDesignerDbContext.SaveChangesAsync();
        }

        private async Task AddOrUpdateBinariesAsync()
        {
            var maxLastModifiedStamp = _caseDesignerDbContext.Binaries.Max(e => e.LastModifiedStamp) ?? 0;
            // Only ids arrive here; each binary is fetched separately inside the loop, one API
            // call per id.
            var apiBinaries = await _apiClient.GetUpdatedBinaryIdsAsync(maxLastModifiedStamp);
            var action = string.Empty;
            // Declared outside the loop so the catch can name the last item mapped; before the
            // first mapping its Id is the default of a new entity.
            var updatedEntity = new MILAVEX.CaseDesigner.Data.Entities.Binary();
            try
            {
                foreach (var apiBinaryId in apiBinaries)
                {
                    var apiBinary = await _apiClient.GetBinaryByIdAsync(apiBinaryId);
                    if (apiBinary == null)
                    {
                        // A missing binary fails the step, so the whole update is rolled back and
                        // tried again in full on the next run.
                        throw new InvalidOperationException($"The server returned no binary for id {apiBinaryId}.");

                    }
                    updatedEntity = _mapper.Map<MILAVEX.CaseDesigner.Data.Entities.Binary>(apiBinary);

                    // Looked up by the id on the fetched binary, not by the id from the list.
                    var existingBinary = await _caseDesignerDbContext.Binaries.FindAsync(apiBinary.Id);
                    if (existingBinary != null)
                    {
                        action = "updating";

                        // Update existing entity's values
                        _caseDesignerDbContext.Entry(existingBinary).CurrentValues.SetValues(updatedEntity);
                    }
                    else
                    {
                        action = "adding";
                        // Add new entity to the context
                        await _caseDesignerDbContext.AddAsync(updatedEntity);
                    }
                }
                // Nothing is written until every listed binary has been fetched and mapped.
                await _caseDesignerDbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
               // Wraps every failure, including the missing-binary case, with the last action and
               // Id. For a failure in SaveChangesAsync these belong to the last binary in the
               // list; for a missing binary they belong to the one before it, or are empty and
               // default on the first id.
               throw new ApplicationException($"Error in AddOrUpdateBinariesAsync for {action} Binary {updatedEntity.Id} with error {ex}");
            }
        }

        private async Task AddOrUpdateComponentsAsync()
        {
            var maxLastModifiedStamp = _caseDesignerDbContext.Components.Max(e => e.LastModifiedStamp) ?? 0;
            var apiComponents = await _apiClient.GetUpdatedComponentsAsync(maxLastModifiedStamp);
            var action = string.Empty;
            var updatedEntity = new MILAVEX.CaseDesigner.Data.Entities.Component();
            try
            {
                // Components are processed in ascending LastModifiedStamp order; templates and
                // reports below keep the order the API returned.
                foreach (var apiComponent in apiComponents.OrderBy(x => x.LastModifiedStamp))
                {
                    updatedEntity = _mapper.Map<MILAVEX.CaseDesigner.Data.Entities.Component>(apiComponent);
                    var existingComponent = await _caseDesignerDbContext.Components.FindAsync(apiComponent.Id);
                    if (existingComponent != null)
                    {
                        action = "updating";

                        // Update existing entity's values
                        _caseDesignerDbContext.Entry(existingComponent).CurrentValues.SetValues(updatedEntity);
                    }
                    else
                    {
                        action = "adding";
                        // Add new entity to the context
                        await _caseDesignerDbContext.AddAsync(updatedEntity);
                    }
                }
                // All components are written in one save, so a failure here is reported with the
                // action and Id of the last component in the loop.
                await _caseDesignerDbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                // The full exception text, not just its message, is embedded, so the outer
                // handler, which logs only this wrapper's message, still records the inner
                // details.
                throw new ApplicationException($"Error in AddOrUpdateComponentsAsync while {action} Component {updatedEntity.Id} with error {ex}");
            }
        }

        private async Task AddOrUpdateTemplatesAsync()
        {
            var maxLastModifiedStamp = _caseDesignerDbContext.Templates.Max(e => e.LastModifiedStamp) ?? 0;
            // With no local templates, or none with a stamp, the stamp sent is 0.
            var apiTemplates = await _apiClient.GetUpdatedTemplatesAsync(maxLastModifiedStamp);
            var action = string.Empty;
            var templateEntity = new MILAVEX.CaseDesigner.Data.Entities.Template();
            try
            {
                foreach (var apiTemplate in apiTemplates)
                {
                    templateEntity = _mapper.Map<MILAVEX.CaseDesigner.Data.Entities.Template>(apiTemplate);

                    // Same upsert as the other steps: an existing row keyed by the same Id is
                    // overwritten, otherwise the mapped entity is added.
                    var existingTemplate = await _caseDesignerDbContext.Templates.FindAsync(apiTemplate.Id);
                    if (existingTemplate != null)
                    {
                        action = "updating";
                        // Update existing entity's values
                        _caseDesignerDbContext.Entry(existingTemplate).CurrentValues.SetValues(templateEntity);
                    }
                    else
                    {
                        action = "adding";
                        // Add new entity to the context
                        await _caseDesignerDbContext.AddAsync(templateEntity);
                    }
                }
                await _caseDesignerDbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Error in AddOrUpdateTemplatesAsync while {action} Template {templateEntity.Id} with error {ex}");
            }
        }

        private async Task AddOrUpdateReportsAsync()
        {
            // Reports are the last step, so a failure here still rolls back the categories,
            // binaries, components and templates saved earlier in the same run.
            var maxLastModifiedStamp = _caseDesignerDbContext.Reports.Max(e => e.LastModifiedStamp) ?? 0;
            var apiReports = await _apiClient.GetUpdatedReportsAsync(maxLastModifiedStamp);
            var action = string.Empty;
            var reportEntity = new MILAVEX.CaseDesigner.Data.Entities.Report();
            try
            {
                foreach (var apiReport in apiReports)
                {
                    reportEntity = _mapper.Map<MILAVEX.CaseDesigner.Data.Entities.Report>(apiReport);

                    var existingReport = await _caseDesignerDbContext.Reports.FindAsync(apiReport.Id);
                    if (existingReport != null)
                    {
                        action = "updating";
                        // Update existing entity's values
                        _caseDesignerDbContext.Entry(existingReport).CurrentValues.SetValues(reportEntity);
                    }
                    else
                    {
                        action = "adding";
                        // Add new entity to the context
                        await _caseDesignerDbContext.AddAsync(reportEntity);
                    }
                }
                // A failure in this save names the last report mapped, whichever row caused it.
                await _caseDesignerDbContext.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw new ApplicationException($"Error in AddOrUpdateReportsAsync while {action} Report {reportEntity.Id} with error {ex}");
            }
        }
    }
}
