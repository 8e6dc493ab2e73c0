/*
 * Builds and refreshes CaseComponent objects from records returned by IComponentDataService.
 * CreateFromTemplateComponents loads each template's component, merges the template into it and
 * gives it a fastener. It then derives each component's CaseView from its parent reference. A
 * default rivet is cached per instance together with the code it was loaded for, so a changed
 * setting causes a reload. The Update methods modify the components passed in and return nothing.
 */
using MILAVEX.CaseDesigner.Models;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.DataServices;

namespace MILAVEX.CaseDesigner.Core
{
    public class CaseComponentService : ICaseComponentService
    {
        #region MenbersInstances
        private readonly IComponentDataService _componentDataService;

        private readonly ConstructionSettings _constructionSettings;

        private CaseComponent _defaultRivet;
        /// <summary>
        /// The code the cached rivet was loaded for. It starts as the configured code and becomes
        /// empty when a lookup finds nothing.
        /// </summary>
        private string _defaultRivetCode = string.Empty;
        #endregion
        #region constructor
        public CaseComponentService(IComponentDataService componentDataService, List<ISettings> settings)
        {
            _componentDataService = componentDataService;
            _constructionSettings = SettingsSetup.GetByTypeOrDefault<ConstructionSettings>(settings);
            _defaultRivetCode = _constructionSettings.DefaultRivetCode;
        }
        #endregion

        public async Task<CaseComponent?> GetAsync(string componentId)
        {
            var componentFromDb = await _componentDataService.GetAsync(componentId);
            return componentFromDb != null ? new CaseComponent(componentFromDb) : default;
        }

        public async Task UpdateComponentByComponentId(CaseComponent caseComponent, string componentId)
        {
            var curComponent = await _componentDataService.GetAsync(componentId);
            if (curComponent != null) curComponent.ProjectTo(caseComponent);

        }

        public async Task UpdateComponentDataFromDb(IList<CaseComponent> caseComponentList)
        {
            foreach (var caseComponent in caseComponentList)
            {
                // Looks up by ComponentId first and falls back to the component's Code; a
                // component found by neither is left untouched.
                Component? curComponent = await _componentDataService.GetAsync(caseComponent.ComponentId) ?? await _componentDataService.GetAsync(caseComponent.Code);
                if (curComponent != null)
                {
                    curComponent.ProjectTo(caseComponent);
                    // Reads the _defaultRivet field as cached, without calling GetDefaultRivet, so
                    // it is null until a rivet has been loaded in this instance.
                    caseComponent.FastenerComponent ??= _defaultRivet;
                }
            }
        }

        public async Task UpdateCaseComponentPricesFromDb(IList<CaseComponent> caseComponentList)
        {
            foreach (var caseComponent in caseComponentList)
            {
                Component? curComponent = await _componentDataService.GetAsync(caseComponent.ComponentId);
                if (curComponent != null)
                {
                    caseComponent.DefaultBasePrice = curComponent.DefaultBasePrice;
                }
            }
        }

        public async Task<List<CaseComponent>?> CreateFromTemplateComponents(List<TemplateComponent> templateComponents)
        {
            // A null list throws; an empty list yields an empty list, not null.
            ArgumentNullException.ThrowIfNull(templateComponents, nameof(templateComponents));

            var newCaseComponts = new List<CaseComponent>();

            // Templates whose ComponentId fails IsUsable, or whose component is not found, are
            // dropped, so the result can be shorter than the input.
            foreach (var templateComponent in templateComponents.Where(x => x.ComponentId.IsUsable()))
            {
                var newCaseComponent = await DecorateWithComponentData(templateComponent);

                if (newCaseComponent != null)
                {                 
                    newCaseComponent = await DecorateWithFastenerComponent(newCaseComponent);
                    newCaseComponts.Add(newCaseComponent);
                }
            }
            
            newCaseComponts = SetComponentViewOrientation(newCaseComponts);

            return newCaseComponts;
        }

        private async Task<CaseComponent?> DecorateWithComponentData(TemplateComponent templateComponent)
        {
            var component = await GetAsync(templateComponent.ComponentId);
            if (component == null) return null;

            templateComponent.MergeTo(component);

            return component;
        }

        private static List<CaseComponent> SetComponentViewOrientation(List<CaseComponent> caseComponents)
        {
            // Each pass can resolve only components whose parent already has a view, so a chain
            // needs one pass per level. Example: C's parent is B, B's parent is A, and A's parent
            // names a CaseView; in the order C, B, A the first pass sets A, the second B and the
            // third C. Entries still unresolved after 20 passes are returned as they are.
            for (var i = 0; i < 20; i++)
            {
                foreach (var component in caseComponents)
                {
                    // Views set before this call or in an earlier pass are never recomputed.
                    if (component.CaseView != CaseView.None) continue;

                    component.CaseView = GetComponentCaseView(component, caseComponents);
                }

                if (caseComponents.All(x => x.CaseView != CaseView.None)) return caseComponents;
            }

            return caseComponents;
        }

        /// <summary>
        /// A ParentReference that parses as a CaseView name, ignoring case, is used directly.
        /// Otherwise the view is copied from the first component with a matching UniqueReference,
        /// and an unmatched reference yields the enum default.
        /// </summary>
        private static CaseView GetComponentCaseView(CaseComponent component, IList<CaseComponent> caseComponents)
        {
            // parent is one of the main views (fNose, fsTail)
            if (Enum.TryParse(component.ParentReference, true, out CaseView caseView)) return caseView;

            // parent is a component
            return caseComponents.FirstOrDefault(x => x.UniqueReference == component.ParentReference)?.CaseView ?? default;
        }
        private async Task<CaseComponent?> GetDefaultRivet()
        {
            // Reloads when the configured code no longer matches the cached one or nothing is
            // cached. A failed lookup leaves _defaultRivet null, so every later call queries
            // again.
            if (_defaultRivetCode != _constructionSettings.DefaultRivetCode || _defaultRivet == null)
            {
                _defaultRivet = await GetAsync(_constructionSettings.DefaultRivetCode);

                _defaultRivetCode = _defaultRivet?.Code ?? string.Empty;
            }

            return _defaultRivet;
        }
        /// <summary>
        /// A component that already has a fastener keeps it; only a null FastenerComponent gets the
        /// default rivet, which may itself be null.
        /// </summary>
        private async Task<CaseComponent?> DecorateWithFastenerComponent(CaseComponent? input)
        {
            if (input is null)
                return null;

            // if caseComponent has a fastener that's fine
            input.FastenerComponent ??= await GetDefaultRivet();

            return input;
        }
    }
}
