/*
 * User-scoped settings recording whether the out-of-box experience still has to run and the
 * application version of its last completed run.
 */
using System;
using System.ComponentModel;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;

namespace MILAVEX.CaseDesigner.Core.Features.OOBE
{
    [DefaultSettingProps(SettingScope.User, false)]
    public class OobeSettings : SettingBase
    {
        [Browsable(false)]
        public bool OobeEnabled { get; set; } = true;

        [Browsable(false)] 
        public Version LastExecutionVersion { get; set; }
        
        public override string this[string columnName] => "";

        public override int Sort => default;

        public override bool IsVisibleInUI => default;

        public override void ClearCollectionProperties()
        {
        }

        public override string Description { get; } = "OOBE Settings";

        public override SettingsSection Section { get; } = 
            SettingSections.GlobalSection;
    }
}
