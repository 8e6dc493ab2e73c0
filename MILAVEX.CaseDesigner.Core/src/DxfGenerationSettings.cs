/*
 * Holds user-scoped DXF export settings: a layer collection seeded with three system layers, the
 * chosen default routing, tool shape and drilling layers, and drilling options. The constructor
 * seeds the system layers and hooks collection and per-layer change events, so an edit to any
 * layer re-raises notifications for the collection and the three default layer ids. The id getters
 * fall back to the matching system layer when their stored id is empty or no longer present. On
 * load, Json.NET builds the object through the private constructor and merges saved layers into
 * the seeded collection.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Newtonsoft.Json;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core
{
	[DefaultSettingProps(SettingScope.User, saveOnSet:true)]
	public class DxfGenerationSettings : SettingBase
	{
		/// <summary>
		/// Fixed ids of the three system layers. Each default layer id getter falls back to one of
		/// these.
		/// </summary>
		private const string SystemRoutingLayerId = @"D22F8F07-C91E-43EE-A983-20214FA4AF25";
		private const string SystemToolShapeLayerId = @"7641D8AE-29C8-4F10-BC84-BEB1E26F57BC";
		private const string SystemDrillingLayerId = @"B8F321A2-4A3A-47E4-BB78-7344AA0E0D78";

		#region Setting Overrides

		public override int Sort { get; } = 20;
		private string _defaultRoutingLayerId;
		private string _defaultToolshapeLayerId;
		private string _defaultDrillingLayerId;
		private DxfExportView _dxfExportView;
        private double _drillingDiameter = 5.5;
        private bool _executeDrillings = true;

		[JsonIgnore]
		[DisplayName("Dxf Layers")]
		public DxfLayers DxfLayers { get; } = new();

		/// <summary>
		/// Used by Json.NET; the system layers are added by the default constructor and the saved
		/// layers are then merged in, so both raise change notifications.
		/// </summary>
		[JsonConstructor]
		private DxfGenerationSettings(DxfLayers userDxfLayers) : this()
		{
			// This value is null when the JSON has no matching value, in which case only the
			// seeded system layers remain.
			if (userDxfLayers != null) this.DxfLayers.AddOrUpdate(userDxfLayers);
		}

		public DxfGenerationSettings()
		{
			this._drillingDiameter = 5.50;
			this._executeDrillings = true;
			// Replaces the instance created by the initializer before the handler is attached, so
			// the subscription and the seeded layers belong to the same collection.
			this.DxfLayers = new DxfLayers();
			this.Sort = 20;

			// Attached before AddRange so that any CollectionChanged raised while the system
			// layers are added is handled and their PropertyChanged events are hooked.
			this.DxfLayers.CollectionChanged += DxfLayers_CollectionChanged;
			this.DxfLayers.AddRange(new DxfLayer[]
			{
				new SystemDxfLayer(@"ROUTING", System.Drawing.Color.Red, SystemRoutingLayerId, @"ROUTING"),
				new SystemDxfLayer(@"TOOLSHAPE", System.Drawing.Color.LimeGreen, SystemToolShapeLayerId, @"TOOLSHAPE"),
				new SystemDxfLayer(@"DRILLING", System.Drawing.Color.LightBlue, SystemDrillingLayerId, @"DRILLING"),
			});
		}

		private void DxfLayers_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
		{
			// Detaches from removed layers and attaches to added ones, so only layers currently in
			// the collection forward property changes. A null OldItems or NewItems is treated as
			// empty.
			foreach (var item in e.OldItems?.OfType<DxfLayer>() ?? Enumerable.Empty<DxfLayer>())
			{
				item.PropertyChanged -= DxfLayerPropertyChanged;
			}

			foreach (var item in e.NewItems?.OfType<DxfLayer>() ?? Enumerable.Empty<DxfLayer>())
			{
				item.PropertyChanged += DxfLayerPropertyChanged;
			}

			// Re-raises the three id properties, because an added or removed layer can change
			// which id the getters resolve to.
			RaisePropertiesChanged();
		}

		/// <summary>
		/// A change inside any layer, such as its Id, can invalidate a default layer choice, so the
		/// collection and all three ids are announced again.
		/// </summary>
		private void DxfLayerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			RaisePropertyChanged(nameof(DxfLayers));
			RaisePropertiesChanged();
		}

		private void RaisePropertiesChanged()
		{
			RaisePropertyChanged(nameof(DefaultDrillingLayerId));
			RaisePropertyChanged(nameof(DefaultToolshapeLayerId));
			RaisePropertyChanged(nameof(DefaultRoutingLayerId));
		}

		[JsonIgnore]
		[DisplayName("Default Routing Layer")]
		public string DefaultRoutingLayerId
		{
			get => FieldValueOrSystemDefaultLayerId(ref _defaultRoutingLayerId, SystemRoutingLayerId);
			// The callback also raises DefaultRoutingLayer, because that property is looked up
			// from this id.
			set => SetProperty(ref _defaultRoutingLayerId, value, () => RaisePropertyChanged(nameof(DefaultRoutingLayer)));
		}

		[JsonIgnore]
		[DisplayName("Default Tool Shape Layer")]
		public string DefaultToolshapeLayerId
		{
			get => FieldValueOrSystemDefaultLayerId(ref _defaultToolshapeLayerId, SystemToolShapeLayerId);
			set => SetProperty(ref _defaultToolshapeLayerId, value, () => RaisePropertyChanged(nameof(DefaultToolshapeLayer)));
		}

		[JsonIgnore]
		[DisplayName("Default Drilling Layer")]
		public string DefaultDrillingLayerId
		{
			get => FieldValueOrSystemDefaultLayerId(ref _defaultDrillingLayerId, SystemDrillingLayerId);
			set => SetProperty(ref _defaultDrillingLayerId, value, () => RaisePropertyChanged(nameof(DefaultDrillingLayer)));
		}

		[DisplayName("Execute Drillings")]
        public bool ExecuteDrillings
        {
            get => this._executeDrillings;
			set => SetProperty(ref _executeDrillings, value);
        }

		[DisplayName("Default Drilling Diameter")]
		public double DrillingDiameter
		{
			get => this._drillingDiameter;
			set => SetProperty(ref _drillingDiameter, value);
		}

		[Display(Name = "Dxf Export View")]
		public DxfExportView DxfExportView
		{
			get => this._dxfExportView;
			set => SetProperty(ref _dxfExportView, value);
		}

		/// <summary>
		/// Resolved by id on every read, and null when no layer in DxfLayers has that id.
		/// </summary>
		[JsonIgnore]
		[Browsable(false)]
		public DxfLayer DefaultRoutingLayer => this.DxfLayers.FirstOrDefault(x => x.Id == this.DefaultRoutingLayerId);

		[JsonIgnore]
		[Browsable(false)]
		public DxfLayer DefaultToolshapeLayer => this.DxfLayers.FirstOrDefault(x => x.Id == this.DefaultToolshapeLayerId);

		[JsonIgnore]
		[Browsable(false)]
		public DxfLayer DefaultDrillingLayer => this.DxfLayers.FirstOrDefault(x => x.Id == this.DefaultDrillingLayerId);

		/// <summary>
		/// This is the serialized form of the layer collection. The getter returns the same
		/// DxfLayers instance. The setter merges the given layers through AddOrUpdate instead of
		/// replacing the collection, so the seeded system layers stay.
		/// </summary>
		[Browsable(false)]
		public DxfLayers UserDxfLayers
		{
			get => this.DxfLayers;
			set
			{
				this.DxfLayers.AddOrUpdate(value);
				RaisePropertyChanged();
				RaisePropertyChanged(nameof(DxfLayers));
			}
		}

		/// <summary>
		/// This getter has a side effect. When the field is empty or names no layer in DxfLayers,
		/// it rewrites the field with the system layer's id, or with null if that layer is also
		/// absent. For example, a stored routing id whose layer was deleted becomes
		/// SystemRoutingLayerId on the next read.
		/// </summary>
		private string FieldValueOrSystemDefaultLayerId(ref string layerIdField, string systemLayerName)
		{
			// Copied to a local because a ref parameter cannot be captured by the lambda below.
			var layerIdFieldValue = layerIdField;
			if (layerIdField.IsNullOrEmpty() || this.DxfLayers.FirstOrDefault(x => x.Id == layerIdFieldValue) == null)
			{
				layerIdField = this.DxfLayers.FirstOrDefault(x => x.Id == systemLayerName)?.Id;
			}

			return layerIdField;
		}

		public override void ClearCollectionProperties()
		{
			// The predicate is true for every layer that is not a SystemDxfLayer, which separates
			// user layers from the seeded system layers.
			this.DxfLayers.Reduce(x => !(x is SystemDxfLayer));
		}

		public override string Description => @"DXF Generation Settings";

		public override SettingsSection Section => SettingSections.DxfSection;


		public override string this[string columnName]
		{
			get
			{
				// Validates each of the three ids and the layer collection. The DxfLayers case
				// also stores the collection's errors in Error as a side effect.
				return columnName switch
					{
						nameof(DefaultRoutingLayerId) => ValidateLayerId(this.DefaultRoutingLayerId),
						nameof(DefaultToolshapeLayerId) => ValidateLayerId(this.DefaultToolshapeLayerId),
						nameof(DefaultDrillingLayerId) => ValidateLayerId(this.DefaultDrillingLayerId),
						nameof(DxfLayers) => Error = this.DxfLayers.GetErrors(),
						_ => string.Empty
					};
			}
		}

		#endregion

		/// <summary>
		/// Receives ids that already went through the getter's fallback, so an empty id here means
		/// even the matching system layer is missing.
		/// </summary>
		private string ValidateLayerId(string layerId)
		{
			if (layerId.IsNullOrEmpty())
			{
				return @"Layer Id cannot be empty";
			}

			return this.DxfLayers.FirstOrDefault(x => x.Id == layerId) != null ? string.Empty : @"Layer Id does not exist in the list of Dxf Layers";
		}
	}
}
