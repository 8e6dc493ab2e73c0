/*
 * Base class for services that act on entities in the 3D model. Each public operation first checks
 * that its target belongs to one of the categories a subclass lists in
 * ConfigureAffectedCategories, and only then calls a protected virtual hook. Targets are either a
 * catalog component fetched through the injected case component service or an entity looked up by
 * id in the modeler's entity list. The default hooks do nothing and return false, null or an empty
 * string, so a subclass overrides only the operations it supports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.EyeShot;
using Prism.Ioc;
using MILAVEX.CaseDesigner.Models;

// This class serves as the base class for managing interactable 
// entities in the 3D model.
namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services
{
    public abstract class EntityInteractableBase : IEntityInteractable
    {
        /// <summary>
        /// Tolerance of 0.001 for derived classes that compare floating-point values.
        /// </summary>
        protected const double FloatComparisonPrecision = .001;
        private readonly IEyeShotModeler _eyeShotModeler;
        protected readonly ICaseComponentService CaseComponentService;
        /// <summary>
        /// A single completed task with a null result, reused by every call that returns no entity.
        /// </summary>
        public Task<Entity> EmptyTaskResult { get; } = Task.FromResult<Entity>(null);
        public List<ComponentCategory> AffectedCategories { get; } = new();

        protected EntityInteractableBase(ICaseComponentService caseComponentService)
        {
            // This virtual call runs before the derived constructor body and before the two fields
            // below are assigned. An override must not rely on derived-class fields or on the
            // modeler or service.
            ConfigureAffectedCategories(AffectedCategories);
            // An override that leaves the list unusable, as IsNotUsable judges it, stops
            // construction with an exception.
            if (AffectedCategories.IsNotUsable())
            {
                throw new ArgumentOutOfRangeException("Affected Categories have not been set for " + this.GetType().Name);
            }
            // The modeler comes from the Prism container locator, so the container must be set up
            // before any subclass is built.
            _eyeShotModeler = ContainerLocator.Container.Resolve<IEyeShotModeler>();
            CaseComponentService = caseComponentService;
        }
        private protected IReadOnlyList<Entity> ModelerEntities
        {
            get { return _eyeShotModeler.ModelEntities; }
        }
        private protected BlockKeyedCollection ModelerBlocks
        {
            get { return _eyeShotModeler.ModelBlocks; }
        }

        #region Validator

        /// <summary>
        /// Gets the case component and return null if it does not match a category that is an affected category
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private async Task<CaseComponent?> CanExecuteIEntityInteractableCaseComponent(string code)
        {
            var caseComponent = await CaseComponentService.GetAsync(code);
            // Gives null when the service finds no component or when its CategoryType is outside
            // the list. For example, with the list {A} and a component of category B, All is true,
            // so the result is null.
            return (caseComponent == null || AffectedCategories.All(s => s != caseComponent.CategoryType)) ? null : caseComponent;
        }

        /// <summary>
        /// Returns null if the entityName is not valid or 
        /// it does not match a category that is an affected category
        /// </summary>
        /// <param name="entityName"></param>
        /// <returns></returns>
        private Entity? CanExecuteIEntityInteractable(string entityName)
        {
            var entity = ModelerEntities.GetEntityById(entityName);
            // If no entity has this id, entity?.Category() is null and matches no category, so the
            // result is null too.
            return AffectedCategories.Any(x => x == entity?.Category()) ? entity : null;
        }

        /// <summary>
        /// Confirm that the Category is one of the affected categories
        /// </summary>
        /// <param name="category"></param>
        private bool CanExecuteIEntityInteractable(ComponentCategory category)
        {
            return AffectedCategories.Any(x => x == category);
        }

        #endregion

        #region Add members

        public async Task<Entity?> AddAsync(string code)
        {
            var caseComponent = await CanExecuteIEntityInteractableCaseComponent(code);
            // The hook only ever receives a component that passed the category check.
            return caseComponent == null ? null : await AddInternalAsync(caseComponent);
        }

        public async Task<Entity?> AddAsync(string code, string parentId, Point2D insertionPointOnParent)
        {
            var caseComponent = await CanExecuteIEntityInteractableCaseComponent(code);
            return caseComponent == null ? null : await AddInternalAsync(caseComponent, parentId, insertionPointOnParent);
        }
        #endregion

        #region Miscellaneous 
        protected virtual Task<Entity?> AddInternalAsync(CaseComponent caseComponent)
        {
            return EmptyTaskResult;
        }
        protected virtual Task<Entity?> AddInternalAsync(CaseComponent caseComponent, string parentId, Point2D insertionPointOnParent)
        {
            return EmptyTaskResult;
        }
        #endregion

        #region Remove members 
        /// <summary>
        /// Base class implementation.
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public Task<bool> RemoveAsync(string entityId)
        {
            var entity = CanExecuteIEntityInteractable(entityId);
            // Returns false both when the entity is rejected and when the default hook runs.
            return entity == null ? Task.FromResult(false) : RemoveInternalAsync(entity);
        }
        protected virtual Task<bool> RemoveInternalAsync(Entity entity)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Removes all  items
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public Task<bool> RemoveAllAsync(ComponentCategory category)
        {
            // Only the category itself is checked here; no entity lookup takes place.
            return CanExecuteIEntityInteractable(category) ? RemoveAllInternalAsync(category) : Task.FromResult(false);
        }
 
        protected virtual Task<bool> RemoveAllInternalAsync(ComponentCategory category)
        {
            return Task.FromResult(false);
        }
        #endregion

        #region Rotate Entity
        public Task<bool> RotateAsync(string entityId, double angle)
        {
            var entity = CanExecuteIEntityInteractable(entityId);
            return entity == null ? Task.FromResult(false) : RotateInternalAsync(entity, angle);
        }
        protected virtual Task<bool> RotateInternalAsync(Entity entity, double angle)
        {
            return Task.FromResult(false);
        }
        #endregion

        #region Exchange Block
        public Task<Entity?> ExchangeAsync(string entityId, string code)
        {
            var entity = CanExecuteIEntityInteractable(entityId);
            // A rejected entity and the default hook both yield a null entity.
            return entity == null ? EmptyTaskResult : ExchangeInternalAsync(entity, code);
        }
        protected virtual Task<Entity?> ExchangeInternalAsync(Entity entity, string code)
        {
            return EmptyTaskResult;
        }
        #endregion

        #region Mirror Block
        public Task<string?> MirrorAsync(string entityId, MirrorOption mirrorOption)
        {
            // On rejection the result is an empty string, not null. The hook receives the id
            // rather than the entity, so it must look the entity up again.
            return (CanExecuteIEntityInteractable(entityId) == null) ? Task.FromResult<string?>("") : MirrorAsyncInternal(entityId, mirrorOption);
        }

        protected virtual Task<string?> MirrorAsyncInternal(string entityId, MirrorOption mirrorOption)
        {
            return Task.FromResult<string?>("");
        }
        #endregion

        #region CenterOnParent
        public Task<bool> CenterOnParent(string entityId, CaseDesigner.Core.EyeShot.Orientation orientation)
        {
            // Despite its name, this public method is the gate, and CenterOnParentAsync is the
            // overridable hook.
            return (CanExecuteIEntityInteractable(entityId) == null) ? Task.FromResult(false) : CenterOnParentAsync(entityId, orientation);
        }

        /// <summary>
        /// Align the entityId in 2D space to its parent object
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="orientation"></param>
        protected virtual Task<bool> CenterOnParentAsync(string entityId, CaseDesigner.Core.EyeShot.Orientation orientation)
        {
            return Task.FromResult(false);
        }
   
        #endregion

        #region Abstract methods for derived classes
       
        /// <summary>
        /// Called once from the base constructor with AffectedCategories itself. An override adds
        /// the categories this service handles, and at least one is required for the constructor to
        /// succeed.
        /// </summary>
        protected abstract void ConfigureAffectedCategories(List<ComponentCategory> affectedCategories);

        #endregion



    }
}
