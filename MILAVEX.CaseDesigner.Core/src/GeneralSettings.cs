/*
 * User-scoped settings group covering units, price visibility, default save and export folders,
 * component filtering, dimensioning and report options, plus hidden license details. Each editable
 * value sits in a backing field with a default and is written through the base class's
 * SetProperty. Display attributes supply the label text. The four folder paths start from
 * PathConstants values and carry ValidFolderPath.
 */
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Core.Settings.Models;
using MILAVEX.CaseDesigner.Core.Units;
using MILAVEX.CaseDesigner.Models;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace MILAVEX.CaseDesigner.Core
{
    [DefaultSettingProps(SettingScope.User)]
    public class GeneralSettings : SettingBase
    {
        /// <summary>
        /// Sort, Description and Section are the values this group reports through its base-class
        /// overrides.
        /// </summary>
        public override int Sort => 5;
        public override string Description => "General Settings";
        public override SettingsSection Section => SettingSections.GlobalSection;

        /// <summary>
        /// There is no initializer, so the unit system starts at the enum's zero value unless set.
        /// </summary>
        private UnitSystem _unitSystem;

        [Display(Name = "Unit System")]
        public UnitSystem UnitSystem
        {
            get => _unitSystem;
            set => SetProperty(ref _unitSystem, value);
        }

        /// <summary>
        /// The price label is shown unless this is set.
        /// </summary>
        private bool _isPriceHidden = false;

        [Display(Name = "Hide Price Label")]
        public bool IsPriceHidden
        {
            get => _isPriceHidden;
            set => SetProperty(ref _isPriceHidden, value);
        }

        private string _defaultDocumentSaveFolder = PathConstants.UserDocumentPath;

        [Display(Name = "Document Save Folder")]
        [ValidFolderPath]
        public string DefaultDocumentSaveFolder
        {
            get { return _defaultDocumentSaveFolder; }
            set { SetProperty(ref _defaultDocumentSaveFolder, value); }
        }

        private string _defaultStepExportFolder = PathConstants.DefaultStepExportFolderPath;

        [Display(Name = "Step Export Folder")]
        [ValidFolderPath]
        public string DefaultStepExportFolder
        {
            get { return _defaultStepExportFolder; }
            set { SetProperty(ref _defaultStepExportFolder, value); }
        }

        private string _defaultSnapshotExportFolder = PathConstants.DefaultSnapshotsFolderPath;

        [Display(Name = "Snapshot Export Folder")]
        [ValidFolderPath]
        public string DefaultSnapshotExportFolder
        {
            get { return _defaultSnapshotExportFolder; }
            set { SetProperty(ref _defaultSnapshotExportFolder, value); }
        }

        private string _dxfOutputFolder = PathConstants.DefaultDxfExportFolderPath;

        [Display(Name = "Default Dxf Export Folder")]
        [ValidFolderPath]
        public string DxfOutputFolder
        {
            get { return _dxfOutputFolder; }
            set { SetProperty(ref _dxfOutputFolder, value); }
        }

        /// <summary>
        /// Filtering component lists by sales region is on by default.
        /// </summary>
        private bool _filterBySalesRegionAvailability = true;

        [Display(Name = "Filter Component Lists By Sales Region Availability")]
        public bool FilterBySalesRegionAvailability
        {
            get { return _filterBySalesRegionAvailability; }
            set { SetProperty(ref _filterBySalesRegionAvailability, value); }
        }

        /// <summary>
        /// Hardware dimensioning defaults to ExtrusionApertures.
        /// </summary>
        private ComponentDimensioningStrategy _componentDimensioningStrategy = ComponentDimensioningStrategy.ExtrusionApertures;

        [Display(Name = "Hardware Dimensioning Strategy")]
        public ComponentDimensioningStrategy ComponentDimensioningStrategy
        {
            get => _componentDimensioningStrategy;
            set => SetProperty(ref _componentDimensioningStrategy, value);
        }

        /// <summary>
        /// Outside dimension lines stay off in snapshot reports by default.
        /// </summary>
        private bool _showModelDimensionLinesInSnapshotReport = false;
        [Display(Name = "Show Model Outside Dimension lines in Snapshot Report")]
        public bool ShowModelDimensionLinesInSnapshotReport
        {
            get => _showModelDimensionLinesInSnapshotReport;
            set => SetProperty(ref _showModelDimensionLinesInSnapshotReport, value);
        }

        /// <summary>
        /// The hardware tooltip is shown by default.
        /// </summary>
        private bool _showHardwareSpecificationsTooltip = true;
        [Display(Name = "Show Hardware Specifications Tooltip")]
        public bool ShowHardwareSpecificationsTooltip
        {
            get => _showHardwareSpecificationsTooltip;
            set => SetProperty(ref _showHardwareSpecificationsTooltip, value);
        }

        /// <summary>
        /// The license fields are plain auto-properties set directly, not through SetProperty;
        /// Browsable(false) keeps them out of property grids.
        /// </summary>
        [Browsable(false)]
        public string? LicensedCustomerId { get; set; }
        
        /// <summary>
        /// ReadOnly(true) marks the value as read-only for designers and grids, but the public
        /// setter still lets code write it.
        /// </summary>
        [Browsable(false)]
        [ReadOnly(true)]
        public string? LicensedCustomerName { get; set; }
        
        [Browsable(false)]
        [ReadOnly(true)]
        public string? LicensedCustomerEmail { get; set; }
        
        [Browsable(false)]
        [ReadOnly(true)]
        public string? LicensedCustomerSalesRegion { get; set; }
        

        /// <summary>
        /// No property here is a collection, so there is nothing to clear.
        /// </summary>
        public override void ClearCollectionProperties() { }

        /// <summary>
        /// Returns an empty string for every property name, so this override reports no
        /// per-property message.
        /// </summary>
        [SuppressMessage("Design", "CA1043:Use Integral Or String Argument For Indexers", Justification = "Index based validation based on property name")]
        public override string this[string columnName] => "";
    }
}
