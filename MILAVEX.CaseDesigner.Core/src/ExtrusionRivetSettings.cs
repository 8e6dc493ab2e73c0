/*
 * Holds company-scoped limits for placing rivets on extrusions: the edge distance, the minimum and
 * maximum spacing between rivets, and the shortest extrusion length that gets rivets. Values live
 * in private fields with defaults and are set through SetProperty. Each value has its own
 * UnitRange bound, and the class sits in ConstructionSection with Sort 30.
 */
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core
{
	[DefaultSettingProps(SettingScope.Company, saveOnSet:true)]
	public class ExtrusionRivetSettings : SettingBase
	{
		#region Setting Overrides

		/// <summary>
		/// Defaults of 80, 120, 250 and 90 each lie inside their property's UnitRange, and the 120
		/// minimum spacing stays below the 250 maximum.
		/// </summary>
		private double _minRivetDistanceSide = 80;
		private double _minRivetDistanceBetween = 120;
		private double _maxRivetDistanceBetween = 250;
		private double _minExtrusionLengthForRivets = 90;

		public override int Sort { get; } = 30;

		[Display(Name = "Minimum Edge Distance")]
		[UnitRange(10, 1000, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double MinRivetDistanceSide
		{
			get => this._minRivetDistanceSide;
			set => SetProperty(ref _minRivetDistanceSide, value);
		}

		[Display(Name = "Minimum Distance Between Rivets")]
		[UnitRange(30, 1000, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double MinRivetDistanceBetween
		{
			get => this._minRivetDistanceBetween;
			set => SetProperty(ref _minRivetDistanceBetween, value);
		}

		/// <summary>
		/// Its 100–1000 range overlaps the 30–1000 range of the minimum spacing. Each attribute
		/// checks only its own property.
		/// </summary>
		[Display(Name = "Maximum Distance Between Rivets")]
		[UnitRange(100, 1000, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double MaxRivetDistanceBetween
		{
			get => this._maxRivetDistanceBetween;
			set => SetProperty(ref _maxRivetDistanceBetween, value);
		}

		[Display(Name = "Minimum Extrusion Length For Rivets")]
		[UnitRange(50, 1000, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double MinExtrusionLengthForRivets
		{
			get => this._minExtrusionLengthForRivets;
			set => SetProperty(ref _minExtrusionLengthForRivets, value);
		}

		/// <summary>
		/// Returns an empty string for every column, so the UnitRange attributes are the only
		/// declared checks.
		/// </summary>
		public override string this[string columnName] => @"";

		public override string Description => @"Extrusion Rivet Settings";

		public override SettingsSection Section => SettingSections.ConstructionSection;

		public override void ClearCollectionProperties() {}

		#endregion
	}
}
