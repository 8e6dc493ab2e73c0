using MILAVEX.CaseDesigner.Api.Contracts.Response;
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.ApiClient;
using MILAVEX.CaseDesigner.Core.DataServices;
using MILAVEX.CaseDesigner.Core.DataUpdate;
using MILAVEX.CaseDesigner.Core.Menu;
using MILAVEX.CaseDesigner.Core.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using Prism.Logging;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement;

/// <summary>
/// Holds the single component being edited and the lookup data shared by the editor views.
/// </summary>
public sealed class ComponentManager : IComponentManager
{
   private readonly ICategoryDataService _categoryDataService;
   private readonly IComponentDataService _componentDataService;
   private readonly IApiClient _apiClient;
   private readonly ILocalAppDataUpdateService _localAppDataUpdateService;
   private readonly ILogger _logger;
   private readonly ConstructionSettings _constructionSettings;
   
   private Component? _settingsFastenerComponent;
   
   private ComponentStore? _componentStore;

   #region State of Edit Component

   public string OriginalComponentCode { get; private set; }

   public event EventHandler<bool>? LoadingFinished;
   public event EventHandler? ComponentStoreChanged;

   public ComponentStore ComponentStore
   {
      //Component store should never be null, so we use an empty component store as a sort of default if it hasn't been initialized yet
      get => _componentStore ??= ComponentStore.CreateEmptyComponentStore();
   }
   
   /// <summary>
   /// Order matters. Rules are cleared on the old store first, the initializer runs before the code
   /// rule is added, and validation is forced before listeners hear of the change. The code rule
   /// therefore judges the final state.
   /// </summary>
   private void SetComponentStore(ComponentStore value, Action<ComponentStore>? initializer = null)
   {
      // Recorded before the swap, so the code the component had on loading always passes the
      // uniqueness rule.
      OriginalComponentCode = value.Code;
      _componentStore?.ClearValidationRules();
      _componentStore = value;
      //Have it so it's the class that uses ComponentStore that initializes what the initial from the ComponentManager is
      initializer?.Invoke(_componentStore);
      _componentStore?.AddValidationRule(nameof(ComponentStore.Code), CodeMustNotAlreadtExistRule);
      _componentStore?.EnforceValidate();
      RaiseComponentStoreChanged();
   }

   private string[] CodeMustNotAlreadtExistRule(object code)
   {
      // Only administrators are checked. A false IsAdmin skips the rule, while a null store falls
      // through to the check.
      if (_componentStore?.IsAdmin == false)
      {
         return [];
      }

      if (code is not string codeAsString)
      {
         return ["Code is expected to be of type string"];
      }
      
      return OriginalComponentCode == codeAsString || !_componentDataService.CodeExists(code as string ?? ComponentStore.Code)
         ? [] 
         : ["Code already exists"];
   }

   private void RaiseComponentStoreChanged()
   {
      if (ComponentStoreChanged != null)
      {
         // Raised on the UI thread because it can fire after awaited data calls.
         DispatcherHelper.InvokeOnUIThread(() => { ComponentStoreChanged(this, EventArgs.Empty); });
      }
   }
   
   //This exists in the view model already but needs to return the default when there is no object in ComponentStore
   public Component? CurrentOrDefaultFastener => _componentStore?.FastenerComponent ?? _settingsFastenerComponent;
   #endregion
   #region Lookup Data

   private List<Category> _allCategories = [];
   private List<Component> _fastenerComponents = [];

   #endregion

   public ComponentManager(IApiClient apiClient, 
      ICategoryDataService categoryDataService, 
      IComponentDataService componentDataService, 
      ILocalAppDataUpdateService localAppDataUpdateService,
      IEnumerable<ISettings> settings,
      ILogger logger)
   {
      _apiClient = apiClient;
      _categoryDataService = categoryDataService;
      _componentDataService = componentDataService;
      _localAppDataUpdateService = localAppDataUpdateService;
      _constructionSettings = settings.GetByTypeOrDefault<ConstructionSettings>();
      // Lookup data loads in the background, and LoadingFinished reports when it ends.
      AsyncHelpers.RunAsyncMethodWithoutAwait(LoadLookupData, RaiseLoadingFinished);
      _logger = logger;
   }

   public async Task LoadLookupData()
   {
      // Categories load once and are kept after that. Fasteners reload on every call so saves show
      // up.
      if (_allCategories.Count == 0)
      {
         _allCategories = await _categoryDataService.GetAllCategories();
      }

      List<Component> factenerComponents = await _componentDataService.GetByCategoriesAsync([ComponentCategory.Fasteners]);
      _fastenerComponents = factenerComponents;
      
      //Check to see if there's a Fastener Component that matches the code in the settings
      var fastenerComponentFromSettings = _fastenerComponents.FirstOrDefault(f=>f.Code == _constructionSettings.DefaultRivetCode);
      
      if (fastenerComponentFromSettings is null)
      {
         return;
      }
      
      // The settings fastener is a copy with a marked description, put first in the list. The
      // unmarked original stays too, so the code appears twice with different descriptions, and
      // SetFastener matches on description to tell them apart.
      var updateFastenerComponentFromSettings_WithDescription = fastenerComponentFromSettings with { Description = "[From Settings]" };
      _fastenerComponents.Insert(0, updateFastenerComponentFromSettings_WithDescription);
      _settingsFastenerComponent = updateFastenerComponentFromSettings_WithDescription;
   }

   public async Task LoadComponent(bool asAdmin, string componentId)
   {
      try
      {
         Component component = await _componentDataService.GetAsync(componentId) ?? throw new InvalidOperationException($"Component '{componentId}' not found");

         // Category values are saved before the store is set, because the initializer may
         // overwrite them with Undefined. They are put back afterwards.
         var componentCategory = component.Category;
         var componentSubCategory = component.SubCategory;
         //Grab the most up to date asset from the data service because the asset on the component could be null
         component.Asset3D = await _componentDataService.GetAsset3DAsync(component.ComponentId);
         
         SetComponentStore(new ComponentStore(component, asAdmin), 
            _ =>
         {
            if (_componentStore?.Category == null)
            {
               SetCategoryUndefined();
            }

            if (_componentStore?.SubCategory == null)
            {
               SetSubCategoryUndefined();
            }
         });

         if (_componentStore != null)
         {
            _componentStore.Category = componentCategory;
            _componentStore.SubCategory = componentSubCategory;
         }
      }
      catch (Exception ex)
      {
         // A failed load is only logged, and the previous store stays current.
         _logger.Log(ex);
      }
   }

   public void NewComponent(bool asAdmin)
   {
      Component component = new Component
      {
         Description = "",
         IsUserComponent = !asAdmin,
      };

      SetComponentStore(new ComponentStore(component, asAdmin), _ =>
      {
         SetCategoryUndefined();
         SetSubCategoryUndefined();
      });
   }

   public void CopyToNewComponent(bool asAdmin)
   {
      var component = _componentStore?.GetUnderlyingComponent();
      if (component == null)
      {
         return;
      }

      // For example, code "BOLT1" becomes "BOLT1_COPY", and both binaries are renamed to it.
      var defaultCode = component.Code + "_COPY";

      var asset3D = component.Asset3D == null ? null : new Binary(component.Asset3D.Content, defaultCode);
      var thumb = component.Thumb == null ? null : new Binary(component.Thumb.Content, defaultCode);

      // Id 0 and an empty ComponentId make the copy a new record instead of an overwrite of the
      // source.
      var newComponent = component with
      {
         Id = 0,
         DefaultCode = defaultCode,
         ComponentId = string.Empty,
         Asset3D = asset3D,
         Thumb = thumb,
      };

      SetComponentStore(new ComponentStore(newComponent, asAdmin));
   }

   public List<Component> GetFastenerComponents()
   {
      return _fastenerComponents;
   }

   public List<Category> GetMainCategories()
   {
      var mainCategoriesWithoutSort = _allCategories.Where(x => x.ParentCategoryId == null);
      List<Category> mainCategories = [];
      mainCategories.AddRange(mainCategoriesWithoutSort.OrderBy(x => x.Sort));
      return mainCategories;
   }

   public List<Category> GetSubCategories(int? parentId = null)
   {
      // With no parent, main categories are returned, the same set GetMainCategories gives.
      var subCategoriesWithourSort = parentId == null
         ? _allCategories.Where(c => c.ParentCategoryId == null)
         : _allCategories.Where(c => c.ParentCategoryId == parentId);

      List<Category> subCategories = [];
      subCategories.AddRange(subCategoriesWithourSort.OrderBy(c => c.Sort));
      return subCategories;
   }

   [MemberNotNullWhen(true, nameof(_componentStore))]
   private bool CanSave()
   {
      return _componentStore?.HasErrors == false;
   }

   public async Task<bool> PublishComponent(byte[] asset3DContent)
   {
      if (CanSave() == false)
      {
         return false;
      }

      try
      {
         Component component = _componentStore.GetUnderlyingComponent();

         // User components are never published. The caller gets false with no error.
         if (component.IsUserComponent)
         {
            return false;
         }

         //try to pull base price from *the backend's original component*. This record does not yet contain ComponentStore's new data changes like image selection
         var oldComponent = await _componentDataService.GetAsync(component.ComponentId);
         if (oldComponent != null)
         {
            //The input for the new price from the user will be placed into the Promo column instead, since the default cell for Prod is hidden
            component.DefaultBasePrice = oldComponent.DefaultBasePrice;
         }

         string componentId = component.ComponentId;

         //If 3D model Asset has changed, get id and assign into the component store:
         if (asset3DContent.Length > 0)
         {
            var asset3DId = await _apiClient.UpdateBinaryAsync(new Binary(asset3DContent, componentId));
            if (asset3DId <= -1)
            {
               throw new Exception($"Failed to Publish 3D Asset for Component {componentId}.");
            }

            _componentStore.Asset3D = new Binary(asset3DContent, componentId, asset3DId);
         }

         //if Thumb is new, get id and assign into the component store
         if (_componentStore.Thumb is { Id: 0 })
         {
            var thumbId = await _apiClient.UpdateBinaryAsync(_componentStore.Thumb);
            if (thumbId <= -1)
            {
               throw new Exception($"Failed to Publish Thumb for Component {componentId}.");
            }

            _componentStore.Thumb = _componentStore.Thumb with { Id = thumbId };
         }

         var (success, response) = await _apiClient.UpdateComponentAsync(component);
         if (success == false)
         {
            return false;
         }

         // The local cache refreshes only after the server accepts the update, so a rejected
         // publish leaves local data alone.
         await _localAppDataUpdateService.UpdateLocalAppData();
         await _componentDataService.UpdateComponentInCache(componentId);
         _componentStore.Id = response.Id;

         await LoadLookupData();
         return true;
      }
      catch (Exception ex)
      {
         _logger.Log(ex);
         return false;
      }
   }

   public async Task<bool> SaveComponent(byte[] asset3DContent)
   {
      if (!CanSave())
      {
         return false;
      }

      try
      {
         // The asset is replaced even when the array is empty, unlike in PublishComponent.
         _componentStore.Asset3D = new Binary(asset3DContent, _componentStore.Code);

         if (_componentStore.IsUserComponent)
         {
            var component = _componentStore.GetUnderlyingComponent();
            component.FastenerComponent = _componentStore.FastenerComponent;
            
            var updateComponent = await _componentDataService.SaveUserComponentAsync(component);
            if (updateComponent != null)
            {
               updateComponent.FastenerComponent = _componentStore.FastenerComponent;
               // The store is replaced through SetComponentStore, so validation rules are
               // added, OriginalComponentCode is updated and the change event fires.
               SetComponentStore(new ComponentStore(updateComponent, _componentStore.IsAdmin));
            }
         }
         else
         {
            var overrides = _componentStore.GetUserPropertyOverrides();
            await _componentDataService.SaveComponentPropertyOverridesAsync(overrides);
         }

         await LoadLookupData();
         return true;
      }
      catch (Exception ex)
      {
         _logger.Log(ex);
         return false;
      }
   }
   
   public void SetFastener(ExtendedLookupOption selectedOption)
   {
      if (_componentStore == null)
      {
         return;
      }

      if(_fastenerComponents.Count == 0)
      {
         return;
      }

      if (selectedOption == null)
         return;

      // Clear-out the selection so GetFastenerExt returns the default fastener component instead
      if (selectedOption.Title == _settingsFastenerComponent?.Description)
      {
         _componentStore.FastenerComponent = null;
         return;
      }
      
      // Both id and description must match, which tells the marked settings copy from its
      // original.
      _componentStore.FastenerComponent = _fastenerComponents.FirstOrDefault(f => f.ComponentId == selectedOption.ComponentId && f.Description == selectedOption.Title);
   }
   
   public void SetThumbnailFromImageFileName(string? fileName)
   {
      if (_componentStore == null)
      {
         return;
      }
      
      if (fileName == null)
      {
         _componentStore.Thumb = null;
         return;
      }
      
      var image = Image.FromFile(fileName);
      var converter = new ImageConverter();
      var imageBytes = converter.ConvertTo(image, typeof(byte[])) as byte[] ?? [];
      // Id 0 marks the thumb as new, so the next publish uploads it.
      _componentStore.Thumb = new Binary(imageBytes, _componentStore.Code + " (Thumb)", image.RawFormat.ToString(), 0);
   }

   public bool IsReferencedFastenerComponent(string componentId)
   {
      return _componentDataService.IsReferencedFastenerComponent(componentId);
   }
   
   private void SetSubCategoryUndefined()
   {
      if (_componentStore == null)
      {
         return;
      }

      // Set the Sub Category to the value of undefined (0).  The entries in the list box are of type Component, where the enum value
      // is ComponentSubCategory.  It seems like a bug in the Eyeshot DropDownList control, that when the selection is set to undefined, it sets it to the first item in the list
      _componentStore.SubCategory = GetSubCategories().FirstOrDefault(c => c.EnumValue == (int)ComponentSubCategory.Undefined);
   }

   private void SetCategoryUndefined()
   {
      if (_componentStore == null)
      {
         return;
      }

      // Set the Category to the value of undefined (0).  The entries in the list box are of type Component, tThe enum value
      // is ComponentCategory.  It seems like a bug in the Eyeshot DropDownList control, that when the selection is set to undefined, it sets it to the first item in the list
      _componentStore.Category = GetMainCategories().FirstOrDefault(c => c.EnumValue == (int)ComponentCategory.Undefined);
   }

   public async Task<bool> RemoveUserComponent()
   {
      if (_componentStore == null)
      {
         return false;
      }

      // Only user components can be removed. The caller gets false for catalogue components.
      if (_componentStore.IsUserComponent)
      {
         await _componentDataService.RemoveUserComponentAsync(_componentStore.ComponentId);
         // Setting the field directly skips the validation rules. The categories are cleared by
         // hand, then the change is raised.
         _componentStore = ComponentStore.CreateEmptyComponentStore();
         SetCategoryUndefined();
         SetSubCategoryUndefined();
         RaiseComponentStoreChanged();
         return true;
      }

      return false;
   }

   private void RaiseLoadingFinished(bool e)
   {
      LoadingFinished?.Invoke(this, e);
   }
}
