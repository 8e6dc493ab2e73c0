/*
 * Holds user-scoped construction settings such as the default rivet code, extrusion-related panel
 * and inside-dimension flags, hinge spacing, brace hiding and 19-inch rack dimensions. Private
 * fields carry the defaults, and the properties assign them through SetProperty. DataAnnotations
 * attributes supply the display names and the checks: Required for the rivet code and UnitRange
 * for the numeric values. The class reports ConstructionSection with Sort 10.
 */
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Core.Units;

namespace MILAVEX.CaseDesigner.Core
{
	[DefaultSettingProps(SettingScope.User, saveOnSet:true)]
	public class ConstructionSettings : SettingBase
	{

		#region Setting Overrides

		/// <summary>
		/// Backing fields with their defaults. The three extrusion adjustment flags start off and
		/// brace hiding starts on.
		/// </summary>
		private string _defaultRivetCode = @"SG-91510GE";
		private double _pianoHingeLeftRightSpacing = 10;
		private double _default19InchWidth = 508;
		private double _rackExtrusionPanelOffset = 6;
		private bool _correctEdgeExtrusionGap = false;
		private bool _adjustInsideDimensionsForEdgeExtrusions = false;
		private bool _adjustInsideDimensionsForDoubleAngleExtrusions = false;
		private bool _autoHideBracesForOverlappingBracedCorners = true;
		private double _rackUnitHeight = 44.45;
		private double _additionalTopBottomRackSpace = 2;

		public override int Sort => 10;

		/// <summary>
		/// Required fails validation for null, empty or whitespace-only text, because
		/// RequiredAttribute.AllowEmptyStrings defaults to false.
		/// </summary>
		[Display(Name = "Default Rivet ComponentDbId")]
		[Required]
		public string DefaultRivetCode
		{
			get => this._defaultRivetCode;
			set => SetProperty(ref _defaultRivetCode, value);
		}

		/// <summary>
		/// When set, the edge extrusion gap is subtracted from panels, as the display name states.
		/// Defaults to false.
		/// </summary>
		[Display(Name = "Subtract Edge Extrusion Gap from Panels")]
		public bool CorrectEdgeExtrusionGap {
			get => this._correctEdgeExtrusionGap;
			set => SetProperty(ref _correctEdgeExtrusionGap, value);
		}

		[Display(Name = "Adjust Inside Dimensions for Edge Extrusions")]
		public bool AdjustInsideDimensionsForEdgeExtrusions {
			get => this._adjustInsideDimensionsForEdgeExtrusions;
			set => SetProperty(ref _adjustInsideDimensionsForEdgeExtrusions, value);
		}

		[Display(Name = "Adjust Inside Dimensions for Double Angle Extrusions")]
		public bool AdjustInsideDimensionsForDoubleAngleExtrusions {
			get => this._adjustInsideDimensionsForDoubleAngleExtrusions;
			set => SetProperty(ref _adjustInsideDimensionsForDoubleAngleExtrusions, value);
		}

		/// <summary>
		/// The lower bound of 0 allows no spacing at all, and the default is 10.
		/// </summary>
		[Display(Name = "Piano Hinge Left and Right Spacing")]
		[UnitRange(0, 100, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double PianoHingeLeftRightSpacing
		{
			get => this._pianoHingeLeftRightSpacing;
			set => SetProperty(ref _pianoHingeLeftRightSpacing, value);
		}

		[Display(Name = "Automaticly remove overlapping braces by Braced corners")]
		public bool AutoHideBracesForOverlappingBracedCorners
		{
			get => this._autoHideBracesForOverlappingBracedCorners;
			set => SetProperty(ref _autoHideBracesForOverlappingBracedCorners, value);
		}

		/// <summary>
		/// SettingTemplateParameterName attaches the name Default19InchWidth to this value.
		/// RackExtrusionPanelOffset is the only other setting in this class with such a name. The
		/// range is 400–800 and the default is 508.
		/// </summary>
		[Display(Name = "Default 19\" Width")]
		[UnitRange(400, 800, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		[SettingTemplateParameterName("Default19InchWidth")]
		public double Default19InchWidth
		{
			get => this._default19InchWidth;
			set => SetProperty(ref _default19InchWidth, value);
		}

		/// <summary>
		/// Range 0–10 with a default of 2, so zero extra space is accepted.
		/// </summary>
		[Display(Name = "19\" Additional Top/Bottom Space")]
		[UnitRange(0, 10, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		public double AdditionalTopBottomRackSpace
		{
			get => this._additionalTopBottomRackSpace;
			set => SetProperty(ref _additionalTopBottomRackSpace, value);
		}

		/// <summary>
		/// Range 0–50 with a default of 6. It carries the template parameter name
		/// RackExtrusionPanelOffset.
		/// </summary>
		[Display(Name = "Internal Rack Extrusion Offset")]
		[UnitRange(0, 50, ErrorMessage = @"Value of '{0}' must be in range {1} - {2}{3}")]
		[SettingTemplateParameterName("RackExtrusionPanelOffset")]
		public double RackExtrusionPanelOffset
		{
			get => this._rackExtrusionPanelOffset;
			set => SetProperty(ref _rackExtrusionPanelOffset, value);
		}

		public override string Description => @"Construction Settings";
		public override SettingsSection Section => SettingSections.ConstructionSection;
		/// <summary>
		/// Returns an empty string for every column, so no per-column errors are added beyond the
		/// attributes.
		/// </summary>
		public override string this[string columnName] => @"";
		/// <summary>
		/// Does nothing, because this class holds no collection properties to clear.
		/// </summary>
		public override void ClearCollectionProperties() {}

		#endregion
	}
}
