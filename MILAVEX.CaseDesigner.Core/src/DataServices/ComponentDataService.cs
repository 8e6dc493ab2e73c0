/*
 * Serves component data to the rest of the program by merging components from the application
 * database, the per-user database and components imported with a case. Lookups go through
 * GetAsyncLocal, which tries the in-memory cache first, then GetFromDatabaseAsync, then the
 * external cache. A database load adds the fastener component, and for non-user components also
 * the default price and the user's property overrides. Every save or delete of user data writes to
 * the user database and then calls UpdateComponentInCache for that component, so later lookups
 * rebuild it. The constructor runs the user-data migrations once per instance, before any lookup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Core.Calculation;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;
using MILAVEX.CaseDesigner.Models;
using Prism.Ioc;
using Component = MILAVEX.CaseDesigner.Data.Entities.Component;
using Binary = MILAVEX.CaseDesigner.Models.Binary;
using ComponentPropertyOverrides = MILAVEX.CaseDesigner.Data.Entities.ComponentPropertyOverrides;

namespace MILAVEX.CaseDesigner.Core.DataServices;

internal class ComponentDataService : ComponentDataServiceBase, IComponentDataService
{
    #region Private Fields

    private readonly Func<CaseDesignerModel> _appDbContext;
    private readonly Func<UserDataModel> _userDbContext;
    private readonly IMapper _mapper;
    private readonly ICategoryDataService _categoryDataService;

    /// <summary>
    /// Components keyed by ComponentId, filled by InitilizeComponentCache and by lookups. Hits are
    /// returned as `with { }` copies.
    /// </summary>
    private readonly ConcurrentDictionary<string, Models.Component> _componentCache = new();
    /// <summary>
    /// Components that came with an imported case and have no entry in _componentCache. Filled only
    /// by AddExternalComponentAndBinaries.
    /// </summary>
    private readonly ConcurrentDictionary<string, Models.Component> _externalComponentCache = new();
    /// <summary>
    /// Raw 3D asset bytes for the external components, keyed by the binary id, which equals the
    /// matching component's ComponentId.
    /// </summary>
    private readonly ConcurrentDictionary<string, Byte[]> _externalBinaryCache = new();

    private readonly DxfGenerationSettings? _dxfSettings;
    private readonly GeneralSettings? _generalSettings;
    /// <summary>
    /// Set by InitilizeComponentCache so that later calls skip the full reload unless it is forced.
    /// </summary>
    private bool _componentCacheInitialized;
    private bool _userDataMigrationExecuted;

    #endregion

    #region Init

    public ComponentDataService(IMapper mapper, Func<CaseDesignerModel> appDbContext, Func<UserDataModel> userDbContext, ICategoryDataService categoryDataService, IApplicationContextService applicationContextService, IEnumerable<ISettings> settings) : base(applicationContextService, appDbContext)
    {
        _appDbContext = appDbContext;
        _mapper = mapper;
        _userDbContext = userDbContext;
        _categoryDataService = categoryDataService;
        // Either settings object can be missing. Later code then gets null through `?.`: layer ids
        // and names resolve to null, and FilterList falls back to filtering by sales region.
        _dxfSettings = settings.OfType<DxfGenerationSettings>().FirstOrDefault();
        _generalSettings = settings.OfType<GeneralSettings>().FirstOrDefault();

        // Runs synchronously in the constructor, so overrides stored in old formats are rewritten
        // before any override is read.
        ExecuteUserDataMigrations();
    }

    #endregion

    #region Interface Members

    public Task<Models.Component?> GetAsync(string componentId)
    {
        // Fails fast on a null id, because the cache and the database queries key on it.
        ArgumentNullException.ThrowIfNull(componentId);
        return GetAsyncLocal(componentId);
    }

    public async Task<List<Models.Component>> GetAllWithThumbAsync()
    {
        // Loads the cache on first use only. Later calls return the cached state.
        await InitilizeComponentCache();

        // Without a license the user is treated as a non-admin, so only active components are
        // returned. Admins also get inactive ones.
        var isAdmin = _applicationContextService.License?.IsAdmin ?? false;
        List<Models.Component> result = [];

        result.AddRange(_componentCache.Keys.Select(x => _componentCache[x]).Where(x => x.Active || isAdmin).OrderByCategoriesAndCode());
        return result;
    }

    public async Task<List<Models.Component>> GetByCategoriesAsync(IList<ComponentCategory> categories, IList<ComponentSubCategory>? subCategories = null, Boolean applyShowInListFilter = true)
    {
        // With no usable categories and no usable subcategories there is nothing to match, so the
        // cache is not loaded.
        if (categories.IsNotUsable() && subCategories.IsNotUsable())
        {
            return [];
        }

        await InitilizeComponentCache();

        // Keeps only active components that have a 3D asset, then keeps those in the requested
        // categories or subcategories.
        var filtered = _componentCache.Values.Where(x => x.Active).Where(x => x.HasAsset3D).FilterOnCategories(categories, subCategories).ToList();
        // The selection-list visibility filter applies only to database components. External
        // components are added afterwards without it.
        if (applyShowInListFilter) { filtered = FilterList(filtered); }

        // External components skip the Active, HasAsset3D and visibility checks and only have to
        // match the categories.
        var external = _externalComponentCache.Values.FilterOnCategories(categories, subCategories);
        if (external != null && external.Any()) { filtered.AddRange(external); }

        List<Models.Component> result = [];
        result.AddRange(filtered.OrderByCategoriesAndCode());
        return result;
    }

    /// <summary>
    /// Returns the normal category list, plus the components named in requiredComponentIds. Those
    /// skip the active, asset and visibility filters but must still match the categories.
    /// </summary>
    public async Task<List<Models.Component>> GetByCategoriesAsync(IList<ComponentCategory> categories, IList<ComponentSubCategory> subCategories, IList<String> requiredComponentIds)
    {
        var result = await GetByCategoriesAsync(categories, subCategories);

        List<Models.Component> requiredComponents = [];
        foreach (var componentId in requiredComponentIds)
        {
            // Skips empty ids and ids already in the list, so no component appears twice.
            if (componentId.IsNotUsable() || result.Any(x => x.ComponentId == componentId))
            {
                continue;
            }

            var component = await GetAsyncLocal(componentId);
            if (component is not null)
            {
                requiredComponents.Add(component);
            }
        }

        List<Models.Component> filteredRequiredComponents = [];
        // A required component that falls outside the requested categories is dropped here.
        filteredRequiredComponents.AddRange(requiredComponents.FilterOnCategories(categories, subCategories));
        requiredComponents = filteredRequiredComponents;

        // The list is sorted again only when something was added, so that the added items sit in
        // category and code order.
        if (requiredComponents.Count != 0)
        {
            result.AddRange(requiredComponents);

            List<Models.Component> result2 = [];
            result2.AddRange(result.OrderByCategoriesAndCode());
            result = result2;
        }

        return result;
    }

    public async Task<Binary?> GetAsset3DAsync(string componentId)
    {
        ArgumentNullException.ThrowIfNull(componentId);

        await using var ctx = _appDbContext();
        // Looks up the asset in the application database first. AsNoTracking is used because the
        // entity is only converted to a model.
        var binary = (await ctx.Components.Include(c => c.Asset3D).AsNoTracking().SingleOrDefaultAsync(x => x.ComponentId == componentId))?.Asset3D?.ToModel();
        if (binary == null)
        {
            await using var userCtx = _userDbContext();
            // Falls back to the user database. This covers user components, whose assets are
            // stored as user binaries.
            binary = (await userCtx.UserComponent.Include(c => c.Asset3D).AsNoTracking().SingleOrDefaultAsync(x => x.ComponentId == componentId))?.Asset3D?.ToModel();
        }
        // Tries the external binary cache last. The result is null when none of the three sources
        // has the asset.
        return binary ?? GetExternalComponentBinary(componentId);
    }

    public Boolean CodeExists(String code)
    {
        // Looks only at the in-memory cache, so the answer covers whatever components have been
        // loaded so far.
        return _componentCache.Values.Where(x => x.Code == code).Any();
    }

    public Boolean IsReferencedFastenerComponent(String componentId)
    {
        // True when any cached component uses this id as its fastener. An empty or unusable id
        // always gives false.
        return !componentId.IsNotUsable() && _componentCache.Values.Where(x => x.FastenerComponent?.ComponentId == componentId).Any();
    }

    /// <summary>
    /// Stores only the values that differ from the defaults. Returns the number of rows saved, with
    /// 0 meaning nothing was written or the save failed. On success the component is rebuilt in the
    /// cache.
    /// </summary>
    public async Task<Int32> SaveComponentPropertyOverridesAsync(Models.ComponentPropertyOverrides newOverrides)
    {
        if (newOverrides.ComponentId == null)
        {
            return 0;
        }

        // A fastener code that matches no cached fastener component is cleared, so it is never
        // stored.
        newOverrides.FastenerCode = IsValidFastenerCode(newOverrides.FastenerCode) ? newOverrides.FastenerCode : null;
        // A null entity means "no overrides", so an existing row is deleted below instead of being
        // updated.
        var newOverridesEntity = newOverrides.AnyValuesSet() ? _mapper.Map<ComponentPropertyOverrides>(newOverrides) : null;

        // Fetch overrides
        var existingOverrides = await GetComponentPropertyOverridesAsync(newOverrides.ComponentId);

        if (newOverridesEntity is not null)
        {
            // Copies the existing row id onto the new entity so the equality check below is not
            // affected by the id alone.
            newOverridesEntity.Id = existingOverrides != null ? existingOverrides.Id : 0;
        }

        // Do nothing if new overrides are the same as existing ones
        if (ComponentPropertyOverrides.Equals(existingOverrides, newOverridesEntity))
        {
            return 0;
        }

        await using var userCtx = _userDbContext();
        var existingOverridesId = existingOverrides?.Id;
        // Three outcomes: delete the row when no values remain, update it in place, or insert a
        // new row when none existed.
        if (existingOverrides != null)
        {
            // ExecuteDeleteAsync runs at once and bypasses the change tracker. SaveChangesAsync
            // below then finds nothing to save and returns 0 for a deletion.
            if (newOverridesEntity == null) { await userCtx.ComponentPropertyOverrides.Where(x => x.Id == existingOverridesId).ExecuteDeleteAsync(); }
            else
            {
                newOverridesEntity.Id = existingOverrides.Id;
                userCtx.ComponentPropertyOverrides.Update(newOverridesEntity);
            }
        }
        else if (newOverridesEntity != null) { await userCtx.AddAsync(newOverridesEntity); }

        try
        {
            var changes = await userCtx.SaveChangesAsync();
            // Runs only after a successful save, so the cached component picks up the new
            // overrides.
            await UpdateComponentInCache(newOverrides.ComponentId);
            return changes;
        }
        catch (Exception)
        {
            // Any exception from saving or rebuilding the cache is reported as 0 changes.
            return 0;
        }
    }

    /// <summary>
    /// Inserts or updates a user component. Returns the component rebuilt in the cache, or null
    /// when no row was saved.
    /// </summary>
    public async Task<Models.Component?> SaveUserComponentAsync(Models.Component newUserComponent)
    {
        await using var userCtx = _userDbContext();

        var userComponentEntity = _mapper.Map<UserComponent>(newUserComponent);
        // Unset custom values are stored as 0. For example, a null CustomMachiningTime becomes
        // MachiningTime 0.
        userComponentEntity.BasePriceSurcharge = newUserComponent.CustomBasePriceSurcharge.GetValueOrDefault();
        userComponentEntity.MachiningTime = newUserComponent.CustomMachiningTime.GetValueOrDefault();
        userComponentEntity.AssemblyTime = newUserComponent.CustomAssemblyTime.GetValueOrDefault();
        userComponentEntity.FastenerCode = newUserComponent.FastenerCode;
        // Id 0 marks a component that is not yet in the database, so it is added. Any other id
        // updates the existing row.
        if (userComponentEntity.Id == 0) { await userCtx.AddAsync(userComponentEntity).ConfigureAwait(false); }
        else { userCtx.Update(userComponentEntity); }

        if (await userCtx.SaveChangesAsync() == 0) { return null; }

        // A saved component may have replaced its thumbnail or asset, so user binaries that are no
        // longer referenced are deleted.
        await RemoveUnusedUserBinaries();

        return await UpdateComponentInCache(userComponentEntity.ComponentId);
    }

    public async Task<Boolean> RemoveUserComponentAsync(String componentId)
    {
        await using var userCtx = _userDbContext();
        // The delete runs directly in the database. A count of zero means no user component had
        // this id, and nothing else is changed.
        if (await userCtx.UserComponent.Where(x => x.ComponentId == componentId).ExecuteDeleteAsync() <= 0)
        {
            return false;
        }

        await RemoveUnusedUserBinaries();

        // Drops the deleted component from the cache. The re-lookup then finds whatever component
        // still has this id, or nothing.
        await UpdateComponentInCache(componentId);
        return true;
    }

    /// <summary>
    /// Rebuilds the cache from every licensed application component plus every user component. With
    /// forceInitialization false, a second call returns at once. The result is always true.
    /// </summary>
    public async Task<Boolean> InitilizeComponentCache(Boolean forceInitialization = false)
    {
        if (_componentCacheInitialized && !forceInitialization) { return true; }
        _componentCache.Clear();

        var componentIds = GetAllComponentIds();
        foreach (var componentId in componentIds)
        {
            var component = await GetFromDatabaseAsync(componentId);
            // TryAdd keeps the first entry when an id appears twice, for example in both
            // databases.
            if (component is not null) { _componentCache.TryAdd(componentId, component); }
        }

        _componentCacheInitialized = true;
        return true;
    }

    public async Task<Models.Component?> UpdateComponentInCache(String componentId)
    {
        // Removing the entry first makes GetAsyncLocal miss the cache, load the component again
        // from the databases and put it back.
        _componentCache.TryRemove(componentId, out _);
        return await GetAsyncLocal(componentId);
    }

    public List<ExportableComponent> GetAllExportableComponents()
    {
        // Applies Reduce with a predicate matching reference profiles whose code ends in "-R",
        // then sorts the components by code for export.
        var source = _componentCache.Values.Reduce(x => x.SubCategoryType == ComponentSubCategory.ReferenceProfile && x.Code.EndsWith("-R")).OrderBy(x => x.Code).ToList();
        List<ExportableComponent> exportableComponents = [];
        foreach (var component in source)
        {
            // Converts stored layer ids to layer names for export. A missing surcharge, or one
            // that is zero or negative, is exported as 0. A custom fastener's code takes
            // precedence over the default one.
            exportableComponents.Add(new ExportableComponent
            {
                Code = component.Code,
                ComponentId = component.ComponentId,
                Description = component.Description,
                Price = component.BasePrice,
                PriceSurcharge = component.CustomBasePriceSurcharge > 0 ? component.CustomBasePriceSurcharge : 0,
                MachiningTime = component.MachiningTime,
                AssemblyTime = component.AssemblyTime,
                ShowInSelectionLists = component.ShowInSelectionLists,
                ExecuteDrillings = component.CustomExecuteDrillings,
                RoutingLayer = _dxfSettings?.DxfLayers.GetByIdOrDefault(component.CustomRoutingLayer)?.Name,
                ToolShapeLayer = _dxfSettings?.DxfLayers.GetByIdOrDefault(component.CustomToolShapeLayer)?.Name,
                DrillingLayer = _dxfSettings?.DxfLayers.GetByIdOrDefault(component.CustomDrillingLayer)?.Name,
                FastenerCode = component.CustomFastenerComponent?.Code ?? component.FastenerCode
            });
        }

        return exportableComponents;
    }

    /// <summary>
    /// Writes exported rows back. A user component with changed values is saved again as a user
    /// component, and every other row becomes property overrides. Returns the total of saved user
    /// components and saved override rows.
    /// </summary>
    public async Task<Int32> SaveExportableComponentsAsync(IEnumerable<ExportableComponent> exportableComponents)
    {
        int resultCount = 0;
        foreach (var item in exportableComponents)
        {
            // Unknown component ids are skipped. GetAsync also loads the component into the cache,
            // which ToUserPropertyOverrides relies on.
            var input = await GetAsync(item.ComponentId);
            if (input is null)
            {
                continue;
            }

            // Only user components can take this path. For them,
            // AnyExportableComponentPropertyChanged decides whether anything needs saving.
            var convertCustomComponentToUserComponent = input.IsUserComponent && await AnyExportableComponentPropertyChanged(item);
            if (convertCustomComponentToUserComponent)
            {
                input = await ToUserComponent(item);
                if (input is not null)
                {
                    // Save component as user component
                    if (await SaveUserComponentAsync(input) != null)
                    {
                        resultCount++;
                    }
                }
            }
            else
            {
                // Create or update component property overrides
                var newOverrides = ToUserPropertyOverrides(item);
                // SaveComponentPropertyOverridesAsync returns 0 when the overrides are unchanged,
                // so unchanged rows add nothing to the count.
                resultCount += await SaveComponentPropertyOverridesAsync(newOverrides);
            }
        }

        return resultCount;
    }

    /// <summary>
    /// Caches components and binaries that should not or must not be persisted in the database.
    /// </summary>
    /// <param name="externalBinaries">Binaries that should not persisted in the application database but are needed to display imported case results.</param>
    /// <param name="components">Components that are completly new for this installation or have a higher version than the existing component.</param>
    public void AddExternalComponentAndBinaries(IEnumerable<CaseComponent> components, IEnumerable<BinaryContent> externalBinaries)
    {
        // Each call replaces, rather than extends, the previous set of external components.
        ClearExternalCaches();
        foreach (var binary in externalBinaries)
        {
            // A component already in the main cache keeps its database version, and its external
            // binary is ignored.
            if (!_componentCache.ContainsKey(binary.Id))
            {
                // Pairs each binary with the component whose ComponentId equals the binary id.
                // Components without a matching binary are not cached.
                var caseComponent = components.FirstOrDefault(x => x.ComponentId == binary.Id);
                if (caseComponent != null)
                {
                    // Marks the component so callers can tell it apart from database components.
                    caseComponent.IsExternalComponent = true;
                    _externalComponentCache.TryAdd(caseComponent.ComponentId, caseComponent);
                    _externalBinaryCache.TryAdd(binary.Id, binary.Content);
                }
            }
        }
    }

    public void ClearExternalCaches()
    {
        _externalComponentCache.Clear();
        _externalBinaryCache.Clear();
    }

    #endregion

    #region Internal and Private Functions

    /// <summary>
    /// Returns a copy from the cache when one is present, so callers can change it without touching
    /// the cache. Otherwise it loads from the databases and caches the result, and finally falls
    /// back to the external cache.
    /// </summary>
    private async Task<Models.Component?> GetAsyncLocal(string componentId)
    {
        if (_componentCache.TryGetValue(componentId, out var result))
        {
            return result with { };
        }

        var component = await GetFromDatabaseAsync(componentId);
        if (component is not null)
        {
            // The component is cached under its own ComponentId, which can differ from the lookup
            // key, because the database queries also match by code.
            _componentCache.TryAdd(component.ComponentId, component);
            return component;
        }

        if (_externalComponentCache.TryGetValue(componentId, out var externalComponent))
        {
            // External components are returned as copies as well, so the external cache keeps its
            // imported values.
            return externalComponent with { };
        }
        return null;
    }

    private async Task<Models.Component?> GetFromDatabaseAsync(string componentId)
    {
        await using var ctx = _appDbContext();
        // The application database is searched first. The user database is searched only when the
        // application database has no match.
        var component = await GetLocalComponentAsync(componentId) ?? await GetUserComponentAsync(componentId);
        if (component is null)
        {
            return null;
        }

        // Loads the fastener through the same path. The fastener is itself amended with its own
        // fastener, price and overrides.
        await AmendWithFastenerComponent(component);
        // User components already carry their own prices and custom values, so price and overrides
        // are not added to them.
        if (component.IsUserComponent)
        {
            return component;
        }

        await AmendWithDefaultBasePriceAsync(component);
        await AmendWithPropertyOverrides(component);
        return component;
    }

    /// <summary>
    /// Decides whether each component is shown in selection lists. A custom visibility value always
    /// wins. Otherwise, with region filtering on (also when settings are missing), only
    /// transactable components are shown, and with it off every component is shown.
    /// </summary>
    private List<Models.Component> FilterList(List<Models.Component> input)
    {
        List<Models.Component> result = [];
        var filterBySalesRegion = _generalSettings?.FilterBySalesRegionAvailability ?? true;
        foreach (var item in input)
        {
            // Check for custom visibility override
            if (item.CustomShowInSelectionLists.HasValue ? item.CustomShowInSelectionLists.Value : filterBySalesRegion ? item.IsTransactable : true)
            {
                result.Add(item);
            }
        }

        return result;
    }

    private Binary? GetExternalComponentBinary(String componentId)
    {
        // An id that is missing and an entry holding null bytes both give null.
        if (!_externalBinaryCache.TryGetValue(componentId, out var content) || content == null)
        {
            return null;
        }

        return new Binary(content, componentId);
    }

    private async Task AmendWithFastenerComponent(Models.Component input)
    {
        // Components without a usable fastener code keep FastenerComponent unchanged.
        if (input.FastenerCode.IsNotUsable()) { return; }
        input.FastenerComponent = await GetFromDatabaseAsync(input.FastenerCode);
    }

    private async Task AmendWithDefaultBasePriceAsync(Models.Component? component)
    {
        if (component == null)
        {
            return;
        }

        await using var userCtx = _userDbContext();
        // Looks up the price by the component's code in the user database's price table.
        var pricing = await userCtx.ComponentPrices.AsNoTracking().FirstOrDefaultAsync(x => x.Code == component.Code);
        if (pricing != null)
        {
            component.DefaultBasePrice = pricing.Price;
        }
        else if (component.SubCategoryType == ComponentSubCategory.ReferenceProfile)
        {
            // A reference profile with no price of its own falls back to its base code. For
            // example, "ABC-R" trims trailing 'R' characters and then trailing '-' characters to
            // give "ABC".
            pricing = await userCtx.ComponentPrices.AsNoTracking().FirstOrDefaultAsync(x => x.Code == component.Code.TrimEnd('R').TrimEnd('-'));
            if (pricing != null)
            {
                component.DefaultBasePrice = pricing.Price;
            }
        }

        var priceConversionRate = PriceCalculationSettings.UserPriceConversionRate;
        // The conversion rate is applied whether or not a price was found. For example, a price of
        // 10 with rate 1.2 becomes 12.
        component.DefaultBasePrice *= priceConversionRate;
    }

    private async Task AmendWithPropertyOverrides(Models.Component? component)
    {
        if (component == null)
        {
            return;
        }

        // Fetch overrides and map to Model
        var props = await GetComponentPropertyOverridesAsync(component.ComponentId);
        if (props != null)
        {
            var userOverrides = props.ToModel();
            // The override's fastener is resolved through the full database path, so it arrives
            // amended like any other component.
            var fastenerComponent = userOverrides.FastenerCode.IsUsable() ? await GetFromDatabaseAsync(userOverrides.FastenerCode!) : null;
            component.FillCustomPropertiesFromOverrides(userOverrides, fastenerComponent);
        }
    }

    private List<String> GetAllComponentIds()
    {
        List<string> result = [];

        using var ctx = _appDbContext();

        // AsEnumerable loads the component rows into memory so the license filter runs on the
        // client, then only their ids are kept.
        result.AddRange(ctx.Components.AsNoTracking().AsEnumerable().FilterOnLicensedCustomer(_applicationContextService.License).Select(x => x.ComponentId));
        using var userCtx = _userDbContext();
        // User component ids are added without the license filter.
        result.AddRange([.. userCtx.UserComponent.AsNoTracking().Select(x => x.ComponentId)]);
        return result;
    }

    private async Task RemoveUnusedUserBinaries()
    {
        await using var userCtx = _userDbContext();
        var usedBinaryIds = new List<Int32>();
        // Collects every binary id that a user component refers to as its 3D asset or its
        // thumbnail.
        usedBinaryIds.AddRange(userCtx.UserComponent.Select(u => u.Asset3DId).Where(x => x != null).Cast<Int32>());
        usedBinaryIds.AddRange(userCtx.UserComponent.Select(u => u.ThumbId).Where(x => x != null).Cast<Int32>());

        // Deletes every user binary not in that list. When no user component refers to a binary,
        // all user binaries are deleted.
        await userCtx.UserBinary.Where(t => usedBinaryIds.Contains(t.Id) == false).ExecuteDeleteAsync();
    }

    /// <summary>
    /// Resolved from the container on every access, so the current price settings are used each
    /// time a price is amended.
    /// </summary>
    private static PriceCalculationSettings PriceCalculationSettings => SettingsSetup.GetByTypeOrDefault<PriceCalculationSettings>(ContainerLocator.Container.Resolve<IEnumerable<ISettings>>());

    private async Task<ComponentPropertyOverrides?> GetComponentPropertyOverridesAsync(string componentId)
    {
        using var userCtx = _userDbContext();
        // Reads the single stored override row for a component id, without tracking, or returns
        // null when there is none.
        var props = await userCtx.ComponentPropertyOverrides.AsNoTracking().FirstOrDefaultAsync(x => x.ComponentId == componentId);
        return props;
    }

    private async Task<Models.Component?> GetLocalComponentAsync(String componentId)
    {
        await using var ctx = _appDbContext();
        // Matches on ComponentId or on Code, so callers may pass either one, for example a
        // fastener code.
        var component = (await ctx.Components.Include(c => c.Category).Include(c => c.SubCategory).Include(c => c.Thumb).Include(c => c.Asset3D).AsNoTracking().FirstOrDefaultAsync(x => x.ComponentId == componentId || x.Code == componentId))?.ToModel();
        if (component is null)
        {
            return null;
        }

        // Without a license every component counts as transactable.
        if (_applicationContextService.License == null)
        {
            component.IsTransactable = true;
            return component;
        }

        var isValidSalesRegion = Enum.TryParse(_applicationContextService.License.Customer.SalesRegion, out SalesRegion salesRegion);
        // If the region text cannot be parsed, salesRegion keeps the enum's default value. A
        // component is transactable when the region is Undefined or appears in the component's
        // SalesRegions.
        component.IsTransactable = salesRegion == SalesRegion.Undefined || component.SalesRegions.Contains(salesRegion);
        return component;
    }

    private async Task<Models.Component?> GetUserComponentAsync(String componentId)
    {
        await using var userCtx = _userDbContext();
        var component = await userCtx.UserComponent.Include(c => c.Thumb).Include(c => c.Asset3D).AsNoTracking().FirstOrDefaultAsync(x => x.ComponentId == componentId || x.Code == componentId);
        if (component == null)
        {
            return null;
        }

        // The user's categories are loaded because ToModel needs them to build the user component.
        var userCategories = await _categoryDataService.GetAllCategories();
        var result = component.ToModel(userCategories);
        return result;
    }

    private Boolean IsValidFastenerCode(String? code)
    {
        // Accepts a fastener given by id or by code, but only if a cached component with that id
        // or code is in the Fastener category. A null code is always rejected.
        return code != null && _componentCache.Values.Any(x => (x.ComponentId == code || x.Code == code) && x.CategoryType == ComponentCategory.Fastener);
    }

    private Models.ComponentPropertyOverrides ToUserPropertyOverrides(ExportableComponent item)
    {
        // Expects the component to be cached already. The dictionary indexer throws
        // KeyNotFoundException otherwise.
        var component = _componentCache[item.ComponentId];
        return new Models.ComponentPropertyOverrides
        {
            ComponentId = item.ComponentId,
            ComponentCode = item.Code != component.DefaultCode ? item.Code : null,
            ComponentDescription = item.Description != component.DefaultDescription ? item.Description : null,
            BasePrice = item.Price == component.DefaultBasePrice ? null : item.Price,
            BasePriceSurcharge = item.PriceSurcharge > 0 ? item.PriceSurcharge : null,
            MachiningTime = item.MachiningTime == component.DefaultMachiningTime ? null : item.MachiningTime,
            AssemblyTime = item.AssemblyTime == component.DefaultAssemblyTime ? null : item.AssemblyTime,
            ShowInSelectionLists = item.ShowInSelectionLists == component.IsTransactable ? null : item.ShowInSelectionLists,
            DrillingLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.DrillingLayer)?.Id,
            ToolShapeLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.ToolShapeLayer)?.Id,
            RoutingLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.RoutingLayer)?.Id,
            ExecuteDrillings = item.ExecuteDrillings,
            FastenerCode = item.FastenerCode != component.FastenerCode ? item.FastenerCode : null
        };
    }

    /// <summary>
    /// Compares the given overrides with the stored row, if there is one. Otherwise compares them
    /// with the component's original values, where any layer, drilling, tool shape, parent snapping
    /// or execute-drillings value counts as a change.
    /// </summary>
    private async Task<Boolean> AnyOverridesPropertyChanged(Models.ComponentPropertyOverrides overrides)
    {
        if (overrides.ComponentId.IsNotUsable())
        {
            return false;
        }

        // Reads the unmodified component directly from the application database, so no cached
        // overrides take part in the comparison.
        var originComponent = await GetLocalComponentAsync(overrides.ComponentId!);
        if (originComponent is null)
        {
            return false;
        }

        var current = await GetComponentPropertyOverridesAsync(originComponent.ComponentId);
        return current != null
            ? current.ComponentCode != overrides.ComponentCode || current.ComponentDescription != overrides.ComponentDescription || current.BasePrice != overrides.BasePrice || current.BasePriceSurcharge != overrides.BasePriceSurcharge || current.MachiningTime != overrides.MachiningTime || current.AssemblyTime != overrides.AssemblyTime || current.ShowInSelectionLists != overrides.ShowInSelectionLists || current.RoutingLayer != overrides.RoutingLayer || current.ToolshapeLayer != overrides.ToolShapeLayer || current.DrillingLayer != overrides.DrillingLayer || current.ExecuteDrillings != overrides.ExecuteDrillings || current.FastenerCode != overrides.FastenerCode || current.Drillings != overrides.Drillings?.ToJsonString()
            : (overrides.ComponentCode != null && originComponent.Code != overrides.ComponentCode) || (overrides.ComponentDescription != null && originComponent.Description != overrides.ComponentDescription) || (overrides.BasePrice != null && originComponent.DefaultBasePrice != overrides.BasePrice) || (overrides.BasePriceSurcharge != null && overrides.BasePriceSurcharge > 0) || (overrides.MachiningTime != null && overrides.MachiningTime != originComponent.DefaultMachiningTime) || (overrides.AssemblyTime != null && overrides.AssemblyTime != originComponent.DefaultAssemblyTime) || (overrides.ShowInSelectionLists != null && overrides.ShowInSelectionLists != originComponent.IsTransactable) || overrides.RoutingLayer != null || overrides.ToolShapeLayer != null || overrides.DrillingLayer != null || (overrides.FastenerCode != null && overrides.FastenerCode != originComponent.FastenerCode) || overrides.Drillings != null || overrides.ToolShape != null || overrides.ParentSnapping != null || overrides.ExecuteDrillings != null;
    }

    private async Task<Boolean> AnyExportableComponentPropertyChanged(ExportableComponent item)
    {
        // Compares against the cached component. A component that cannot be found counts as
        // unchanged.
        var component = await GetAsyncLocal(item.ComponentId);
        // Layer names from the export row are converted back to ids before being compared with the
        // stored layer ids.
        return component != null && (component.Description != item.Description || component.BasePrice != item.Price || component.CustomBasePriceSurcharge != item.PriceSurcharge || component.CustomMachiningTime != item.MachiningTime || component.CustomAssemblyTime != item.AssemblyTime || component.CustomShowInSelectionLists != item.ShowInSelectionLists || component.CustomRoutingLayer != _dxfSettings?.DxfLayers.GetByNameOrDefault(item.RoutingLayer)?.Id || component.CustomToolShapeLayer != _dxfSettings?.DxfLayers.GetByNameOrDefault(item.ToolShapeLayer)?.Id || component.CustomDrillingLayer != _dxfSettings?.DxfLayers.GetByNameOrDefault(item.DrillingLayer)?.Id || component.CustomExecuteDrillings != item.ExecuteDrillings || component.FastenerCode != item.FastenerCode);
    }

    private async Task<Models.Component?> ToUserComponent(ExportableComponent item)
    {
        // The component comes from GetAsyncLocal, so on a cache hit the changes below are made to
        // a copy.
        var component = await GetAsyncLocal(item.ComponentId);
        if (component is null)
        {
            return null;
        }

        component.Description = item.Description;
        component.CustomBasePrice = item.Price;
        component.CustomBasePriceSurcharge = item.PriceSurcharge;
        component.CustomMachiningTime = item.MachiningTime;
        component.CustomAssemblyTime = item.AssemblyTime;
        component.CustomShowInSelectionLists = item.ShowInSelectionLists;
        component.CustomRoutingLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.RoutingLayer)?.Id;
        component.CustomToolShapeLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.ToolShapeLayer)?.Id;
        component.CustomDrillingLayer = _dxfSettings?.DxfLayers.GetByNameOrDefault(item.DrillingLayer)?.Id;
        component.CustomExecuteDrillings = item.ExecuteDrillings;
        // The fastener code changes only when the new code names a cached fastener. Otherwise the
        // existing code is kept.
        if (component.FastenerCode != item.FastenerCode && IsValidFastenerCode(item.FastenerCode))
        {
            component.FastenerCode = item.FastenerCode;
        }

        // Adds the 3D asset, which the cached component does not carry, so it can be saved with
        // the user component.
        component.Asset3D = await GetAsset3DAsync(component.ComponentId);
        return component;
    }

    private void ExecuteUserDataMigrations()
    {
        // Guards against a second run within the same instance.
        if (_userDataMigrationExecuted) { return; }
        using var userCtx = _userDbContext();
        using var appCtx = _appDbContext();
        // Loads all override rows as tracked entities, so the single SaveChanges below writes
        // every rewritten row.
        var componentPropertyOverrides = userCtx.ComponentPropertyOverrides.ToList();
        foreach (var userOverride in componentPropertyOverrides)
        {
            // Migration 7.0.x to 7.1.x
            if (userOverride.FastenerId.HasValue && userOverride.FastenerCode == null)
            {
                var fastenerComponent = appCtx.Components.SingleOrDefault(x => x.Id == userOverride.FastenerId);
                if (fastenerComponent != null)
                {
                    userOverride.FastenerId = null;
                    userOverride.FastenerCode = fastenerComponent.Code;
                }
            }

            // Migration 8.4.7 to 9.3.1 (or later). ComponentId of component property overrides changed from int to string. Update the ComponentId to the correct one to prevent unwanted marking of components as user components after loading an old project.
            if (userOverride.ComponentId.IsNumeric() && int.TryParse(userOverride.ComponentId, out var componentDbId))
            {
                var component = appCtx.Components.SingleOrDefault(x => x.Id == componentDbId);
                if (component != null)
                {
                    userOverride.ComponentId = component.ComponentId;
                }
            }
        }

        // Saves all rewritten rows at once. The flag is set only after the save succeeds.
        userCtx.SaveChanges();
        _userDataMigrationExecuted = true;
    }

    #endregion
}
