/*
 * Holds company-scoped settings for castors and castor boards: three side offsets, a board width
 * and a flag for automatic edge castor placement. Each property reads a private backing field that
 * carries its default and writes through SetProperty from SettingBase. Bounds come only from the
 * UnitRange attributes, since the indexer adds no per-property checks.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core
{
	[DefaultSettingProps(SettingScope.Company, saveOnSet:true)]
	public class CastorSettings : SettingBase
	{
		/// <summary>
		/// Sort key 20. ConstructionSettings (10) and ExtrusionRivetSettings (30) also report
		/// ConstructionSection, so these three classes differ by this value.
		/// </summary>
		public override int Sort => 20;

		[Display(Name = "Stripe Castor Board Side Offset")]
		[UnitRange(30, 400, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double StripeCastorBoardSideOffset
		{
			get => this._stripeCastorBoardSideOffset;
			set => SetProperty(ref _stripeCastorBoardSideOffset, value);
		}

		[Display(Name = "Castor on Castor Board Side Offset")]
		[UnitRange(30, 1000, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double CastorOnCastorBoardSideOffset
		{
			get => this._castorOnCastorBoardSideOffset;
			set => SetProperty(ref _castorOnCastorBoardSideOffset, value);
		}

        /// <summary>
        /// Browsable(false) keeps this width out of property-grid editors. It is still a public,
        /// range-checked setting with a default of 120.
        /// </summary>
        [Browsable(false)]
        [Display(Name = "Stripe Castor Board Width")]
        [UnitRange(80, 250, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
        public double StripeCastorBoardWidth
        {
            get => this._stripeCastorBoardWidth;
            set => SetProperty(ref _stripeCastorBoardWidth, value);
        }

		[Display(Name = "Automaticly (re)-position Edge Castors")]
		public bool AutoPositionEdgeCastors
		{
			get => this._autoPositionEdgeCastors;
			set => SetProperty(ref _autoPositionEdgeCastors, value);
		}

		[Display(Name = "Edge Castor Side Offset")]
		[UnitRange(30, 400, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double EdgeCastorSideOffset
		{
			get => this._edgeCastorSideOffset;
			set => SetProperty(ref _edgeCastorSideOffset, value);
		}

		#region Setting Overrides

		/// <summary>
		/// Initial values, each inside its property's UnitRange. For example, the stripe board
		/// offset starts at 40 within its 30–400 range, and the edge castor offset starts at 80
		/// within 30–400.
		/// </summary>
		private double _castorOnCastorBoardSideOffset = 60;
		private double _stripeCastorBoardSideOffset = 40;
		private double _stripeCastorBoardWidth = 120;
		private bool _autoPositionEdgeCastors = true;
		private double _edgeCastorSideOffset = 80;

		/// <summary>
		/// Reports no error for any column name, so the attribute bounds are the only checks
		/// declared for this class.
		/// </summary>
		public override string this[string columnName] => @"";

		public override string Description => @"Castor and Castor Board Settings";
		public override SettingsSection Section => SettingSections.ConstructionSection;
		public override void ClearCollectionProperties() {}

		#endregion
	}
}
