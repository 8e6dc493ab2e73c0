/*
 * Supplies DevExpress property grid metadata for several settings types. Each static BuildMetadata
 * overload takes a MetadataBuilder for one type and assigns named editor templates or converters
 * to that type's properties. SharedSettingsMetaData adds this class to a metadata locator, and
 * SettingsScreenMainView installs that locator as the default, so these rules apply whenever the
 * grid shows one of these types. Editor names are plain strings, so the compiler does not catch a
 * name that matches no template.
 */
using DevExpress.Mvvm.DataAnnotations;
using MILAVEX.CaseDesigner.Core;
using MILAVEX.CaseDesigner.Core.Settings;
using MILAVEX.CaseDesigner.Models;
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Modules.SettingsScreen.Views
{
    /// <summary>
    /// Class containing meta data for types of settings
    /// </summary>
    public class CustomSettingsMetaData
    {
        /// <summary>
        /// Builds the meta data for <see cref="CastorSettings"/>
        /// </summary>
        public static void BuildMetadata(MetadataBuilder<CastorSettings> builder)
        {
            // Each of these distance values gets the UnitsAwareInputEditor instead of the default
            // editor.
            builder.Property(x => x.CastorOnCastorBoardSideOffset).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.StripeCastorBoardSideOffset).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.StripeCastorBoardWidth).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.EdgeCastorSideOffset).PropertyGridEditor("UnitsAwareInputEditor");
        }


        /// <summary>
        /// Builds the meta data for <see cref="ConstructionSettings"/>
        /// </summary>
        public static void BuildMetadata(
            MetadataBuilder<ConstructionSettings> builder)
        {
            // The rivet code is picked through a fastener lookup editor, while the remaining
            // dimension settings use the units-aware editor.
            builder.Property(x => x.DefaultRivetCode).PropertyGridEditor("FastenerLookupPropertyEditor");
            builder.Property(x => x.Default19InchWidth).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.RackExtrusionPanelOffset).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.PianoHingeLeftRightSpacing).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.AdditionalTopBottomRackSpace).PropertyGridEditor("UnitsAwareInputEditor");
        }

        /// <summary>
        /// Builds the meta data for <see cref="DxfLayer"/>
        /// </summary>
        public static void BuildMetadata(MetadataBuilder<DxfLayer> builder)
        {
            // The Color property is converted with ColorTypeConverter to
            // System.Windows.Media.Color for display and editing.
            builder.Property(x => x.Color).TypeConverter<ColorTypeConverter>().ConvertTo(typeof(System.Windows.Media.Color));
            // This editor is set on the builder itself, not on a property, so it applies to the
            // DxfLayer value as a whole.
            builder.PropertyGridEditor("DxfLayerPropertyEditor");
        }

        /// <summary>
        /// Builds the meta data for <see cref="DxfGenerationSettings"/>
        /// </summary>
        public static void BuildMetadata(
            MetadataBuilder<DxfGenerationSettings> builder)
        {
            // The three default layer ids are picked from a DXF layer lookup instead of being
            // typed in directly.
            builder.Property(x => x.DefaultDrillingLayerId).PropertyGridEditor("DxfLayerLookupPropertyEditor");
            builder.Property(x => x.DefaultRoutingLayerId).PropertyGridEditor("DxfLayerLookupPropertyEditor");
            builder.Property(x => x.DefaultToolshapeLayerId).PropertyGridEditor("DxfLayerLookupPropertyEditor");
        }

        /// <summary>
        /// Builds the meta data for <see cref="ExtrusionRivetSettings"/>
        /// </summary>
        public static void BuildMetadata(
            MetadataBuilder<ExtrusionRivetSettings> builder)
        {
            // All rivet spacing and length limits use the units-aware editor.
            builder.Property(x => x.MaxRivetDistanceBetween).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.MinRivetDistanceBetween).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.MinRivetDistanceSide).PropertyGridEditor("UnitsAwareInputEditor");
            builder.Property(x => x.MinExtrusionLengthForRivets).PropertyGridEditor("UnitsAwareInputEditor");
        }

        /// <summary>
        /// Builds the meta data for <see cref="GeneralSettings"/>
        /// </summary>
        public static void BuildMetadata(
            MetadataBuilder<GeneralSettings> builder)
        {
            // Folder path settings use a browse editor.
            builder.Property(x => x.DefaultDocumentSaveFolder).PropertyGridEditor("BrowseFolderEditor");
            builder.Property(x => x.DefaultStepExportFolder).PropertyGridEditor("BrowseFolderEditor");
            builder.Property(x => x.DefaultSnapshotExportFolder).PropertyGridEditor("BrowseFolderEditor");
            builder.Property(x => x.DxfOutputFolder).PropertyGridEditor("BrowseFolderEditor");
        }

        /// <summary>
        /// Builds the global meta data <see cref="SettingBase"/>
        /// </summary>
        public static void BuildMetadata(MetadataBuilder<SettingBase> builder)
        {
        }
    }
}
