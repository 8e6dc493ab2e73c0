/*
 * Edits a component's DXF export options: which drilling, routing and tool-shape layers it uses,
 * and whether its drillings are executed. Values are loaded from the component on navigation or
 * component change, falling back to the layers set in DxfGenerationSettings. They are written back
 * on commit, where a layer equal to the settings default is stored as null. The global settings
 * object also gates drilling execution, and any change in it re-raises the dependent properties.
 */
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement.Controls
{
    public class DxfConfiguratorViewModel : ConfiguratorControlBase
    {
        private readonly DxfGenerationSettings _dxfSettings;
        private bool _executeDrillings;
        private DxfLayer _defaultDrillingLayer;
        private DxfLayer _defaultRoutingLayer;
        private DxfLayer _defaultToolShapeLayer;
        
        public DxfLayers LayersLookup { get; private set; } = new DxfLayers();

        public DxfConfiguratorViewModel(IDesignerService designerService, IComponentManager componentManager, IEnumerable<ISettings> settings) : base(designerService, componentManager)
        {
            // The first DxfGenerationSettings among the injected settings is used and dereferenced
            // at once, so one must be registered.
            _dxfSettings = settings.OfType<DxfGenerationSettings>().FirstOrDefault();

            // Any change to the global settings re-raises the visibility and drilling properties,
            // since their getters read from the settings object.
            _dxfSettings.PropertyChanged += (_, _) => UpdatePropertyStates();

            LayersLookup = _dxfSettings.DxfLayers;
        }

        public bool ExecuteDrillings 
        {
            // True only when both the global setting and the component's own flag are true; the
            // setter stores just the component flag.
            get => _dxfSettings.ExecuteDrillings && _executeDrillings;
            set => SetProperty(ref _executeDrillings, value);
        }

        public DxfLayer DefaultDrillingLayer 
        {
            get => _defaultDrillingLayer;
            set => SetProperty(ref _defaultDrillingLayer, value);
        }

        public DxfLayer DefaultToolShapeLayer 
        {
            get => _defaultToolShapeLayer;
            set => SetProperty(ref _defaultToolShapeLayer, value);
        }

        public DxfLayer DefaultRoutingLayer 
        {
            get => _defaultRoutingLayer;
            set => SetProperty(ref _defaultRoutingLayer, value);
        }

        public bool DrillingsEnabled => _dxfSettings.ExecuteDrillings;

        internal override void CommitChangesToComponentStore(bool performPublish)
        {
            // A layer matching the settings default is stored as null. With a default drilling
            // layer Id of 3, choosing Id 3 stores null and choosing Id 5 stores 5.
            CurrentComponent.CustomDrillingLayer = DefaultDrillingLayer.Id == _dxfSettings.DefaultDrillingLayerId ? null : DefaultDrillingLayer.Id;
            CurrentComponent.CustomRoutingLayer = DefaultRoutingLayer.Id == _dxfSettings.DefaultRoutingLayerId ? null : DefaultRoutingLayer.Id;
            CurrentComponent.CustomToolShapeLayer = DefaultToolShapeLayer.Id == _dxfSettings.DefaultToolshapeLayerId? null : DefaultToolShapeLayer.Id;
            // The raw component flag is stored, not the combined getter value, so the component's
            // choice is kept while drillings are globally off.
            CurrentComponent.ExecuteDrillings = _executeDrillings;
        }

        /// <summary>
        /// Tool-shape selection is shown for every category except TakeOff; routing layer selection
        /// is shown only for TakeOff.
        /// </summary>
        public bool ToolShapeSelectionVisible =>
            !(new[] { ComponentCategory.TakeOff }.Contains((ComponentCategory)CurrentComponent.Category?.EnumValue));

        public bool RoutingLayerSelectionVisible =>
            new[] { ComponentCategory.TakeOff }.Contains((ComponentCategory)CurrentComponent.Category?.EnumValue);
        private void InitializeCustomizedSettingValues()
        {
            // A custom layer Id with no match in LayersLookup, including no custom Id at all,
            // falls back to the settings default layer.
            DefaultToolShapeLayer = LayersLookup.FirstOrDefault(c => c.Id == CurrentComponent.CustomToolShapeLayer) ?? _dxfSettings.DefaultToolshapeLayer;
            DefaultRoutingLayer = LayersLookup.FirstOrDefault(c => c.Id == CurrentComponent.CustomRoutingLayer) ?? _dxfSettings.DefaultRoutingLayer;
            DefaultDrillingLayer = LayersLookup.FirstOrDefault(c => c.Id == CurrentComponent.CustomDrillingLayer) ?? _dxfSettings.DefaultDrillingLayer;
            ExecuteDrillings = CurrentComponent.ExecuteDrillings;
            // Raised last so the view reads the visibility and drilling flags for the newly loaded
            // component.
            UpdatePropertyStates();
        }

        private void UpdatePropertyStates()
        {
            RaisePropertyChanged(nameof(ToolShapeSelectionVisible));
            RaisePropertyChanged(nameof(RoutingLayerSelectionVisible));
            RaisePropertyChanged(nameof(DrillingsEnabled));
            RaisePropertyChanged(nameof(ExecuteDrillings));
        }

        protected override void SomePropertyChanged(string propertyName)
        {

        }

        protected override void OnCurrentComponentChanged()
        {
            InitializeCustomizedSettingValues();
        }

        protected override void OnNavigatedTo(NavigationContext navigationContext)
        {
            InitializeCustomizedSettingValues();
        }
    }
}
