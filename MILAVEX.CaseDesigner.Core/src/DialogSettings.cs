/*
 * User-scoped setting, sorted at 40 in the global section, that chooses where the right-click
 * hardware popup opens on the design surface.
 */
using System.ComponentModel.DataAnnotations;
using MILAVEX.CaseDesigner.Core.Dialogs;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core
{
	/// <summary>
	/// Where the popups of the design surface open.
	/// </summary>
	[DefaultSettingProps(SettingScope.User)]
	public class DialogSettings : SettingBase
	{
		public override int Sort => 40;

		[Display(Name = "Right Click Hardware Popup Position")]
		public PupupPosition RightClickHardwarePopupPosition
		{
			get => this._rightClickHardwarePopupPosition;
			set => SetProperty(ref _rightClickHardwarePopupPosition, value);
		}

		/// <summary>
		/// Initial value, so a new settings object places the popup at the mouse cursor.
		/// </summary>
		private PupupPosition _rightClickHardwarePopupPosition = PupupPosition.MouseCursor;

		public override string this[string columnName] => @"";

		public override string Description => @"Dialog Settings";
		public override SettingsSection Section => SettingSections.GlobalSection;
		/// <summary>
		/// This setting holds no collection properties, so there is nothing to clear.
		/// </summary>
		public override void ClearCollectionProperties() {}
	}
}
