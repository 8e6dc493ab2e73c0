/*
 * Maps icon names to the string keys of vector images held in the application's resources, and
 * exposes each image in two forms built on those keys. Each constant holds a key. The matching
 * DrawingImage property passes that key to DrawingImageHelper.GetDrawingImage on every read and
 * throws InvalidOperationException when the call yields null. The matching byte property converts
 * that image once through DrawingImageHelper.ToByteArray, with the argument 40, and keeps the
 * array in a private static field for all later reads. Data flows from key to image lookup to byte
 * conversion, and the only shared state is the set of lazily filled array fields, which nothing
 * here clears.
 */
using System;
using System.Windows.Media;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Core;

/// <summary>
/// Static holder, so no instance is ever created and all state lives in the private static
/// byte-array fields further down. Those fields start as null and are filled one at a time on first
/// use, so loading the class itself runs no resource lookup and no image conversion.
/// </summary>
public static class IconResources
{
    /// <summary>
    /// Each constant below is a resource key built from the member name plus the suffix
    /// DrawingImage; About, for example, holds "AboutDrawingImage". The getters further down pass
    /// these values on unchanged, so a key here must match the key under which the image is
    /// registered, or the matching getter throws when read.
    /// </summary>
    public const string About = "AboutDrawingImage";
    /// <summary>
    /// Because these are const fields, the compiler copies each string into every assembly that
    /// reads it. Changing a value here only reaches another assembly once that assembly is rebuilt
    /// as well.
    /// </summary>
    public const string AddAdditionalComponent = "AddAdditionalComponentDrawingImage";
    /// <summary>
    /// Add, AddPart and AddAdditionalComponent differ only in the text before the suffix. The
    /// getters throw only when the lookup returns null, so a mistyped key that happens to match
    /// another existing resource is not caught here.
    /// </summary>
    public const string Add = "AddDrawingImage";
    public const string AdditionalComponents = "AdditionalComponentsDrawingImage";
    public const string AddPart = "AddPartDrawingImage";
    public const string AdvancedProperties = "AdvancedPropertiesDrawingImage";
    public const string AngleExtrusions = "AngleExtrusionsDrawingImage";
    public const string AxisSelection = "AxisSelectionDrawingImage";
    /// <summary>
    /// BomAlt and Bom are distinct keys with distinct getters and caches. The Alt part sits before
    /// the suffix, giving "BomAltDrawingImage", and no code here derives one key from the other.
    /// </summary>
    public const string BomAlt = "BomAltDrawingImage";
    public const string Bom = "BomDrawingImage";
    /// <summary>
    /// From here on, the Enabled and Disabled keys come in pairs that differ only in that word,
    /// such as BottomBaseDisabled and BottomBaseEnabled. Code that shows one of the two according
    /// to a flag must pick the constant itself, because no member of this class takes such a flag.
    /// </summary>
    public const string BottomBaseDisabled = "BottomBaseDisabledDrawingImage";
    public const string BottomBaseEnabled = "BottomBaseEnabledDrawingImage";
    /// <summary>
    /// BottomFrontLid, BottomLid and BottomRearLid each have both states as separate literals, so
    /// six resources must exist for all six getters in this group to read without throwing.
    /// </summary>
    public const string BottomFrontLidDisabled = "BottomFrontLidDisabledDrawingImage";
    public const string BottomFrontLidEnabled = "BottomFrontLidEnabledDrawingImage";
    public const string BottomLidDisabled = "BottomLidDisabledDrawingImage";
    public const string BottomLidEnabled = "BottomLidEnabledDrawingImage";
    public const string BottomRearBaseDisabled = "BottomRearBaseDisabledDrawingImage";
    public const string BottomRearBaseEnabled = "BottomRearBaseEnabledDrawingImage";
    public const string BottomRearLidDisabled = "BottomRearLidDisabledDrawingImage";
    public const string BottomRearLidEnabled = "BottomRearLidEnabledDrawingImage";
    /// <summary>
    /// Braces and BrowsePicture are single keys with no paired state; each has exactly one getter
    /// and one cached byte property further down.
    /// </summary>
    public const string Braces = "BracesDrawingImage";
    public const string BrowsePicture = "BrowsePictureDrawingImage";
    public const string Calculation = "CalculationDrawingImage";
    public const string CalculationSettings = "CalculationSettingsDrawingImage";
    /// <summary>
    /// CaseDesignerLogo is looked up and converted exactly like the toolbar keys. Nothing in this
    /// class treats logos, backgrounds or splash images differently, so they also go through
    /// ToByteArray with the same 40 argument.
    /// </summary>
    public const string CaseDesignerLogo = "CaseDesignerLogoDrawingImage";
    public const string CastorBoards = "CastorBoardsDrawingImage";
    public const string Castors = "CastorsDrawingImage";
    public const string Catalog = "CatalogDrawingImage";
    /// <summary>
    /// CenterX and CenterY differ by a single axis letter before the suffix. The same axis-letter
    /// pattern recurs in the Mirror, Size and MoveXy keys, and each variant is its own key with its
    /// own getter, not a parameter.
    /// </summary>
    public const string CenterX = "CenterXDrawingImage";
    public const string CenterY = "CenterYDrawingImage";
    public const string Combo = "ComboDrawingImage";
    public const string ComboSplitLid = "ComboSplitLidDrawingImage";
    /// <summary>
    /// ComponentsHidden and ComponentsVisible form a two-state pair like the Enabled/Disabled ones
    /// but use other words, so searching for Enabled or Disabled alone will not find every
    /// two-state icon here.
    /// </summary>
    public const string ComponentsHidden = "ComponentsHiddenDrawingImage";
    public const string ComponentsVisible = "ComponentsVisibleDrawingImage";
    public const string ConstructionSettings = "ConstructionSettingsDrawingImage";
    public const string CornerCastors = "CornerCastorsDrawingImage";
    public const string Corners = "CornersDrawingImage";
    /// <summary>
    /// CoverEdgeExtrusion and DontCoverEdgeExtrusion further down are separate resources; neither
    /// is produced from the other, and both must be present for both getters to succeed.
    /// </summary>
    public const string CoverEdgeExtrusion = "CoverEdgeExtrusionDrawingImage";
    public const string DataTransferSettings = "DataTransferSettingsDrawingImage";
    public const string Delete = "DeleteDrawingImage";
    public const string DeleteHardware = "DeleteHardwareDrawingImage";
    public const string Details = "DetailsDrawingImage";
    public const string Dimensions = "DimensionsDrawingImage";
    public const string Dishes = "DishesDrawingImage";
    /// <summary>
    /// DocumentSettings, DrillingSettings, DxfSettings and the other Settings keys are unrelated
    /// literals that happen to share a word. No code groups them, and each is looked up alone.
    /// </summary>
    public const string DocumentSettings = "DocumentSettingsDrawingImage";
    public const string DontCoverEdgeExtrusion = "DontCoverEdgeExtrusionDrawingImage";
    public const string Drill = "DrillDrawingImage";
    public const string DrillingSettings = "DrillingSettingsDrawingImage";
    public const string DuplicateComponent = "DuplicateComponentDrawingImage";
    /// <summary>
    /// Dxf, DxfSettings and ExportDxf are three independent keys as far as this class goes; since
    /// every key is a literal, none is built from another at run time.
    /// </summary>
    public const string Dxf = "DxfDrawingImage";
    public const string DxfSettings = "DxfSettingsDrawingImage";
    public const string EdgeExtrusions = "EdgeExtrusionsDrawingImage";
    /// <summary>
    /// ExportAsset and ImportAsset, and likewise ExportComponentProperties and
    /// ImportComponentProperties, are mirrored names but separate keys. Removing one resource
    /// breaks only its own getter and byte property.
    /// </summary>
    public const string ExportAsset = "ExportAssetDrawingImage";
    public const string ExportComponentProperties = "ExportComponentPropertiesDrawingImage";
    public const string ExportDocx = "ExportDocxDrawingImage";
    public const string ExportDxf = "ExportDxfDrawingImage";
    public const string ExportPdf = "ExportPdfDrawingImage";
    public const string ExportStep = "ExportStepDrawingImage";
    /// <summary>
    /// ExportToCSV, ExportToDOC, ExportToPDF and ExportToXLS use upper-case format names and an
    /// extra To, while ExportPdf, ExportDocx and ExportXlsx use mixed case. The two sets are
    /// separate keys, so ExportPdf and ExportToPDF each need their own resource entry.
    /// </summary>
    public const string ExportToCSV = "ExportToCSVDrawingImage";
    public const string ExportToDOC = "ExportToDOCDrawingImage";
    public const string ExportToPDF = "ExportToPDFDrawingImage";
    public const string ExportToXLS = "ExportToXLSDrawingImage";
    public const string ExportVcm = "ExportVcmDrawingImage";
    public const string ExportXlsx = "ExportXlsxDrawingImage";
    public const string Extrusions = "ExtrusionsDrawingImage";
    /// <summary>
    /// EyeShut stands alone; it has no open counterpart among these keys, so it is not part of any
    /// two-state pair.
    /// </summary>
    public const string EyeShut = "EyeShutDrawingImage";
    public const string Fasteners = "FastenersDrawingImage";
    public const string Feedback = "FeedbackDrawingImage";
    public const string FeedbackSettings = "FeedbackSettingsDrawingImage";
    public const string Feet = "FeetDrawingImage";
    public const string Foam = "FoamDrawingImage";
    /// <summary>
    /// FrontLidDisabled and FrontLidEnabled have no Bottom or Top prefix and are keys of their own,
    /// separate from BottomFrontLid and the Top lid pairs.
    /// </summary>
    public const string FrontLidDisabled = "FrontLidDisabledDrawingImage";
    public const string FrontLidEnabled = "FrontLidEnabledDrawingImage";
    public const string GlobalSettings = "GlobalSettingsDrawingImage";
    public const string Handles = "HandlesDrawingImage";
    public const string Hardware = "HardwareDrawingImage";
    public const string Hinges = "HingesDrawingImage";
    public const string Home = "HomeDrawingImage";
    public const string ImportAsset = "ImportAssetDrawingImage";
    public const string ImportComponentProperties = "ImportComponentPropertiesDrawingImage";
    /// <summary>
    /// Import holds "ImportDrawingImage", so its getter is named ImportDrawingImage, the same text
    /// as the key. That naming holds for every constant and getter in this class.
    /// </summary>
    public const string Import = "ImportDrawingImage";
    public const string InnerDimensions = "InnerDimensionsDrawingImage";
    public const string Latches = "LatchesDrawingImage";
    public const string LicenseSettings = "LicenseSettingsDrawingImage";
    public const string Load = "LoadDrawingImage";
    /// <summary>
    /// The three LockCentered keys differ in word order and in the extra Lid in
    /// LockCenteredVerticalLidSplit; each word sequence is looked up exactly as spelled.
    /// </summary>
    public const string LockCenteredHorizontalSplit = "LockCenteredHorizontalSplitDrawingImage";
    public const string LockCenteredVerticalLidSplit = "LockCenteredVerticalLidSplitDrawingImage";
    public const string LockCenteredVerticalSplit = "LockCenteredVerticalSplitDrawingImage";
    public const string LogoPlate = "LogoPlateDrawingImage";
    public const string Materials = "MaterialsDrawingImage";
    /// <summary>
    /// The nine mirror keys split into three with Parent before the plane letters and six without
    /// it, such as MirrorParentXY beside MirrorXY. Adding another variant means adding a constant,
    /// a DrawingImage getter, and a byte field with its property.
    /// </summary>
    public const string MirrorParentXY = "MirrorParentXYDrawingImage";
    public const string MirrorParentXZ = "MirrorParentXZDrawingImage";
    public const string MirrorParentYZ = "MirrorParentYZDrawingImage";
    public const string MirrorX = "MirrorXDrawingImage";
    public const string MirrorXY = "MirrorXYDrawingImage";
    public const string MirrorXZ = "MirrorXZDrawingImage";
    public const string MirrorY = "MirrorYDrawingImage";
    public const string MirrorYZ = "MirrorYZDrawingImage";
    public const string MirrorZ = "MirrorZDrawingImage";
    public const string Miscellaneous = "MiscellaneousDrawingImage";
    /// <summary>
    /// MissingImage, and NoImage three lines down, are ordinary keys too. If either resource is
    /// absent its getter throws like any other, so code that reaches for one of them after another
    /// lookup fails gets an exception, not a placeholder.
    /// </summary>
    public const string MissingImage = "MissingImageDrawingImage";
    public const string MoveXy = "MoveXyDrawingImage";
    public const string New = "NewDrawingImage";
    public const string NoImage = "NoImageDrawingImage";
    /// <summary>
    /// NoValue and NoWheels share the No prefix with NoImage, but this class gives them no shared
    /// handling; each is a plain key.
    /// </summary>
    public const string NoValue = "NoValueDrawingImage";
    public const string NoWheels = "NoWheelsDrawingImage";
    public const string Origin = "OriginDrawingImage";
    public const string OrthoViewMode = "OrthoViewModeDrawingImage";
    public const string OuterDimensions = "OuterDimensionsDrawingImage";
    public const string PaddingAlt = "PaddingAltDrawingImage";
    public const string Padding = "PaddingDrawingImage";
    public const string Panels = "PanelsDrawingImage";
    /// <summary>
    /// The WelreDex keys sit between Panels and PerspectiveViewMode rather than in strict
    /// alphabetical order. Order carries no meaning here, since every lookup goes by key string
    /// alone.
    /// </summary>
    public const string WelreDexGlobeIconColored = "WelreDexGlobeIconColoredDrawingImage";
    public const string WelreDexGlobeIcon = "WelreDexGlobeIconDrawingImage";
    public const string WelreDexLogo = "WelreDexLogoDrawingImage";
    public const string PerspectiveViewMode = "PerspectiveViewModeDrawingImage";
    public const string PickFace = "PickFaceDrawingImage";
    public const string PickHole = "PickHoleDrawingImage";
    public const string Presets = "PresetsDrawingImage";
    public const string Pricing = "PricingDrawingImage";
    public const string Print = "PrintDrawingImage";
    public const string Publish = "PublishDrawingImage";
    /// <summary>
    /// Rack19Inch keeps the digits inside the name, giving the key "Rack19InchDrawingImage". The
    /// rack keys that follow spell out combinations such as RackFrontBack and RackFrontBackTop as
    /// separate literals.
    /// </summary>
    public const string Rack19Inch = "Rack19InchDrawingImage";
    public const string RackDoubleUnitHeight = "RackDoubleUnitHeightDrawingImage";
    public const string RackExtrusionBack = "RackExtrusionBackDrawingImage";
    public const string RackExtrusionFront = "RackExtrusionFrontDrawingImage";
    public const string RackExtrusionPanelOffset = "RackExtrusionPanelOffsetDrawingImage";
    public const string RackExtrusionTop = "RackExtrusionTopDrawingImage";
    /// <summary>
    /// RackFrontBackTop, RackFrontTopBack and RackTopFrontBack hold the same three words in
    /// different orders and are three distinct keys. Swapping two of them in calling code raises no
    /// error here, as long as all three resources exist.
    /// </summary>
    public const string RackFrontBack = "RackFrontBackDrawingImage";
    public const string RackFrontBackTop = "RackFrontBackTopDrawingImage";
    public const string RackFront = "RackFrontDrawingImage";
    public const string RackFrontTopBack = "RackFrontTopBackDrawingImage";
    public const string RackFrontTop = "RackFrontTopDrawingImage";
    public const string RackTopFrontBack = "RackTopFrontBackDrawingImage";
    public const string RackTopFront = "RackTopFrontDrawingImage";
    /// <summary>
    /// The five RackUnit keys each name a different measurement. None is computed from another, so
    /// each needs its own resource.
    /// </summary>
    public const string RackUnitBaseDepth = "RackUnitBaseDepthDrawingImage";
    public const string RackUnitBaseHeight = "RackUnitBaseHeightDrawingImage";
    public const string RackUnitHeight = "RackUnitHeightDrawingImage";
    public const string RackUnitMidSectionDepth = "RackUnitMidSectionDepthDrawingImage";
    public const string RackUnitMidSectionHeight = "RackUnitMidSectionHeightDrawingImage";
    /// <summary>
    /// RearBase and RearLid come as Enabled/Disabled pairs without a Bottom or Top prefix. They are
    /// separate from the BottomRear and TopRear pairs, whose keys carry that prefix.
    /// </summary>
    public const string RearBaseDisabled = "RearBaseDisabledDrawingImage";
    public const string RearBaseEnabled = "RearBaseEnabledDrawingImage";
    public const string RearLidDisabled = "RearLidDisabledDrawingImage";
    public const string RearLidEnabled = "RearLidEnabledDrawingImage";
    public const string RecessedCastors = "RecessedCastorsDrawingImage";
    public const string RegenerateModel = "RegenerateModelDrawingImage";
    public const string ReportDesign = "ReportDesignDrawingImage";
    public const string ReportExtrusionsCuttingListAlt = "ReportExtrusionsCuttingListAltDrawingImage";
    public const string ReportExtrusionsCuttingList = "ReportExtrusionsCuttingListDrawingImage";
    public const string Reports = "ReportsDrawingImage";
    public const string RevertToDefaults = "RevertToDefaultsDrawingImage";
    /// <summary>
    /// RotateCCW and RotateCW differ only by the leading C, giving "RotateCCWDrawingImage" and
    /// "RotateCWDrawingImage". Confusing them compiles and runs without any error from this class.
    /// </summary>
    public const string RotateCCW = "RotateCCWDrawingImage";
    public const string RotateCW = "RotateCWDrawingImage";
    /// <summary>
    /// SaveAs, Save, SaveLocal and SaveSettings share the Save prefix but are four independent keys
    /// with four getters and four caches.
    /// </summary>
    public const string SaveAs = "SaveAsDrawingImage";
    public const string Save = "SaveDrawingImage";
    public const string SaveLocal = "SaveLocalDrawingImage";
    public const string SaveSettings = "SaveSettingsDrawingImage";
    public const string ScreenCapture = "ScreenCaptureDrawingImage";
    /// <summary>
    /// ScreenMode2D and ScreenMode3D keep the digit and D inside the key, for example
    /// "ScreenMode2DDrawingImage".
    /// </summary>
    public const string ScreenMode2D = "ScreenMode2DDrawingImage";
    public const string ScreenMode3D = "ScreenMode3DDrawingImage";
    public const string SearchResults = "SearchResultsDrawingImage";
    public const string Settings = "SettingsDrawingImage";
    /// <summary>
    /// The four SizeLid keys name sides of a lid, and SizeU, SizeX, SizeY and SizeZ follow. Each is
    /// a literal, so there is no indexed access by side or axis.
    /// </summary>
    public const string SizeBottomLid = "SizeBottomLidDrawingImage";
    public const string SizeLeftLid = "SizeLeftLidDrawingImage";
    public const string SizeRightLid = "SizeRightLidDrawingImage";
    public const string SizeTopLid = "SizeTopLidDrawingImage";
    public const string SizeU = "SizeUDrawingImage";
    public const string SizeX = "SizeXDrawingImage";
    public const string SizeY = "SizeYDrawingImage";
    public const string SizeZ = "SizeZDrawingImage";
    /// <summary>
    /// The Slamlid keys write lid in lower case inside Slamlid but use HLid and VLid with a capital
    /// L, and Midsection with a lower-case s while the VMidSection keys further down use a capital
    /// S. These spellings go into the key strings exactly as written.
    /// </summary>
    public const string SlamlidBottomBaseDisabled = "SlamlidBottomBaseDisabledDrawingImage";
    public const string SlamlidBottomBaseEnabled = "SlamlidBottomBaseEnabledDrawingImage";
    public const string SlamlidHLidDisabled = "SlamlidHLidDisabledDrawingImage";
    public const string SlamlidHLidEnabled = "SlamlidHLidEnabledDrawingImage";
    public const string SlamlidRearBaseDisabled = "SlamlidRearBaseDisabledDrawingImage";
    public const string SlamlidRearBaseEnabled = "SlamlidRearBaseEnabledDrawingImage";
    public const string SlamlidVLidDisabled = "SlamlidVLidDisabledDrawingImage";
    public const string SlamlidVLidEnabled = "SlamlidVLidEnabledDrawingImage";
    public const string SlamlidVMidsectionDisabled = "SlamlidVMidsectionDisabledDrawingImage";
    public const string SlamlidVMidsectionEnabled = "SlamlidVMidsectionEnabledDrawingImage";
    public const string SnapLine = "SnapLineDrawingImage";
    public const string Snapshots = "SnapshotsDrawingImage";
    /// <summary>
    /// SplashBackground and Thumbnail are looked up and cached like every toolbar icon; the class
    /// attaches no size or purpose to them beyond the shared 40 argument used for byte conversion.
    /// </summary>
    public const string SplashBackground = "SplashBackgroundDrawingImage";
    public const string Thumbnail = "ThumbnailDrawingImage";
    public const string ToggleDimensions = "ToggleDimensionsDrawingImage";
    public const string ToolShape = "ToolShapeDrawingImage";
    /// <summary>
    /// The Top pairs mirror the Bottom pairs above (TopBase, TopFrontBase, TopLid, TopRearBase,
    /// TopRearLid), each with both states as separate keys.
    /// </summary>
    public const string TopBaseDisabled = "TopBaseDisabledDrawingImage";
    public const string TopBaseEnabled = "TopBaseEnabledDrawingImage";
    public const string TopFrontBaseDisabled = "TopFrontBaseDisabledDrawingImage";
    public const string TopFrontBaseEnabled = "TopFrontBaseEnabledDrawingImage";
    public const string TopLidDisabled = "TopLidDisabledDrawingImage";
    public const string TopLidEnabled = "TopLidEnabledDrawingImage";
    public const string TopRearBaseDisabled = "TopRearBaseDisabledDrawingImage";
    public const string TopRearBaseEnabled = "TopRearBaseEnabledDrawingImage";
    public const string TopRearLidDisabled = "TopRearLidDisabledDrawingImage";
    public const string TopRearLidEnabled = "TopRearLidEnabledDrawingImage";
    public const string Trunk = "TrunkDrawingImage";
    public const string Tutorial = "TutorialDrawingImage";
    public const string UpDown = "UpDownDrawingImage";
    public const string User = "UserDrawingImage";
    /// <summary>
    /// The three VMidSection pairs are numbered 1 to 3 inside the name. There is no array or index,
    /// so a fourth section would need two more constants and their matching members.
    /// </summary>
    public const string VMidSection1Disabled = "VMidSection1DisabledDrawingImage";
    public const string VMidSection1Enabled = "VMidSection1EnabledDrawingImage";
    public const string VMidSection2Disabled = "VMidSection2DisabledDrawingImage";
    public const string VMidSection2Enabled = "VMidSection2EnabledDrawingImage";
    public const string VMidSection3Disabled = "VMidSection3DisabledDrawingImage";
    public const string VMidSection3Enabled = "VMidSection3EnabledDrawingImage";
    public const string WheelPlate = "WheelPlateDrawingImage";
    public const string Wheels = "WheelsDrawingImage";
    /// <summary>
    /// ZeroAll is the last key. A new icon needs a constant in this block, a getter in the next
    /// block, and a field plus property in the block after that, since nothing here generates the
    /// later members from this list.
    /// </summary>
    public const string ZeroAll = "ZeroAllDrawingImage";

    /// <summary>
    /// Each getter below passes its constant to DrawingImageHelper.GetDrawingImage on every access
    /// and stores nothing, so two reads make two helper calls. For example, AboutDrawingImage
    /// passes "AboutDrawingImage"; a non-null result is returned as is, and a null result runs the
    /// throw expression instead.
    /// </summary>
    public static DrawingImage AboutDrawingImage => DrawingImageHelper.GetDrawingImage(About) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AboutDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The error text applies nameof to the getter, which yields the getter's name at compile time.
    /// Since every getter name equals its key string, the message for
    /// AddAdditionalComponentDrawingImage quotes "AddAdditionalComponentDrawingImage", the exact
    /// key that failed.
    /// </summary>
    public static DrawingImage AddAdditionalComponentDrawingImage => DrawingImageHelper.GetDrawingImage(AddAdditionalComponent) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AddAdditionalComponentDrawingImage)}' not found in application resources.");
    /// <summary>
    /// Only a null result triggers the exception. Anything thrown inside GetDrawingImage itself
    /// passes straight out of this getter, because nothing here catches it.
    /// </summary>
    public static DrawingImage AddDrawingImage => DrawingImageHelper.GetDrawingImage(Add) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AddDrawingImage)}' not found in application resources.");
    public static DrawingImage AdditionalComponentsDrawingImage => DrawingImageHelper.GetDrawingImage(AdditionalComponents) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AdditionalComponentsDrawingImage)}' not found in application resources.");
    public static DrawingImage AddPartDrawingImage => DrawingImageHelper.GetDrawingImage(AddPart) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AddPartDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The declared type is the non-nullable DrawingImage, and the ?? throw is what keeps that
    /// promise: a caller never receives null from these getters, only an image or an
    /// InvalidOperationException.
    /// </summary>
    public static DrawingImage AdvancedPropertiesDrawingImage => DrawingImageHelper.GetDrawingImage(AdvancedProperties) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AdvancedPropertiesDrawingImage)}' not found in application resources.");
    public static DrawingImage AngleExtrusionsDrawingImage => DrawingImageHelper.GetDrawingImage(AngleExtrusions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AngleExtrusionsDrawingImage)}' not found in application resources.");
    public static DrawingImage AxisSelectionDrawingImage => DrawingImageHelper.GetDrawingImage(AxisSelection) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(AxisSelectionDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The getter refers to its constant by name, so renaming the getter alone still compiles. The
    /// error message would then name the new getter while the lookup still used the old key, and
    /// the two would no longer match.
    /// </summary>
    public static DrawingImage BomAltDrawingImage => DrawingImageHelper.GetDrawingImage(BomAlt) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BomAltDrawingImage)}' not found in application resources.");
    public static DrawingImage BomDrawingImage => DrawingImageHelper.GetDrawingImage(Bom) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BomDrawingImage)}' not found in application resources.");
    /// <summary>
    /// In the Enabled/Disabled pairs each state has its own getter and its own lookup. Reading both
    /// BottomBaseDisabledDrawingImage and BottomBaseEnabledDrawingImage makes two helper calls and
    /// needs both resources present.
    /// </summary>
    public static DrawingImage BottomBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomFrontLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomFrontLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomFrontLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomFrontLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomFrontLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomFrontLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomLidDisabledDrawingImage)}' not found in application resources.");
    /// <summary>
    /// BottomLidEnabledDrawingImage fails independently of BottomLidDisabledDrawingImage; a missing
    /// resource for one state leaves the other getter working.
    /// </summary>
    public static DrawingImage BottomLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomRearBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomRearBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomRearBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomRearBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomRearBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomRearBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomRearLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomRearLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomRearLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BottomRearLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(BottomRearLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BottomRearLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage BracesDrawingImage => DrawingImageHelper.GetDrawingImage(Braces) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BracesDrawingImage)}' not found in application resources.");
    public static DrawingImage BrowsePictureDrawingImage => DrawingImageHelper.GetDrawingImage(BrowsePicture) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(BrowsePictureDrawingImage)}' not found in application resources.");
    /// <summary>
    /// This getter names the constant as IconResources.Calculation instead of the bare Calculation.
    /// Inside the class both forms bind to the same const field, so "CalculationDrawingImage"
    /// reaches the helper either way.
    /// </summary>
    public static DrawingImage CalculationDrawingImage => DrawingImageHelper.GetDrawingImage(IconResources.Calculation) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CalculationDrawingImage)}' not found in application resources.");
    public static DrawingImage CalculationSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(CalculationSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CalculationSettingsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The logo getter has no fallback image of its own. A null from the helper ends in
    /// InvalidOperationException, as it does for any icon.
    /// </summary>
    public static DrawingImage CaseDesignerLogoDrawingImage => DrawingImageHelper.GetDrawingImage(CaseDesignerLogo) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CaseDesignerLogoDrawingImage)}' not found in application resources.");
    public static DrawingImage CastorBoardsDrawingImage => DrawingImageHelper.GetDrawingImage(CastorBoards) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CastorBoardsDrawingImage)}' not found in application resources.");
    public static DrawingImage CastorsDrawingImage => DrawingImageHelper.GetDrawingImage(Castors) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CastorsDrawingImage)}' not found in application resources.");
    public static DrawingImage CatalogDrawingImage => DrawingImageHelper.GetDrawingImage(Catalog) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CatalogDrawingImage)}' not found in application resources.");
    public static DrawingImage CenterXDrawingImage => DrawingImageHelper.GetDrawingImage(CenterX) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CenterXDrawingImage)}' not found in application resources.");
    public static DrawingImage CenterYDrawingImage => DrawingImageHelper.GetDrawingImage(CenterY) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CenterYDrawingImage)}' not found in application resources.");
    public static DrawingImage ComboDrawingImage => DrawingImageHelper.GetDrawingImage(Combo) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ComboDrawingImage)}' not found in application resources.");
    public static DrawingImage ComboSplitLidDrawingImage => DrawingImageHelper.GetDrawingImage(ComboSplitLid) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ComboSplitLidDrawingImage)}' not found in application resources.");
    /// <summary>
    /// ComponentsHiddenDrawingImage and ComponentsVisibleDrawingImage look up separate keys, so
    /// toggling between them in the UI means two independent lookups, each of which may throw.
    /// </summary>
    public static DrawingImage ComponentsHiddenDrawingImage => DrawingImageHelper.GetDrawingImage(ComponentsHidden) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ComponentsHiddenDrawingImage)}' not found in application resources.");
    public static DrawingImage ComponentsVisibleDrawingImage => DrawingImageHelper.GetDrawingImage(ComponentsVisible) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ComponentsVisibleDrawingImage)}' not found in application resources.");
    /// <summary>
    /// ConstructionSettings is qualified with the class name, like Calculation above; the
    /// qualification changes nothing about which string reaches the helper.
    /// </summary>
    public static DrawingImage ConstructionSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(IconResources.ConstructionSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ConstructionSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage CornerCastorsDrawingImage => DrawingImageHelper.GetDrawingImage(CornerCastors) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CornerCastorsDrawingImage)}' not found in application resources.");
    public static DrawingImage CornersDrawingImage => DrawingImageHelper.GetDrawingImage(Corners) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CornersDrawingImage)}' not found in application resources.");
    public static DrawingImage CoverEdgeExtrusionDrawingImage => DrawingImageHelper.GetDrawingImage(CoverEdgeExtrusion) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(CoverEdgeExtrusionDrawingImage)}' not found in application resources.");
    public static DrawingImage DataTransferSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(DataTransferSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DataTransferSettingsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// Because the getter looks up the image on every read, a later read returns whatever the
    /// helper finds at that time. The byte properties below instead keep the first converted
    /// result.
    /// </summary>
    public static DrawingImage DeleteDrawingImage => DrawingImageHelper.GetDrawingImage(Delete) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DeleteDrawingImage)}' not found in application resources.");
    public static DrawingImage DeleteHardwareDrawingImage => DrawingImageHelper.GetDrawingImage(DeleteHardware) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DeleteHardwareDrawingImage)}' not found in application resources.");
    public static DrawingImage DetailsDrawingImage => DrawingImageHelper.GetDrawingImage(Details) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DetailsDrawingImage)}' not found in application resources.");
    public static DrawingImage DimensionsDrawingImage => DrawingImageHelper.GetDrawingImage(Dimensions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DimensionsDrawingImage)}' not found in application resources.");
    public static DrawingImage DishesDrawingImage => DrawingImageHelper.GetDrawingImage(Dishes) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DishesDrawingImage)}' not found in application resources.");
    public static DrawingImage DocumentSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(DocumentSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DocumentSettingsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// DontCoverEdgeExtrusionDrawingImage and CoverEdgeExtrusionDrawingImage are unrelated lookups
    /// here; neither getter reads the other.
    /// </summary>
    public static DrawingImage DontCoverEdgeExtrusionDrawingImage => DrawingImageHelper.GetDrawingImage(DontCoverEdgeExtrusion) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DontCoverEdgeExtrusionDrawingImage)}' not found in application resources.");
    /// <summary>
    /// DrawingImage is a Freezable from System.Windows.Media and therefore a DispatcherObject.
    /// Whether the returned image can be used off the thread that owns it depends on whether the
    /// resource is frozen, which these getters neither check nor change.
    /// </summary>
    public static DrawingImage DrillDrawingImage => DrawingImageHelper.GetDrawingImage(Drill) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DrillDrawingImage)}' not found in application resources.");
    public static DrawingImage DrillingSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(DrillingSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DrillingSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage DuplicateComponentDrawingImage => DrawingImageHelper.GetDrawingImage(DuplicateComponent) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DuplicateComponentDrawingImage)}' not found in application resources.");
    public static DrawingImage DxfDrawingImage => DrawingImageHelper.GetDrawingImage(Dxf) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DxfDrawingImage)}' not found in application resources.");
    /// <summary>
    /// DxfSettingsDrawingImage passes "DxfSettingsDrawingImage"; the error message, if thrown,
    /// quotes that same text because the getter name and key coincide.
    /// </summary>
    public static DrawingImage DxfSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(DxfSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(DxfSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage EdgeExtrusionsDrawingImage => DrawingImageHelper.GetDrawingImage(EdgeExtrusions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(EdgeExtrusionsDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportAssetDrawingImage => DrawingImageHelper.GetDrawingImage(ExportAsset) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportAssetDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportComponentPropertiesDrawingImage => DrawingImageHelper.GetDrawingImage(ExportComponentProperties) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportComponentPropertiesDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportDocxDrawingImage => DrawingImageHelper.GetDrawingImage(ExportDocx) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportDocxDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportDxfDrawingImage => DrawingImageHelper.GetDrawingImage(ExportDxf) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportDxfDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportPdfDrawingImage => DrawingImageHelper.GetDrawingImage(ExportPdf) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportPdfDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportStepDrawingImage => DrawingImageHelper.GetDrawingImage(ExportStep) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportStepDrawingImage)}' not found in application resources.");
    /// <summary>
    /// ExportToCSVDrawingImage uses the ExportTo spelling of the key; the similar ExportPdf,
    /// ExportDocx and ExportXlsx getters above read different resources.
    /// </summary>
    public static DrawingImage ExportToCSVDrawingImage => DrawingImageHelper.GetDrawingImage(ExportToCSV) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportToCSVDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportToDOCDrawingImage => DrawingImageHelper.GetDrawingImage(ExportToDOC) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportToDOCDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportToPDFDrawingImage => DrawingImageHelper.GetDrawingImage(ExportToPDF) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportToPDFDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportToXLSDrawingImage => DrawingImageHelper.GetDrawingImage(ExportToXLS) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportToXLSDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportVcmDrawingImage => DrawingImageHelper.GetDrawingImage(ExportVcm) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportVcmDrawingImage)}' not found in application resources.");
    public static DrawingImage ExportXlsxDrawingImage => DrawingImageHelper.GetDrawingImage(ExportXlsx) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExportXlsxDrawingImage)}' not found in application resources.");
    public static DrawingImage ExtrusionsDrawingImage => DrawingImageHelper.GetDrawingImage(Extrusions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ExtrusionsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// EyeShutDrawingImage has no counterpart getter in this class; it is looked up on its own like
    /// any single-state icon.
    /// </summary>
    public static DrawingImage EyeShutDrawingImage => DrawingImageHelper.GetDrawingImage(EyeShut) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(EyeShutDrawingImage)}' not found in application resources.");
    public static DrawingImage FastenersDrawingImage => DrawingImageHelper.GetDrawingImage(Fasteners) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FastenersDrawingImage)}' not found in application resources.");
    public static DrawingImage FeedbackDrawingImage => DrawingImageHelper.GetDrawingImage(Feedback) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FeedbackDrawingImage)}' not found in application resources.");
    public static DrawingImage FeedbackSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(FeedbackSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FeedbackSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage FeetDrawingImage => DrawingImageHelper.GetDrawingImage(Feet) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FeetDrawingImage)}' not found in application resources.");
    public static DrawingImage FoamDrawingImage => DrawingImageHelper.GetDrawingImage(Foam) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FoamDrawingImage)}' not found in application resources.");
    /// <summary>
    /// FrontLidDisabledDrawingImage and FrontLidEnabledDrawingImage throw independently. A missing
    /// Disabled resource breaks only that getter and the byte property built on it, while the
    /// Enabled one keeps working.
    /// </summary>
    public static DrawingImage FrontLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(FrontLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FrontLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage FrontLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(FrontLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(FrontLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage GlobalSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(GlobalSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(GlobalSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage HandlesDrawingImage => DrawingImageHelper.GetDrawingImage(Handles) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(HandlesDrawingImage)}' not found in application resources.");
    public static DrawingImage HardwareDrawingImage => DrawingImageHelper.GetDrawingImage(Hardware) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(HardwareDrawingImage)}' not found in application resources.");
    public static DrawingImage HingesDrawingImage => DrawingImageHelper.GetDrawingImage(Hinges) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(HingesDrawingImage)}' not found in application resources.");
    public static DrawingImage HomeDrawingImage => DrawingImageHelper.GetDrawingImage(Home) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(HomeDrawingImage)}' not found in application resources.");
    public static DrawingImage ImportAssetDrawingImage => DrawingImageHelper.GetDrawingImage(ImportAsset) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ImportAssetDrawingImage)}' not found in application resources.");
    public static DrawingImage ImportComponentPropertiesDrawingImage => DrawingImageHelper.GetDrawingImage(ImportComponentProperties) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ImportComponentPropertiesDrawingImage)}' not found in application resources.");
    /// <summary>
    /// ImportDrawingImage reads the key Import, whose value is "ImportDrawingImage". It is
    /// unrelated to ImportAssetDrawingImage and ImportComponentPropertiesDrawingImage just above,
    /// which use their own keys.
    /// </summary>
    public static DrawingImage ImportDrawingImage => DrawingImageHelper.GetDrawingImage(Import) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ImportDrawingImage)}' not found in application resources.");
    public static DrawingImage InnerDimensionsDrawingImage => DrawingImageHelper.GetDrawingImage(InnerDimensions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(InnerDimensionsDrawingImage)}' not found in application resources.");
    public static DrawingImage LatchesDrawingImage => DrawingImageHelper.GetDrawingImage(Latches) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LatchesDrawingImage)}' not found in application resources.");
    public static DrawingImage LicenseSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(LicenseSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LicenseSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage LoadDrawingImage => DrawingImageHelper.GetDrawingImage(Load) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LoadDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The LockCentered getters each pass their own constant; their keys differ only in word order
    /// and the extra Lid, so an edit that swaps two constants compiles without complaint.
    /// </summary>
    public static DrawingImage LockCenteredHorizontalSplitDrawingImage => DrawingImageHelper.GetDrawingImage(LockCenteredHorizontalSplit) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LockCenteredHorizontalSplitDrawingImage)}' not found in application resources.");
    public static DrawingImage LockCenteredVerticalLidSplitDrawingImage => DrawingImageHelper.GetDrawingImage(LockCenteredVerticalLidSplit) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LockCenteredVerticalLidSplitDrawingImage)}' not found in application resources.");
    public static DrawingImage LockCenteredVerticalSplitDrawingImage => DrawingImageHelper.GetDrawingImage(LockCenteredVerticalSplit) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LockCenteredVerticalSplitDrawingImage)}' not found in application resources.");
    public static DrawingImage LogoPlateDrawingImage => DrawingImageHelper.GetDrawingImage(LogoPlate) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(LogoPlateDrawingImage)}' not found in application resources.");
    public static DrawingImage MaterialsDrawingImage => DrawingImageHelper.GetDrawingImage(Materials) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MaterialsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The nine mirror getters are nine separate lookups. None reuses another's result, and no
    /// image is flipped or derived in code here.
    /// </summary>
    public static DrawingImage MirrorParentXYDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorParentXY) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorParentXYDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorParentXZDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorParentXZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorParentXZDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorParentYZDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorParentYZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorParentYZDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorXDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorX) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorXDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorXYDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorXY) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorXYDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorXZDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorXZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorXZDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorYDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorY) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorYDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorYZDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorYZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorYZDrawingImage)}' not found in application resources.");
    public static DrawingImage MirrorZDrawingImage => DrawingImageHelper.GetDrawingImage(MirrorZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MirrorZDrawingImage)}' not found in application resources.");
    public static DrawingImage MiscellaneousDrawingImage => DrawingImageHelper.GetDrawingImage(Miscellaneous) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MiscellaneousDrawingImage)}' not found in application resources.");
    /// <summary>
    /// Reading MissingImageDrawingImage when its resource is absent throws the same
    /// InvalidOperationException as any other getter, naming "MissingImageDrawingImage" in the
    /// message.
    /// </summary>
    public static DrawingImage MissingImageDrawingImage => DrawingImageHelper.GetDrawingImage(MissingImage) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MissingImageDrawingImage)}' not found in application resources.");
    public static DrawingImage MoveXyDrawingImage => DrawingImageHelper.GetDrawingImage(MoveXy) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(MoveXyDrawingImage)}' not found in application resources.");
    public static DrawingImage NewDrawingImage => DrawingImageHelper.GetDrawingImage(New) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(NewDrawingImage)}' not found in application resources.");
    /// <summary>
    /// NoImageDrawingImage likewise offers no softer failure. A null lookup still ends in the
    /// exception, so calling it from an error path can raise a second error.
    /// </summary>
    public static DrawingImage NoImageDrawingImage => DrawingImageHelper.GetDrawingImage(NoImage) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(NoImageDrawingImage)}' not found in application resources.");
    public static DrawingImage NoValueDrawingImage => DrawingImageHelper.GetDrawingImage(NoValue) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(NoValueDrawingImage)}' not found in application resources.");
    public static DrawingImage NoWheelsDrawingImage => DrawingImageHelper.GetDrawingImage(NoWheels) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(NoWheelsDrawingImage)}' not found in application resources.");
    public static DrawingImage OriginDrawingImage => DrawingImageHelper.GetDrawingImage(Origin) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(OriginDrawingImage)}' not found in application resources.");
    public static DrawingImage OrthoViewModeDrawingImage => DrawingImageHelper.GetDrawingImage(OrthoViewMode) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(OrthoViewModeDrawingImage)}' not found in application resources.");
    public static DrawingImage OuterDimensionsDrawingImage => DrawingImageHelper.GetDrawingImage(OuterDimensions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(OuterDimensionsDrawingImage)}' not found in application resources.");
    public static DrawingImage PaddingAltDrawingImage => DrawingImageHelper.GetDrawingImage(PaddingAlt) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PaddingAltDrawingImage)}' not found in application resources.");
    public static DrawingImage PaddingDrawingImage => DrawingImageHelper.GetDrawingImage(Padding) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PaddingDrawingImage)}' not found in application resources.");
    public static DrawingImage PanelsDrawingImage => DrawingImageHelper.GetDrawingImage(Panels) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PanelsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The WelreDex getters follow the same lookup-or-throw pattern. Their position between
    /// PanelsDrawingImage and PerspectiveViewModeDrawingImage has no effect on behaviour.
    /// </summary>
    public static DrawingImage WelreDexGlobeIconColoredDrawingImage => DrawingImageHelper.GetDrawingImage(WelreDexGlobeIconColored) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(WelreDexGlobeIconColoredDrawingImage)}' not found in application resources.");
    public static DrawingImage WelreDexGlobeIconDrawingImage => DrawingImageHelper.GetDrawingImage(WelreDexGlobeIcon) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(WelreDexGlobeIconDrawingImage)}' not found in application resources.");
    public static DrawingImage WelreDexLogoDrawingImage => DrawingImageHelper.GetDrawingImage(WelreDexLogo) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(WelreDexLogoDrawingImage)}' not found in application resources.");
    public static DrawingImage PerspectiveViewModeDrawingImage => DrawingImageHelper.GetDrawingImage(PerspectiveViewMode) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PerspectiveViewModeDrawingImage)}' not found in application resources.");
    public static DrawingImage PickFaceDrawingImage => DrawingImageHelper.GetDrawingImage(PickFace) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PickFaceDrawingImage)}' not found in application resources.");
    public static DrawingImage PickHoleDrawingImage => DrawingImageHelper.GetDrawingImage(PickHole) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PickHoleDrawingImage)}' not found in application resources.");
    public static DrawingImage PresetsDrawingImage => DrawingImageHelper.GetDrawingImage(Presets) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PresetsDrawingImage)}' not found in application resources.");
    public static DrawingImage PricingDrawingImage => DrawingImageHelper.GetDrawingImage(Pricing) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PricingDrawingImage)}' not found in application resources.");
    public static DrawingImage PrintDrawingImage => DrawingImageHelper.GetDrawingImage(Print) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PrintDrawingImage)}' not found in application resources.");
    public static DrawingImage PublishDrawingImage => DrawingImageHelper.GetDrawingImage(Publish) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(PublishDrawingImage)}' not found in application resources.");
    /// <summary>
    /// Rack19InchDrawingImage passes "Rack19InchDrawingImage"; the digits are part of both the
    /// getter name and the key, so the nameof text in the message still equals the key.
    /// </summary>
    public static DrawingImage Rack19InchDrawingImage => DrawingImageHelper.GetDrawingImage(Rack19Inch) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(Rack19InchDrawingImage)}' not found in application resources.");
    public static DrawingImage RackDoubleUnitHeightDrawingImage => DrawingImageHelper.GetDrawingImage(RackDoubleUnitHeight) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackDoubleUnitHeightDrawingImage)}' not found in application resources.");
    public static DrawingImage RackExtrusionBackDrawingImage => DrawingImageHelper.GetDrawingImage(RackExtrusionBack) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackExtrusionBackDrawingImage)}' not found in application resources.");
    public static DrawingImage RackExtrusionFrontDrawingImage => DrawingImageHelper.GetDrawingImage(RackExtrusionFront) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackExtrusionFrontDrawingImage)}' not found in application resources.");
    public static DrawingImage RackExtrusionPanelOffsetDrawingImage => DrawingImageHelper.GetDrawingImage(RackExtrusionPanelOffset) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackExtrusionPanelOffsetDrawingImage)}' not found in application resources.");
    public static DrawingImage RackExtrusionTopDrawingImage => DrawingImageHelper.GetDrawingImage(RackExtrusionTop) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackExtrusionTopDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The rack combination getters from RackFrontBackDrawingImage to RackTopFrontDrawingImage each
    /// read one literal key. Callers choose among them by name; there is no lookup by a set of
    /// faces.
    /// </summary>
    public static DrawingImage RackFrontBackDrawingImage => DrawingImageHelper.GetDrawingImage(RackFrontBack) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackFrontBackDrawingImage)}' not found in application resources.");
    public static DrawingImage RackFrontBackTopDrawingImage => DrawingImageHelper.GetDrawingImage(RackFrontBackTop) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackFrontBackTopDrawingImage)}' not found in application resources.");
    public static DrawingImage RackFrontDrawingImage => DrawingImageHelper.GetDrawingImage(RackFront) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackFrontDrawingImage)}' not found in application resources.");
    public static DrawingImage RackFrontTopBackDrawingImage => DrawingImageHelper.GetDrawingImage(RackFrontTopBack) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackFrontTopBackDrawingImage)}' not found in application resources.");
    public static DrawingImage RackFrontTopDrawingImage => DrawingImageHelper.GetDrawingImage(RackFrontTop) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackFrontTopDrawingImage)}' not found in application resources.");
    public static DrawingImage RackTopFrontBackDrawingImage => DrawingImageHelper.GetDrawingImage(RackTopFrontBack) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackTopFrontBackDrawingImage)}' not found in application resources.");
    public static DrawingImage RackTopFrontDrawingImage => DrawingImageHelper.GetDrawingImage(RackTopFront) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackTopFrontDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The RackUnit getters each perform their own lookup; reading all five makes five helper calls
    /// on every pass, since nothing is cached at this level.
    /// </summary>
    public static DrawingImage RackUnitBaseDepthDrawingImage => DrawingImageHelper.GetDrawingImage(RackUnitBaseDepth) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackUnitBaseDepthDrawingImage)}' not found in application resources.");
    public static DrawingImage RackUnitBaseHeightDrawingImage => DrawingImageHelper.GetDrawingImage(RackUnitBaseHeight) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackUnitBaseHeightDrawingImage)}' not found in application resources.");
    public static DrawingImage RackUnitHeightDrawingImage => DrawingImageHelper.GetDrawingImage(RackUnitHeight) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackUnitHeightDrawingImage)}' not found in application resources.");
    public static DrawingImage RackUnitMidSectionDepthDrawingImage => DrawingImageHelper.GetDrawingImage(RackUnitMidSectionDepth) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackUnitMidSectionDepthDrawingImage)}' not found in application resources.");
    public static DrawingImage RackUnitMidSectionHeightDrawingImage => DrawingImageHelper.GetDrawingImage(RackUnitMidSectionHeight) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RackUnitMidSectionHeightDrawingImage)}' not found in application resources.");
    /// <summary>
    /// RearBaseDisabledDrawingImage and RearBaseEnabledDrawingImage read separate keys, as do the
    /// two RearLid getters below them.
    /// </summary>
    public static DrawingImage RearBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(RearBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RearBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage RearBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(RearBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RearBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage RearLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(RearLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RearLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage RearLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(RearLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RearLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage RecessedCastorsDrawingImage => DrawingImageHelper.GetDrawingImage(RecessedCastors) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RecessedCastorsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// RegenerateModelDrawingImage, like every getter here, has no side effect beyond the helper
    /// call; reading it does not touch any cached byte field.
    /// </summary>
    public static DrawingImage RegenerateModelDrawingImage => DrawingImageHelper.GetDrawingImage(RegenerateModel) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RegenerateModelDrawingImage)}' not found in application resources.");
    public static DrawingImage ReportDesignDrawingImage => DrawingImageHelper.GetDrawingImage(ReportDesign) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ReportDesignDrawingImage)}' not found in application resources.");
    public static DrawingImage ReportExtrusionsCuttingListAltDrawingImage => DrawingImageHelper.GetDrawingImage(ReportExtrusionsCuttingListAlt) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ReportExtrusionsCuttingListAltDrawingImage)}' not found in application resources.");
    public static DrawingImage ReportExtrusionsCuttingListDrawingImage => DrawingImageHelper.GetDrawingImage(ReportExtrusionsCuttingList) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ReportExtrusionsCuttingListDrawingImage)}' not found in application resources.");
    public static DrawingImage ReportsDrawingImage => DrawingImageHelper.GetDrawingImage(Reports) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ReportsDrawingImage)}' not found in application resources.");
    public static DrawingImage RevertToDefaultsDrawingImage => DrawingImageHelper.GetDrawingImage(RevertToDefaults) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RevertToDefaultsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// RotateCCWDrawingImage and RotateCWDrawingImage are separate lookups; neither image is
    /// produced by transforming the other.
    /// </summary>
    public static DrawingImage RotateCCWDrawingImage => DrawingImageHelper.GetDrawingImage(RotateCCW) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RotateCCWDrawingImage)}' not found in application resources.");
    public static DrawingImage RotateCWDrawingImage => DrawingImageHelper.GetDrawingImage(RotateCW) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(RotateCWDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The four Save getters read four keys. Reading SaveDrawingImage does not involve the SaveAs,
    /// SaveLocal or SaveSettings resources.
    /// </summary>
    public static DrawingImage SaveAsDrawingImage => DrawingImageHelper.GetDrawingImage(SaveAs) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SaveAsDrawingImage)}' not found in application resources.");
    public static DrawingImage SaveDrawingImage => DrawingImageHelper.GetDrawingImage(Save) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SaveDrawingImage)}' not found in application resources.");
    public static DrawingImage SaveLocalDrawingImage => DrawingImageHelper.GetDrawingImage(SaveLocal) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SaveLocalDrawingImage)}' not found in application resources.");
    public static DrawingImage SaveSettingsDrawingImage => DrawingImageHelper.GetDrawingImage(SaveSettings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SaveSettingsDrawingImage)}' not found in application resources.");
    public static DrawingImage ScreenCaptureDrawingImage => DrawingImageHelper.GetDrawingImage(ScreenCapture) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ScreenCaptureDrawingImage)}' not found in application resources.");
    public static DrawingImage ScreenMode2DDrawingImage => DrawingImageHelper.GetDrawingImage(ScreenMode2D) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ScreenMode2DDrawingImage)}' not found in application resources.");
    public static DrawingImage ScreenMode3DDrawingImage => DrawingImageHelper.GetDrawingImage(ScreenMode3D) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ScreenMode3DDrawingImage)}' not found in application resources.");
    public static DrawingImage SearchResultsDrawingImage => DrawingImageHelper.GetDrawingImage(SearchResults) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SearchResultsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// Settings is qualified as IconResources.Settings here, which binds to the same const field as
    /// the bare name, so the key passed is "SettingsDrawingImage".
    /// </summary>
    public static DrawingImage SettingsDrawingImage => DrawingImageHelper.GetDrawingImage(IconResources.Settings) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SettingsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The Size getters each read one literal key; code that picks a side or axis at run time has
    /// to map its value to one of these getters itself.
    /// </summary>
    public static DrawingImage SizeBottomLidDrawingImage => DrawingImageHelper.GetDrawingImage(SizeBottomLid) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeBottomLidDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeLeftLidDrawingImage => DrawingImageHelper.GetDrawingImage(SizeLeftLid) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeLeftLidDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeRightLidDrawingImage => DrawingImageHelper.GetDrawingImage(SizeRightLid) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeRightLidDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeTopLidDrawingImage => DrawingImageHelper.GetDrawingImage(SizeTopLid) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeTopLidDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeUDrawingImage => DrawingImageHelper.GetDrawingImage(SizeU) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeUDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeXDrawingImage => DrawingImageHelper.GetDrawingImage(SizeX) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeXDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeYDrawingImage => DrawingImageHelper.GetDrawingImage(SizeY) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeYDrawingImage)}' not found in application resources.");
    public static DrawingImage SizeZDrawingImage => DrawingImageHelper.GetDrawingImage(SizeZ) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SizeZDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The Slamlid getters pass their keys with the mixed capitalisation set in the constants, for
    /// example "SlamlidHLidDisabledDrawingImage", and the error message repeats that spelling.
    /// </summary>
    public static DrawingImage SlamlidBottomBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidBottomBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidBottomBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidBottomBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidBottomBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidBottomBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidHLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidHLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidHLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidHLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidHLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidHLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidRearBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidRearBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidRearBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidRearBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidRearBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidRearBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidVLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidVLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidVLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidVLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidVLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidVLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidVMidsectionDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidVMidsectionDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidVMidsectionDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SlamlidVMidsectionEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(SlamlidVMidsectionEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SlamlidVMidsectionEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage SnapLineDrawingImage => DrawingImageHelper.GetDrawingImage(SnapLine) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SnapLineDrawingImage)}' not found in application resources.");
    public static DrawingImage SnapshotsDrawingImage => DrawingImageHelper.GetDrawingImage(Snapshots) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SnapshotsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// SplashBackgroundDrawingImage makes no distinction based on when it is read. A null from the
    /// helper at any moment, start-up included, ends in the exception.
    /// </summary>
    public static DrawingImage SplashBackgroundDrawingImage => DrawingImageHelper.GetDrawingImage(SplashBackground) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(SplashBackgroundDrawingImage)}' not found in application resources.");
    public static DrawingImage ThumbnailDrawingImage => DrawingImageHelper.GetDrawingImage(Thumbnail) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ThumbnailDrawingImage)}' not found in application resources.");
    public static DrawingImage ToggleDimensionsDrawingImage => DrawingImageHelper.GetDrawingImage(ToggleDimensions) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ToggleDimensionsDrawingImage)}' not found in application resources.");
    public static DrawingImage ToolShapeDrawingImage => DrawingImageHelper.GetDrawingImage(ToolShape) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ToolShapeDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The Top getters pair up by state just like the Bottom ones; each of the ten in this group
    /// makes its own helper call.
    /// </summary>
    public static DrawingImage TopBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopFrontBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopFrontBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopFrontBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopFrontBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopFrontBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopFrontBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopRearBaseDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopRearBaseDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopRearBaseDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopRearBaseEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopRearBaseEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopRearBaseEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopRearLidDisabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopRearLidDisabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopRearLidDisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TopRearLidEnabledDrawingImage => DrawingImageHelper.GetDrawingImage(TopRearLidEnabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TopRearLidEnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage TrunkDrawingImage => DrawingImageHelper.GetDrawingImage(Trunk) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TrunkDrawingImage)}' not found in application resources.");
    public static DrawingImage TutorialDrawingImage => DrawingImageHelper.GetDrawingImage(Tutorial) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(TutorialDrawingImage)}' not found in application resources.");
    public static DrawingImage UpDownDrawingImage => DrawingImageHelper.GetDrawingImage(UpDown) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(UpDownDrawingImage)}' not found in application resources.");
    public static DrawingImage UserDrawingImage => DrawingImageHelper.GetDrawingImage(User) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(UserDrawingImage)}' not found in application resources.");
    /// <summary>
    /// The VMidSection getters are numbered 1 to 3, each with a Disabled and an Enabled form,
    /// giving six independent lookups.
    /// </summary>
    public static DrawingImage VMidSection1DisabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection1Disabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection1DisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage VMidSection1EnabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection1Enabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection1EnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage VMidSection2DisabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection2Disabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection2DisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage VMidSection2EnabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection2Enabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection2EnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage VMidSection3DisabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection3Disabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection3DisabledDrawingImage)}' not found in application resources.");
    public static DrawingImage VMidSection3EnabledDrawingImage => DrawingImageHelper.GetDrawingImage(VMidSection3Enabled) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(VMidSection3EnabledDrawingImage)}' not found in application resources.");
    public static DrawingImage WheelPlateDrawingImage => DrawingImageHelper.GetDrawingImage(WheelPlate) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(WheelPlateDrawingImage)}' not found in application resources.");
    public static DrawingImage WheelsDrawingImage => DrawingImageHelper.GetDrawingImage(Wheels) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(WheelsDrawingImage)}' not found in application resources.");
    /// <summary>
    /// ZeroAllDrawingImage closes the image getters. Every byte property below reads one of these
    /// getters, so an exception here also surfaces from the matching byte property.
    /// </summary>
    public static DrawingImage ZeroAllDrawingImage => DrawingImageHelper.GetDrawingImage(ZeroAll) ?? throw new InvalidOperationException($"DrawingImage resource '{nameof(ZeroAllDrawingImage)}' not found in application resources.");

    /// <summary>
    /// Each private field below caches one converted icon. It starts as null, is filled only by the
    /// property that follows it, and is never reset, because no other member assigns it.
    /// </summary>
    private static byte[]? _AboutBytes;
    /// <summary>
    /// The ??= operator runs the conversion only while the field is null. The first read of
    /// AboutBytes reads AboutDrawingImage, passes it with 40 to DrawingImageHelper.ToByteArray,
    /// stores the array and returns it; every later read returns that same array without calling
    /// either helper again.
    /// </summary>
    public static byte[] AboutBytes => _AboutBytes ??= DrawingImageHelper.ToByteArray(AboutDrawingImage, 40);
    
    /// <summary>
    /// If AddAdditionalComponentDrawingImage throws, the assignment never happens and the field
    /// stays null. The next read of AddAdditionalComponentBytes then tries the lookup and
    /// conversion again rather than remembering the failure.
    /// </summary>
    private static byte[]? _AddAdditionalComponentBytes;
    /// <summary>
    /// The argument 40 is passed unchanged to ToByteArray for this icon and every other one in this
    /// block. Its meaning lies inside DrawingImageHelper, so changing it for one icon means editing
    /// just that call, and changing it for all means editing each call.
    /// </summary>
    public static byte[] AddAdditionalComponentBytes => _AddAdditionalComponentBytes ??= DrawingImageHelper.ToByteArray(AddAdditionalComponentDrawingImage, 40);
    
    /// <summary>
    /// Arrays are reference types, so AddBytes hands every caller the very array held in _AddBytes.
    /// A caller that writes into it changes the bytes that all later readers of AddBytes receive.
    /// </summary>
    private static byte[]? _AddBytes;
    public static byte[] AddBytes => _AddBytes ??= DrawingImageHelper.ToByteArray(AddDrawingImage, 40);
    
    private static byte[]? _AdditionalComponentsBytes;
    /// <summary>
    /// AdditionalComponentsBytes, once filled, keeps its bytes even if
    /// AdditionalComponentsDrawingImage would later return a different image, because the getter no
    /// longer consults it after the first successful read.
    /// </summary>
    public static byte[] AdditionalComponentsBytes => _AdditionalComponentsBytes ??= DrawingImageHelper.ToByteArray(AdditionalComponentsDrawingImage, 40);
    
    private static byte[]? _AddPartBytes;
    /// <summary>
    /// A filled field keeps its array alive for as long as the class's static state exists, because
    /// nothing sets it back to null.
    /// </summary>
    public static byte[] AddPartBytes => _AddPartBytes ??= DrawingImageHelper.ToByteArray(AddPartDrawingImage, 40);
    
    private static byte[]? _AdvancedPropertiesBytes;
    /// <summary>
    /// Each property must use its own field. Two getters sharing one field would both return
    /// whichever icon was converted first.
    /// </summary>
    public static byte[] AdvancedPropertiesBytes => _AdvancedPropertiesBytes ??= DrawingImageHelper.ToByteArray(AdvancedPropertiesDrawingImage, 40);
    
    private static byte[]? _AngleExtrusionsBytes;
    /// <summary>
    /// Trace for a first read: _AngleExtrusionsBytes is null, so AngleExtrusionsDrawingImage looks
    /// up "AngleExtrusionsDrawingImage", ToByteArray converts the result with 40, and the array is
    /// stored. A second read finds the field non-null and returns it at once.
    /// </summary>
    public static byte[] AngleExtrusionsBytes => _AngleExtrusionsBytes ??= DrawingImageHelper.ToByteArray(AngleExtrusionsDrawingImage, 40);
    
    private static byte[]? _AxisSelectionBytes;
    public static byte[] AxisSelectionBytes => _AxisSelectionBytes ??= DrawingImageHelper.ToByteArray(AxisSelectionDrawingImage, 40);
    
    private static byte[]? _BomAltBytes;
    /// <summary>
    /// BomAltBytes and BomBytes below have separate fields, so filling one leaves the other null
    /// until it is read.
    /// </summary>
    public static byte[] BomAltBytes => _BomAltBytes ??= DrawingImageHelper.ToByteArray(BomAltDrawingImage, 40);
    
    private static byte[]? _BomBytes;
    /// <summary>
    /// The field is declared byte[]? while the property is byte[]; the ??= expression yields the
    /// stored array, which is never null after a successful conversion that returns an array.
    /// </summary>
    public static byte[] BomBytes => _BomBytes ??= DrawingImageHelper.ToByteArray(BomDrawingImage, 40);
    
    private static byte[]? _BottomBaseDisabledBytes;
    /// <summary>
    /// In each Enabled/Disabled pair the two states have separate caches. Reading
    /// BottomBaseDisabledBytes converts only the Disabled image and leaves _BottomBaseEnabledBytes
    /// untouched.
    /// </summary>
    public static byte[] BottomBaseDisabledBytes => _BottomBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(BottomBaseDisabledDrawingImage, 40);
    
    private static byte[]? _BottomBaseEnabledBytes;
    public static byte[] BottomBaseEnabledBytes => _BottomBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(BottomBaseEnabledDrawingImage, 40);
    
    private static byte[]? _BottomFrontLidDisabledBytes;
    /// <summary>
    /// A byte property adds one conversion on top of the lookup its DrawingImage getter already
    /// makes. After that, reading the byte property makes no lookups, while reading the
    /// DrawingImage getter still makes one every time.
    /// </summary>
    public static byte[] BottomFrontLidDisabledBytes => _BottomFrontLidDisabledBytes ??= DrawingImageHelper.ToByteArray(BottomFrontLidDisabledDrawingImage, 40);
    
    private static byte[]? _BottomFrontLidEnabledBytes;
    public static byte[] BottomFrontLidEnabledBytes => _BottomFrontLidEnabledBytes ??= DrawingImageHelper.ToByteArray(BottomFrontLidEnabledDrawingImage, 40);
    
    private static byte[]? _BottomLidDisabledBytes;
    /// <summary>
    /// BottomLidDisabledBytes reads through BottomLidDisabledDrawingImage, so the
    /// InvalidOperationException for a missing resource comes out of this property too, with the
    /// message naming the DrawingImage getter.
    /// </summary>
    public static byte[] BottomLidDisabledBytes => _BottomLidDisabledBytes ??= DrawingImageHelper.ToByteArray(BottomLidDisabledDrawingImage, 40);
    
    private static byte[]? _BottomLidEnabledBytes;
    public static byte[] BottomLidEnabledBytes => _BottomLidEnabledBytes ??= DrawingImageHelper.ToByteArray(BottomLidEnabledDrawingImage, 40);
    
    private static byte[]? _BottomRearBaseDisabledBytes;
    public static byte[] BottomRearBaseDisabledBytes => _BottomRearBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(BottomRearBaseDisabledDrawingImage, 40);
    
    private static byte[]? _BottomRearBaseEnabledBytes;
    /// <summary>
    /// Any exception from ToByteArray itself also leaves _BottomRearBaseEnabledBytes null, since
    /// the assignment happens only after the call returns.
    /// </summary>
    public static byte[] BottomRearBaseEnabledBytes => _BottomRearBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(BottomRearBaseEnabledDrawingImage, 40);
    
    private static byte[]? _BottomRearLidDisabledBytes;
    public static byte[] BottomRearLidDisabledBytes => _BottomRearLidDisabledBytes ??= DrawingImageHelper.ToByteArray(BottomRearLidDisabledDrawingImage, 40);
    
    private static byte[]? _BottomRearLidEnabledBytes;
    public static byte[] BottomRearLidEnabledBytes => _BottomRearLidEnabledBytes ??= DrawingImageHelper.ToByteArray(BottomRearLidEnabledDrawingImage, 40);
    
    private static byte[]? _BracesBytes;
    /// <summary>
    /// BracesBytes has no dependency on any other byte field; the fields fill in whatever order
    /// callers happen to read them.
    /// </summary>
    public static byte[] BracesBytes => _BracesBytes ??= DrawingImageHelper.ToByteArray(BracesDrawingImage, 40);
    
    private static byte[]? _BrowsePictureBytes;
    public static byte[] BrowsePictureBytes => _BrowsePictureBytes ??= DrawingImageHelper.ToByteArray(BrowsePictureDrawingImage, 40);
    
    private static byte[]? _CalculationBytes;
    /// <summary>
    /// CalculationBytes reads CalculationDrawingImage, whose getter uses the class-qualified
    /// constant; the cached bytes come from the same key either way.
    /// </summary>
    public static byte[] CalculationBytes => _CalculationBytes ??= DrawingImageHelper.ToByteArray(CalculationDrawingImage, 40);
    
    private static byte[]? _CalculationSettingsBytes;
    public static byte[] CalculationSettingsBytes => _CalculationSettingsBytes ??= DrawingImageHelper.ToByteArray(CalculationSettingsDrawingImage, 40);
    
    private static byte[]? _CaseDesignerLogoBytes;
    /// <summary>
    /// The logo bytes are produced with the same 40 argument as every toolbar icon; a logo that
    /// needs a different conversion would need a different call here.
    /// </summary>
    public static byte[] CaseDesignerLogoBytes => _CaseDesignerLogoBytes ??= DrawingImageHelper.ToByteArray(CaseDesignerLogoDrawingImage, 40);
    
    private static byte[]? _CastorBoardsBytes;
    public static byte[] CastorBoardsBytes => _CastorBoardsBytes ??= DrawingImageHelper.ToByteArray(CastorBoardsDrawingImage, 40);
    
    private static byte[]? _CastorsBytes;
    public static byte[] CastorsBytes => _CastorsBytes ??= DrawingImageHelper.ToByteArray(CastorsDrawingImage, 40);
    
    private static byte[]? _CatalogBytes;
    /// <summary>
    /// Once _CatalogBytes is filled, the Catalog resource can be replaced or removed without
    /// affecting CatalogBytes, while CatalogDrawingImage would reflect the change or throw.
    /// </summary>
    public static byte[] CatalogBytes => _CatalogBytes ??= DrawingImageHelper.ToByteArray(CatalogDrawingImage, 40);
    
    private static byte[]? _CenterXBytes;
    public static byte[] CenterXBytes => _CenterXBytes ??= DrawingImageHelper.ToByteArray(CenterXDrawingImage, 40);
    
    private static byte[]? _CenterYBytes;
    public static byte[] CenterYBytes => _CenterYBytes ??= DrawingImageHelper.ToByteArray(CenterYDrawingImage, 40);
    
    private static byte[]? _ComboBytes;
    /// <summary>
    /// ComboBytes and ComboSplitLidBytes are cached apart; the split-lid variant is not derived
    /// from the Combo bytes.
    /// </summary>
    public static byte[] ComboBytes => _ComboBytes ??= DrawingImageHelper.ToByteArray(ComboDrawingImage, 40);
    
    private static byte[]? _ComboSplitLidBytes;
    public static byte[] ComboSplitLidBytes => _ComboSplitLidBytes ??= DrawingImageHelper.ToByteArray(ComboSplitLidDrawingImage, 40);
    
    private static byte[]? _ComponentsHiddenBytes;
    /// <summary>
    /// ComponentsHiddenBytes and ComponentsVisibleBytes fill separately. A UI that toggles between
    /// them converts each image once, on the first read of each.
    /// </summary>
    public static byte[] ComponentsHiddenBytes => _ComponentsHiddenBytes ??= DrawingImageHelper.ToByteArray(ComponentsHiddenDrawingImage, 40);
    
    private static byte[]? _ComponentsVisibleBytes;
    public static byte[] ComponentsVisibleBytes => _ComponentsVisibleBytes ??= DrawingImageHelper.ToByteArray(ComponentsVisibleDrawingImage, 40);
    
    private static byte[]? _ConstructionSettingsBytes;
    /// <summary>
    /// ConstructionSettingsBytes depends on the getter that uses
    /// IconResources.ConstructionSettings; the qualification has no effect on what is cached.
    /// </summary>
    public static byte[] ConstructionSettingsBytes => _ConstructionSettingsBytes ??= DrawingImageHelper.ToByteArray(ConstructionSettingsDrawingImage, 40);
    
    private static byte[]? _CornerCastorsBytes;
    public static byte[] CornerCastorsBytes => _CornerCastorsBytes ??= DrawingImageHelper.ToByteArray(CornerCastorsDrawingImage, 40);
    
    private static byte[]? _CornersBytes;
    public static byte[] CornersBytes => _CornersBytes ??= DrawingImageHelper.ToByteArray(CornersDrawingImage, 40);
    
    private static byte[]? _CoverEdgeExtrusionBytes;
    /// <summary>
    /// CoverEdgeExtrusionBytes and DontCoverEdgeExtrusionBytes further down are independent caches
    /// of independent resources.
    /// </summary>
    public static byte[] CoverEdgeExtrusionBytes => _CoverEdgeExtrusionBytes ??= DrawingImageHelper.ToByteArray(CoverEdgeExtrusionDrawingImage, 40);
    
    private static byte[]? _DataTransferSettingsBytes;
    public static byte[] DataTransferSettingsBytes => _DataTransferSettingsBytes ??= DrawingImageHelper.ToByteArray(DataTransferSettingsDrawingImage, 40);
    
    private static byte[]? _DeleteBytes;
    /// <summary>
    /// DeleteBytes returns the same array instance on every call after the first, so reference
    /// equality between two reads holds once the field is filled.
    /// </summary>
    public static byte[] DeleteBytes => _DeleteBytes ??= DrawingImageHelper.ToByteArray(DeleteDrawingImage, 40);
    
    private static byte[]? _DeleteHardwareBytes;
    public static byte[] DeleteHardwareBytes => _DeleteHardwareBytes ??= DrawingImageHelper.ToByteArray(DeleteHardwareDrawingImage, 40);
    
    private static byte[]? _DetailsBytes;
    public static byte[] DetailsBytes => _DetailsBytes ??= DrawingImageHelper.ToByteArray(DetailsDrawingImage, 40);
    
    private static byte[]? _DimensionsBytes;
    /// <summary>
    /// DimensionsBytes, like every property in this block, does no lookup while its field holds an
    /// array; after a successful first read, the Dimensions resource is no longer consulted for
    /// bytes.
    /// </summary>
    public static byte[] DimensionsBytes => _DimensionsBytes ??= DrawingImageHelper.ToByteArray(DimensionsDrawingImage, 40);
    
    private static byte[]? _DishesBytes;
    public static byte[] DishesBytes => _DishesBytes ??= DrawingImageHelper.ToByteArray(DishesDrawingImage, 40);
    
    private static byte[]? _DocumentSettingsBytes;
    public static byte[] DocumentSettingsBytes => _DocumentSettingsBytes ??= DrawingImageHelper.ToByteArray(DocumentSettingsDrawingImage, 40);
    
    private static byte[]? _DontCoverEdgeExtrusionBytes;
    public static byte[] DontCoverEdgeExtrusionBytes => _DontCoverEdgeExtrusionBytes ??= DrawingImageHelper.ToByteArray(DontCoverEdgeExtrusionDrawingImage, 40);
    
    private static byte[]? _DrillBytes;
    /// <summary>
    /// DrillBytes and DrillingSettingsBytes are unrelated caches; reading one never fills the
    /// other.
    /// </summary>
    public static byte[] DrillBytes => _DrillBytes ??= DrawingImageHelper.ToByteArray(DrillDrawingImage, 40);
    
    private static byte[]? _DrillingSettingsBytes;
    public static byte[] DrillingSettingsBytes => _DrillingSettingsBytes ??= DrawingImageHelper.ToByteArray(DrillingSettingsDrawingImage, 40);
    
    private static byte[]? _DuplicateComponentBytes;
    public static byte[] DuplicateComponentBytes => _DuplicateComponentBytes ??= DrawingImageHelper.ToByteArray(DuplicateComponentDrawingImage, 40);
    
    private static byte[]? _DxfBytes;
    /// <summary>
    /// DxfBytes, DxfSettingsBytes and ExportDxfBytes are three fields filled from three lookups,
    /// one per key.
    /// </summary>
    public static byte[] DxfBytes => _DxfBytes ??= DrawingImageHelper.ToByteArray(DxfDrawingImage, 40);
    
    private static byte[]? _DxfSettingsBytes;
    public static byte[] DxfSettingsBytes => _DxfSettingsBytes ??= DrawingImageHelper.ToByteArray(DxfSettingsDrawingImage, 40);
    
    private static byte[]? _EdgeExtrusionsBytes;
    public static byte[] EdgeExtrusionsBytes => _EdgeExtrusionsBytes ??= DrawingImageHelper.ToByteArray(EdgeExtrusionsDrawingImage, 40);
    
    private static byte[]? _ExportAssetBytes;
    public static byte[] ExportAssetBytes => _ExportAssetBytes ??= DrawingImageHelper.ToByteArray(ExportAssetDrawingImage, 40);
    
    private static byte[]? _ExportComponentPropertiesBytes;
    /// <summary>
    /// ExportComponentPropertiesBytes and ImportComponentPropertiesBytes further down convert
    /// different resources and are cached apart.
    /// </summary>
    public static byte[] ExportComponentPropertiesBytes => _ExportComponentPropertiesBytes ??= DrawingImageHelper.ToByteArray(ExportComponentPropertiesDrawingImage, 40);
    
    private static byte[]? _ExportDocxBytes;
    public static byte[] ExportDocxBytes => _ExportDocxBytes ??= DrawingImageHelper.ToByteArray(ExportDocxDrawingImage, 40);
    
    private static byte[]? _ExportDxfBytes;
    public static byte[] ExportDxfBytes => _ExportDxfBytes ??= DrawingImageHelper.ToByteArray(ExportDxfDrawingImage, 40);
    
    private static byte[]? _ExportPdfBytes;
    /// <summary>
    /// ExportPdfBytes and ExportToPDFBytes below hold bytes from the two differently spelled keys,
    /// each converted on its own first read.
    /// </summary>
    public static byte[] ExportPdfBytes => _ExportPdfBytes ??= DrawingImageHelper.ToByteArray(ExportPdfDrawingImage, 40);
    
    private static byte[]? _ExportStepBytes;
    public static byte[] ExportStepBytes => _ExportStepBytes ??= DrawingImageHelper.ToByteArray(ExportStepDrawingImage, 40);
    
    private static byte[]? _ExportToCSVBytes;
    public static byte[] ExportToCSVBytes => _ExportToCSVBytes ??= DrawingImageHelper.ToByteArray(ExportToCSVDrawingImage, 40);
    
    private static byte[]? _ExportToDOCBytes;
    public static byte[] ExportToDOCBytes => _ExportToDOCBytes ??= DrawingImageHelper.ToByteArray(ExportToDOCDrawingImage, 40);
    
    private static byte[]? _ExportToPDFBytes;
    /// <summary>
    /// ExportToPDFBytes reads ExportToPDFDrawingImage, which looks up "ExportToPDFDrawingImage"; if
    /// only the ExportPdf resource exists, this property throws while ExportPdfBytes succeeds.
    /// </summary>
    public static byte[] ExportToPDFBytes => _ExportToPDFBytes ??= DrawingImageHelper.ToByteArray(ExportToPDFDrawingImage, 40);
    
    private static byte[]? _ExportToXLSBytes;
    public static byte[] ExportToXLSBytes => _ExportToXLSBytes ??= DrawingImageHelper.ToByteArray(ExportToXLSDrawingImage, 40);
    
    private static byte[]? _ExportVcmBytes;
    public static byte[] ExportVcmBytes => _ExportVcmBytes ??= DrawingImageHelper.ToByteArray(ExportVcmDrawingImage, 40);
    
    private static byte[]? _ExportXlsxBytes;
    public static byte[] ExportXlsxBytes => _ExportXlsxBytes ??= DrawingImageHelper.ToByteArray(ExportXlsxDrawingImage, 40);
    
    private static byte[]? _ExtrusionsBytes;
    public static byte[] ExtrusionsBytes => _ExtrusionsBytes ??= DrawingImageHelper.ToByteArray(ExtrusionsDrawingImage, 40);
    
    private static byte[]? _EyeShutBytes;
    /// <summary>
    /// EyeShutBytes is filled on first read like the rest; no other property reads _EyeShutBytes.
    /// </summary>
    public static byte[] EyeShutBytes => _EyeShutBytes ??= DrawingImageHelper.ToByteArray(EyeShutDrawingImage, 40);
    
    private static byte[]? _FastenersBytes;
    public static byte[] FastenersBytes => _FastenersBytes ??= DrawingImageHelper.ToByteArray(FastenersDrawingImage, 40);
    
    private static byte[]? _FeedbackBytes;
    public static byte[] FeedbackBytes => _FeedbackBytes ??= DrawingImageHelper.ToByteArray(FeedbackDrawingImage, 40);
    
    private static byte[]? _FeedbackSettingsBytes;
    public static byte[] FeedbackSettingsBytes => _FeedbackSettingsBytes ??= DrawingImageHelper.ToByteArray(FeedbackSettingsDrawingImage, 40);
    
    private static byte[]? _FeetBytes;
    /// <summary>
    /// FeetBytes stays null inside its field until the first read, so an application that never
    /// shows this icon never runs its lookup or conversion.
    /// </summary>
    public static byte[] FeetBytes => _FeetBytes ??= DrawingImageHelper.ToByteArray(FeetDrawingImage, 40);
    
    private static byte[]? _FoamBytes;
    public static byte[] FoamBytes => _FoamBytes ??= DrawingImageHelper.ToByteArray(FoamDrawingImage, 40);
    
    private static byte[]? _FrontLidDisabledBytes;
    /// <summary>
    /// FrontLidDisabledBytes and FrontLidEnabledBytes each hold one state; a caller switching
    /// states reads a different property instead of reconverting.
    /// </summary>
    public static byte[] FrontLidDisabledBytes => _FrontLidDisabledBytes ??= DrawingImageHelper.ToByteArray(FrontLidDisabledDrawingImage, 40);
    
    private static byte[]? _FrontLidEnabledBytes;
    public static byte[] FrontLidEnabledBytes => _FrontLidEnabledBytes ??= DrawingImageHelper.ToByteArray(FrontLidEnabledDrawingImage, 40);
    
    private static byte[]? _GlobalSettingsBytes;
    public static byte[] GlobalSettingsBytes => _GlobalSettingsBytes ??= DrawingImageHelper.ToByteArray(GlobalSettingsDrawingImage, 40);
    
    private static byte[]? _HandlesBytes;
    public static byte[] HandlesBytes => _HandlesBytes ??= DrawingImageHelper.ToByteArray(HandlesDrawingImage, 40);
    
    private static byte[]? _HardwareBytes;
    /// <summary>
    /// HardwareBytes and DeleteHardwareBytes above are separate caches; deleting or replacing one
    /// resource does not touch the other's stored array.
    /// </summary>
    public static byte[] HardwareBytes => _HardwareBytes ??= DrawingImageHelper.ToByteArray(HardwareDrawingImage, 40);
    
    private static byte[]? _HingesBytes;
    public static byte[] HingesBytes => _HingesBytes ??= DrawingImageHelper.ToByteArray(HingesDrawingImage, 40);
    
    private static byte[]? _HomeBytes;
    public static byte[] HomeBytes => _HomeBytes ??= DrawingImageHelper.ToByteArray(HomeDrawingImage, 40);
    
    private static byte[]? _ImportAssetBytes;
    public static byte[] ImportAssetBytes => _ImportAssetBytes ??= DrawingImageHelper.ToByteArray(ImportAssetDrawingImage, 40);
    
    private static byte[]? _ImportComponentPropertiesBytes;
    public static byte[] ImportComponentPropertiesBytes => _ImportComponentPropertiesBytes ??= DrawingImageHelper.ToByteArray(ImportComponentPropertiesDrawingImage, 40);
    
    private static byte[]? _ImportBytes;
    /// <summary>
    /// ImportBytes reads ImportDrawingImage, whose key is "ImportDrawingImage", and is not
    /// connected to the ImportAsset or ImportComponentProperties caches next to it.
    /// </summary>
    public static byte[] ImportBytes => _ImportBytes ??= DrawingImageHelper.ToByteArray(ImportDrawingImage, 40);
    
    private static byte[]? _InnerDimensionsBytes;
    public static byte[] InnerDimensionsBytes => _InnerDimensionsBytes ??= DrawingImageHelper.ToByteArray(InnerDimensionsDrawingImage, 40);
    
    private static byte[]? _LatchesBytes;
    public static byte[] LatchesBytes => _LatchesBytes ??= DrawingImageHelper.ToByteArray(LatchesDrawingImage, 40);
    
    private static byte[]? _LicenseSettingsBytes;
    /// <summary>
    /// A failed first read of LicenseSettingsBytes leaves the field null, so a later read, after
    /// the resource is available, succeeds and caches normally.
    /// </summary>
    public static byte[] LicenseSettingsBytes => _LicenseSettingsBytes ??= DrawingImageHelper.ToByteArray(LicenseSettingsDrawingImage, 40);
    
    private static byte[]? _LoadBytes;
    public static byte[] LoadBytes => _LoadBytes ??= DrawingImageHelper.ToByteArray(LoadDrawingImage, 40);
    
    private static byte[]? _LockCenteredHorizontalSplitBytes;
    /// <summary>
    /// The three LockCentered byte properties map one to one onto their three getters; their fields
    /// are independent.
    /// </summary>
    public static byte[] LockCenteredHorizontalSplitBytes => _LockCenteredHorizontalSplitBytes ??= DrawingImageHelper.ToByteArray(LockCenteredHorizontalSplitDrawingImage, 40);
    
    private static byte[]? _LockCenteredVerticalLidSplitBytes;
    public static byte[] LockCenteredVerticalLidSplitBytes => _LockCenteredVerticalLidSplitBytes ??= DrawingImageHelper.ToByteArray(LockCenteredVerticalLidSplitDrawingImage, 40);
    
    private static byte[]? _LockCenteredVerticalSplitBytes;
    public static byte[] LockCenteredVerticalSplitBytes => _LockCenteredVerticalSplitBytes ??= DrawingImageHelper.ToByteArray(LockCenteredVerticalSplitDrawingImage, 40);
    
    private static byte[]? _LogoPlateBytes;
    public static byte[] LogoPlateBytes => _LogoPlateBytes ??= DrawingImageHelper.ToByteArray(LogoPlateDrawingImage, 40);
    
    private static byte[]? _MaterialsBytes;
    public static byte[] MaterialsBytes => _MaterialsBytes ??= DrawingImageHelper.ToByteArray(MaterialsDrawingImage, 40);
    
    private static byte[]? _MirrorParentXYBytes;
    /// <summary>
    /// The nine mirror byte fields, from _MirrorParentXYBytes to _MirrorZBytes, each cache one
    /// image; no mirrored image is computed from another's bytes.
    /// </summary>
    public static byte[] MirrorParentXYBytes => _MirrorParentXYBytes ??= DrawingImageHelper.ToByteArray(MirrorParentXYDrawingImage, 40);
    
    private static byte[]? _MirrorParentXZBytes;
    public static byte[] MirrorParentXZBytes => _MirrorParentXZBytes ??= DrawingImageHelper.ToByteArray(MirrorParentXZDrawingImage, 40);
    
    private static byte[]? _MirrorParentYZBytes;
    public static byte[] MirrorParentYZBytes => _MirrorParentYZBytes ??= DrawingImageHelper.ToByteArray(MirrorParentYZDrawingImage, 40);
    
    private static byte[]? _MirrorXBytes;
    public static byte[] MirrorXBytes => _MirrorXBytes ??= DrawingImageHelper.ToByteArray(MirrorXDrawingImage, 40);
    
    private static byte[]? _MirrorXYBytes;
    public static byte[] MirrorXYBytes => _MirrorXYBytes ??= DrawingImageHelper.ToByteArray(MirrorXYDrawingImage, 40);
    
    private static byte[]? _MirrorXZBytes;
    public static byte[] MirrorXZBytes => _MirrorXZBytes ??= DrawingImageHelper.ToByteArray(MirrorXZDrawingImage, 40);
    
    private static byte[]? _MirrorYBytes;
    public static byte[] MirrorYBytes => _MirrorYBytes ??= DrawingImageHelper.ToByteArray(MirrorYDrawingImage, 40);
    
    private static byte[]? _MirrorYZBytes;
    public static byte[] MirrorYZBytes => _MirrorYZBytes ??= DrawingImageHelper.ToByteArray(MirrorYZDrawingImage, 40);
    
    private static byte[]? _MirrorZBytes;
    public static byte[] MirrorZBytes => _MirrorZBytes ??= DrawingImageHelper.ToByteArray(MirrorZDrawingImage, 40);
    
    private static byte[]? _MiscellaneousBytes;
    public static byte[] MiscellaneousBytes => _MiscellaneousBytes ??= DrawingImageHelper.ToByteArray(MiscellaneousDrawingImage, 40);
    
    private static byte[]? _MissingImageBytes;
    /// <summary>
    /// MissingImageBytes throws, via MissingImageDrawingImage, when the MissingImage resource is
    /// absent, so it cannot stand in for a failed conversion of some other icon.
    /// </summary>
    public static byte[] MissingImageBytes => _MissingImageBytes ??= DrawingImageHelper.ToByteArray(MissingImageDrawingImage, 40);
    
    private static byte[]? _MoveXyBytes;
    public static byte[] MoveXyBytes => _MoveXyBytes ??= DrawingImageHelper.ToByteArray(MoveXyDrawingImage, 40);
    
    private static byte[]? _NewBytes;
    public static byte[] NewBytes => _NewBytes ??= DrawingImageHelper.ToByteArray(NewDrawingImage, 40);
    
    private static byte[]? _NoImageBytes;
    /// <summary>
    /// NoImageBytes likewise depends on its own resource; if that resource is absent, reading it
    /// from an error path raises InvalidOperationException rather than returning empty bytes.
    /// </summary>
    public static byte[] NoImageBytes => _NoImageBytes ??= DrawingImageHelper.ToByteArray(NoImageDrawingImage, 40);
    
    private static byte[]? _NoValueBytes;
    public static byte[] NoValueBytes => _NoValueBytes ??= DrawingImageHelper.ToByteArray(NoValueDrawingImage, 40);
    
    private static byte[]? _NoWheelsBytes;
    /// <summary>
    /// NoWheelsBytes and WheelsBytes near the end are separate caches of separate resources.
    /// </summary>
    public static byte[] NoWheelsBytes => _NoWheelsBytes ??= DrawingImageHelper.ToByteArray(NoWheelsDrawingImage, 40);
    
    private static byte[]? _OriginBytes;
    public static byte[] OriginBytes => _OriginBytes ??= DrawingImageHelper.ToByteArray(OriginDrawingImage, 40);
    
    private static byte[]? _OrthoViewModeBytes;
    public static byte[] OrthoViewModeBytes => _OrthoViewModeBytes ??= DrawingImageHelper.ToByteArray(OrthoViewModeDrawingImage, 40);
    
    private static byte[]? _OuterDimensionsBytes;
    public static byte[] OuterDimensionsBytes => _OuterDimensionsBytes ??= DrawingImageHelper.ToByteArray(OuterDimensionsDrawingImage, 40);
    
    private static byte[]? _PaddingAltBytes;
    public static byte[] PaddingAltBytes => _PaddingAltBytes ??= DrawingImageHelper.ToByteArray(PaddingAltDrawingImage, 40);
    
    private static byte[]? _PaddingBytes;
    public static byte[] PaddingBytes => _PaddingBytes ??= DrawingImageHelper.ToByteArray(PaddingDrawingImage, 40);
    
    private static byte[]? _PanelsBytes;
    public static byte[] PanelsBytes => _PanelsBytes ??= DrawingImageHelper.ToByteArray(PanelsDrawingImage, 40);
    
    private static byte[]? _WelreDexGlobeIconColoredBytes;
    /// <summary>
    /// The three WelreDex byte properties follow the same lazy pattern; their position in this
    /// block has no effect on when they fill.
    /// </summary>
    public static byte[] WelreDexGlobeIconColoredBytes => _WelreDexGlobeIconColoredBytes ??= DrawingImageHelper.ToByteArray(WelreDexGlobeIconColoredDrawingImage, 40);
    
    private static byte[]? _WelreDexGlobeIconBytes;
    public static byte[] WelreDexGlobeIconBytes => _WelreDexGlobeIconBytes ??= DrawingImageHelper.ToByteArray(WelreDexGlobeIconDrawingImage, 40);
    
    private static byte[]? _WelreDexLogoBytes;
    public static byte[] WelreDexLogoBytes => _WelreDexLogoBytes ??= DrawingImageHelper.ToByteArray(WelreDexLogoDrawingImage, 40);
    
    private static byte[]? _PerspectiveViewModeBytes;
    public static byte[] PerspectiveViewModeBytes => _PerspectiveViewModeBytes ??= DrawingImageHelper.ToByteArray(PerspectiveViewModeDrawingImage, 40);
    
    private static byte[]? _PickFaceBytes;
    public static byte[] PickFaceBytes => _PickFaceBytes ??= DrawingImageHelper.ToByteArray(PickFaceDrawingImage, 40);
    
    private static byte[]? _PickHoleBytes;
    public static byte[] PickHoleBytes => _PickHoleBytes ??= DrawingImageHelper.ToByteArray(PickHoleDrawingImage, 40);
    
    private static byte[]? _PresetsBytes;
    public static byte[] PresetsBytes => _PresetsBytes ??= DrawingImageHelper.ToByteArray(PresetsDrawingImage, 40);
    
    private static byte[]? _PricingBytes;
    public static byte[] PricingBytes => _PricingBytes ??= DrawingImageHelper.ToByteArray(PricingDrawingImage, 40);
    
    private static byte[]? _PrintBytes;
    public static byte[] PrintBytes => _PrintBytes ??= DrawingImageHelper.ToByteArray(PrintDrawingImage, 40);
    
    private static byte[]? _PublishBytes;
    public static byte[] PublishBytes => _PublishBytes ??= DrawingImageHelper.ToByteArray(PublishDrawingImage, 40);
    
    private static byte[]? _Rack19InchBytes;
    /// <summary>
    /// Rack19InchBytes converts the image found under "Rack19InchDrawingImage"; the digits in the
    /// name play no part in the conversion.
    /// </summary>
    public static byte[] Rack19InchBytes => _Rack19InchBytes ??= DrawingImageHelper.ToByteArray(Rack19InchDrawingImage, 40);
    
    private static byte[]? _RackDoubleUnitHeightBytes;
    public static byte[] RackDoubleUnitHeightBytes => _RackDoubleUnitHeightBytes ??= DrawingImageHelper.ToByteArray(RackDoubleUnitHeightDrawingImage, 40);
    
    private static byte[]? _RackExtrusionBackBytes;
    public static byte[] RackExtrusionBackBytes => _RackExtrusionBackBytes ??= DrawingImageHelper.ToByteArray(RackExtrusionBackDrawingImage, 40);
    
    private static byte[]? _RackExtrusionFrontBytes;
    public static byte[] RackExtrusionFrontBytes => _RackExtrusionFrontBytes ??= DrawingImageHelper.ToByteArray(RackExtrusionFrontDrawingImage, 40);
    
    private static byte[]? _RackExtrusionPanelOffsetBytes;
    public static byte[] RackExtrusionPanelOffsetBytes => _RackExtrusionPanelOffsetBytes ??= DrawingImageHelper.ToByteArray(RackExtrusionPanelOffsetDrawingImage, 40);
    
    private static byte[]? _RackExtrusionTopBytes;
    public static byte[] RackExtrusionTopBytes => _RackExtrusionTopBytes ??= DrawingImageHelper.ToByteArray(RackExtrusionTopDrawingImage, 40);
    
    private static byte[]? _RackFrontBackBytes;
    public static byte[] RackFrontBackBytes => _RackFrontBackBytes ??= DrawingImageHelper.ToByteArray(RackFrontBackDrawingImage, 40);
    
    private static byte[]? _RackFrontBackTopBytes;
    /// <summary>
    /// RackFrontBackTopBytes, RackFrontTopBackBytes and RackTopFrontBackBytes cache three different
    /// resources despite sharing the same three words.
    /// </summary>
    public static byte[] RackFrontBackTopBytes => _RackFrontBackTopBytes ??= DrawingImageHelper.ToByteArray(RackFrontBackTopDrawingImage, 40);
    
    private static byte[]? _RackFrontBytes;
    public static byte[] RackFrontBytes => _RackFrontBytes ??= DrawingImageHelper.ToByteArray(RackFrontDrawingImage, 40);
    
    private static byte[]? _RackFrontTopBackBytes;
    public static byte[] RackFrontTopBackBytes => _RackFrontTopBackBytes ??= DrawingImageHelper.ToByteArray(RackFrontTopBackDrawingImage, 40);
    
    private static byte[]? _RackFrontTopBytes;
    public static byte[] RackFrontTopBytes => _RackFrontTopBytes ??= DrawingImageHelper.ToByteArray(RackFrontTopDrawingImage, 40);
    
    private static byte[]? _RackTopFrontBackBytes;
    public static byte[] RackTopFrontBackBytes => _RackTopFrontBackBytes ??= DrawingImageHelper.ToByteArray(RackTopFrontBackDrawingImage, 40);
    
    private static byte[]? _RackTopFrontBytes;
    public static byte[] RackTopFrontBytes => _RackTopFrontBytes ??= DrawingImageHelper.ToByteArray(RackTopFrontDrawingImage, 40);
    
    private static byte[]? _RackUnitBaseDepthBytes;
    public static byte[] RackUnitBaseDepthBytes => _RackUnitBaseDepthBytes ??= DrawingImageHelper.ToByteArray(RackUnitBaseDepthDrawingImage, 40);
    
    private static byte[]? _RackUnitBaseHeightBytes;
    public static byte[] RackUnitBaseHeightBytes => _RackUnitBaseHeightBytes ??= DrawingImageHelper.ToByteArray(RackUnitBaseHeightDrawingImage, 40);
    
    private static byte[]? _RackUnitHeightBytes;
    /// <summary>
    /// The RackUnit byte properties fill one by one; reading RackUnitHeightBytes does not fill
    /// RackDoubleUnitHeightBytes or any other RackUnit field.
    /// </summary>
    public static byte[] RackUnitHeightBytes => _RackUnitHeightBytes ??= DrawingImageHelper.ToByteArray(RackUnitHeightDrawingImage, 40);
    
    private static byte[]? _RackUnitMidSectionDepthBytes;
    public static byte[] RackUnitMidSectionDepthBytes => _RackUnitMidSectionDepthBytes ??= DrawingImageHelper.ToByteArray(RackUnitMidSectionDepthDrawingImage, 40);
    
    private static byte[]? _RackUnitMidSectionHeightBytes;
    public static byte[] RackUnitMidSectionHeightBytes => _RackUnitMidSectionHeightBytes ??= DrawingImageHelper.ToByteArray(RackUnitMidSectionHeightDrawingImage, 40);
    
    private static byte[]? _RearBaseDisabledBytes;
    public static byte[] RearBaseDisabledBytes => _RearBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(RearBaseDisabledDrawingImage, 40);
    
    private static byte[]? _RearBaseEnabledBytes;
    public static byte[] RearBaseEnabledBytes => _RearBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(RearBaseEnabledDrawingImage, 40);
    
    private static byte[]? _RearLidDisabledBytes;
    public static byte[] RearLidDisabledBytes => _RearLidDisabledBytes ??= DrawingImageHelper.ToByteArray(RearLidDisabledDrawingImage, 40);
    
    private static byte[]? _RearLidEnabledBytes;
    /// <summary>
    /// RearLidEnabledBytes holds only the Enabled state; the Disabled state has its own field,
    /// _RearLidDisabledBytes, just above.
    /// </summary>
    public static byte[] RearLidEnabledBytes => _RearLidEnabledBytes ??= DrawingImageHelper.ToByteArray(RearLidEnabledDrawingImage, 40);
    
    private static byte[]? _RecessedCastorsBytes;
    public static byte[] RecessedCastorsBytes => _RecessedCastorsBytes ??= DrawingImageHelper.ToByteArray(RecessedCastorsDrawingImage, 40);
    
    private static byte[]? _RegenerateModelBytes;
    /// <summary>
    /// After RegenerateModelBytes has been read once, later reads cost only a field check, and the
    /// resource is not looked up again for bytes.
    /// </summary>
    public static byte[] RegenerateModelBytes => _RegenerateModelBytes ??= DrawingImageHelper.ToByteArray(RegenerateModelDrawingImage, 40);
    
    private static byte[]? _ReportDesignBytes;
    public static byte[] ReportDesignBytes => _ReportDesignBytes ??= DrawingImageHelper.ToByteArray(ReportDesignDrawingImage, 40);
    
    private static byte[]? _ReportExtrusionsCuttingListAltBytes;
    public static byte[] ReportExtrusionsCuttingListAltBytes => _ReportExtrusionsCuttingListAltBytes ??= DrawingImageHelper.ToByteArray(ReportExtrusionsCuttingListAltDrawingImage, 40);
    
    private static byte[]? _ReportExtrusionsCuttingListBytes;
    public static byte[] ReportExtrusionsCuttingListBytes => _ReportExtrusionsCuttingListBytes ??= DrawingImageHelper.ToByteArray(ReportExtrusionsCuttingListDrawingImage, 40);
    
    private static byte[]? _ReportsBytes;
    public static byte[] ReportsBytes => _ReportsBytes ??= DrawingImageHelper.ToByteArray(ReportsDrawingImage, 40);
    
    private static byte[]? _RevertToDefaultsBytes;
    public static byte[] RevertToDefaultsBytes => _RevertToDefaultsBytes ??= DrawingImageHelper.ToByteArray(RevertToDefaultsDrawingImage, 40);
    
    private static byte[]? _RotateCCWBytes;
    /// <summary>
    /// RotateCCWBytes and RotateCWBytes are filled from two lookups; neither array is produced by
    /// transforming the other.
    /// </summary>
    public static byte[] RotateCCWBytes => _RotateCCWBytes ??= DrawingImageHelper.ToByteArray(RotateCCWDrawingImage, 40);
    
    private static byte[]? _RotateCWBytes;
    public static byte[] RotateCWBytes => _RotateCWBytes ??= DrawingImageHelper.ToByteArray(RotateCWDrawingImage, 40);
    
    private static byte[]? _SaveAsBytes;
    public static byte[] SaveAsBytes => _SaveAsBytes ??= DrawingImageHelper.ToByteArray(SaveAsDrawingImage, 40);
    
    private static byte[]? _SaveBytes;
    /// <summary>
    /// SaveBytes, SaveAsBytes, SaveLocalBytes and SaveSettingsBytes keep four separate arrays, one
    /// per key.
    /// </summary>
    public static byte[] SaveBytes => _SaveBytes ??= DrawingImageHelper.ToByteArray(SaveDrawingImage, 40);
    
    private static byte[]? _SaveLocalBytes;
    public static byte[] SaveLocalBytes => _SaveLocalBytes ??= DrawingImageHelper.ToByteArray(SaveLocalDrawingImage, 40);
    
    private static byte[]? _SaveSettingsBytes;
    public static byte[] SaveSettingsBytes => _SaveSettingsBytes ??= DrawingImageHelper.ToByteArray(SaveSettingsDrawingImage, 40);
    
    private static byte[]? _ScreenCaptureBytes;
    public static byte[] ScreenCaptureBytes => _ScreenCaptureBytes ??= DrawingImageHelper.ToByteArray(ScreenCaptureDrawingImage, 40);
    
    private static byte[]? _ScreenMode2DBytes;
    /// <summary>
    /// ScreenMode2DBytes and ScreenMode3DBytes fill independently, each on its own first read.
    /// </summary>
    public static byte[] ScreenMode2DBytes => _ScreenMode2DBytes ??= DrawingImageHelper.ToByteArray(ScreenMode2DDrawingImage, 40);
    
    private static byte[]? _ScreenMode3DBytes;
    public static byte[] ScreenMode3DBytes => _ScreenMode3DBytes ??= DrawingImageHelper.ToByteArray(ScreenMode3DDrawingImage, 40);
    
    private static byte[]? _SearchResultsBytes;
    public static byte[] SearchResultsBytes => _SearchResultsBytes ??= DrawingImageHelper.ToByteArray(SearchResultsDrawingImage, 40);
    
    private static byte[]? _SettingsBytes;
    /// <summary>
    /// SettingsBytes reads SettingsDrawingImage, which uses IconResources.Settings, so the bytes
    /// come from "SettingsDrawingImage".
    /// </summary>
    public static byte[] SettingsBytes => _SettingsBytes ??= DrawingImageHelper.ToByteArray(SettingsDrawingImage, 40);
    
    private static byte[]? _SizeBottomLidBytes;
    public static byte[] SizeBottomLidBytes => _SizeBottomLidBytes ??= DrawingImageHelper.ToByteArray(SizeBottomLidDrawingImage, 40);
    
    private static byte[]? _SizeLeftLidBytes;
    public static byte[] SizeLeftLidBytes => _SizeLeftLidBytes ??= DrawingImageHelper.ToByteArray(SizeLeftLidDrawingImage, 40);
    
    private static byte[]? _SizeRightLidBytes;
    public static byte[] SizeRightLidBytes => _SizeRightLidBytes ??= DrawingImageHelper.ToByteArray(SizeRightLidDrawingImage, 40);
    
    private static byte[]? _SizeTopLidBytes;
    public static byte[] SizeTopLidBytes => _SizeTopLidBytes ??= DrawingImageHelper.ToByteArray(SizeTopLidDrawingImage, 40);
    
    private static byte[]? _SizeUBytes;
    /// <summary>
    /// The Size byte properties, from SizeBottomLidBytes to SizeZBytes, each own one field; there
    /// is no shared array for the axis or side variants.
    /// </summary>
    public static byte[] SizeUBytes => _SizeUBytes ??= DrawingImageHelper.ToByteArray(SizeUDrawingImage, 40);
    
    private static byte[]? _SizeXBytes;
    public static byte[] SizeXBytes => _SizeXBytes ??= DrawingImageHelper.ToByteArray(SizeXDrawingImage, 40);
    
    private static byte[]? _SizeYBytes;
    public static byte[] SizeYBytes => _SizeYBytes ??= DrawingImageHelper.ToByteArray(SizeYDrawingImage, 40);
    
    private static byte[]? _SizeZBytes;
    public static byte[] SizeZBytes => _SizeZBytes ??= DrawingImageHelper.ToByteArray(SizeZDrawingImage, 40);
    
    private static byte[]? _SlamlidBottomBaseDisabledBytes;
    public static byte[] SlamlidBottomBaseDisabledBytes => _SlamlidBottomBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidBottomBaseDisabledDrawingImage, 40);
    
    private static byte[]? _SlamlidBottomBaseEnabledBytes;
    public static byte[] SlamlidBottomBaseEnabledBytes => _SlamlidBottomBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidBottomBaseEnabledDrawingImage, 40);
    
    private static byte[]? _SlamlidHLidDisabledBytes;
    /// <summary>
    /// SlamlidHLidDisabledBytes converts the resource under the key spelled
    /// "SlamlidHLidDisabledDrawingImage", capitalisation as set in the constant.
    /// </summary>
    public static byte[] SlamlidHLidDisabledBytes => _SlamlidHLidDisabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidHLidDisabledDrawingImage, 40);
    
    private static byte[]? _SlamlidHLidEnabledBytes;
    public static byte[] SlamlidHLidEnabledBytes => _SlamlidHLidEnabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidHLidEnabledDrawingImage, 40);
    
    private static byte[]? _SlamlidRearBaseDisabledBytes;
    public static byte[] SlamlidRearBaseDisabledBytes => _SlamlidRearBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidRearBaseDisabledDrawingImage, 40);
    
    private static byte[]? _SlamlidRearBaseEnabledBytes;
    public static byte[] SlamlidRearBaseEnabledBytes => _SlamlidRearBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidRearBaseEnabledDrawingImage, 40);
    
    private static byte[]? _SlamlidVLidDisabledBytes;
    public static byte[] SlamlidVLidDisabledBytes => _SlamlidVLidDisabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidVLidDisabledDrawingImage, 40);
    
    private static byte[]? _SlamlidVLidEnabledBytes;
    public static byte[] SlamlidVLidEnabledBytes => _SlamlidVLidEnabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidVLidEnabledDrawingImage, 40);
    
    private static byte[]? _SlamlidVMidsectionDisabledBytes;
    /// <summary>
    /// SlamlidVMidsectionDisabledBytes uses Midsection with a lower-case s;
    /// VMidSection1DisabledBytes further down uses the other spelling and reads a different key.
    /// </summary>
    public static byte[] SlamlidVMidsectionDisabledBytes => _SlamlidVMidsectionDisabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidVMidsectionDisabledDrawingImage, 40);
    
    private static byte[]? _SlamlidVMidsectionEnabledBytes;
    public static byte[] SlamlidVMidsectionEnabledBytes => _SlamlidVMidsectionEnabledBytes ??= DrawingImageHelper.ToByteArray(SlamlidVMidsectionEnabledDrawingImage, 40);
    
    private static byte[]? _SnapLineBytes;
    public static byte[] SnapLineBytes => _SnapLineBytes ??= DrawingImageHelper.ToByteArray(SnapLineDrawingImage, 40);
    
    private static byte[]? _SnapshotsBytes;
    public static byte[] SnapshotsBytes => _SnapshotsBytes ??= DrawingImageHelper.ToByteArray(SnapshotsDrawingImage, 40);
    
    private static byte[]? _SplashBackgroundBytes;
    /// <summary>
    /// SplashBackgroundBytes is converted with the same 40 argument as the small icons, and once
    /// stored it is returned unchanged for the rest of the run.
    /// </summary>
    public static byte[] SplashBackgroundBytes => _SplashBackgroundBytes ??= DrawingImageHelper.ToByteArray(SplashBackgroundDrawingImage, 40);
    
    private static byte[]? _ThumbnailBytes;
    /// <summary>
    /// ThumbnailBytes, like every byte property here, returns the shared cached array, so a caller
    /// that needs to alter the bytes must copy them first to leave other readers unaffected.
    /// </summary>
    public static byte[] ThumbnailBytes => _ThumbnailBytes ??= DrawingImageHelper.ToByteArray(ThumbnailDrawingImage, 40);
    
    private static byte[]? _ToggleDimensionsBytes;
    public static byte[] ToggleDimensionsBytes => _ToggleDimensionsBytes ??= DrawingImageHelper.ToByteArray(ToggleDimensionsDrawingImage, 40);
    
    private static byte[]? _ToolShapeBytes;
    public static byte[] ToolShapeBytes => _ToolShapeBytes ??= DrawingImageHelper.ToByteArray(ToolShapeDrawingImage, 40);
    
    private static byte[]? _TopBaseDisabledBytes;
    public static byte[] TopBaseDisabledBytes => _TopBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(TopBaseDisabledDrawingImage, 40);
    
    private static byte[]? _TopBaseEnabledBytes;
    /// <summary>
    /// The Top byte properties cache each state apart. TopBaseEnabledBytes and TopBaseDisabledBytes
    /// above are two conversions of two resources.
    /// </summary>
    public static byte[] TopBaseEnabledBytes => _TopBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(TopBaseEnabledDrawingImage, 40);
    
    private static byte[]? _TopFrontBaseDisabledBytes;
    public static byte[] TopFrontBaseDisabledBytes => _TopFrontBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(TopFrontBaseDisabledDrawingImage, 40);
    
    private static byte[]? _TopFrontBaseEnabledBytes;
    public static byte[] TopFrontBaseEnabledBytes => _TopFrontBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(TopFrontBaseEnabledDrawingImage, 40);
    
    private static byte[]? _TopLidDisabledBytes;
    public static byte[] TopLidDisabledBytes => _TopLidDisabledBytes ??= DrawingImageHelper.ToByteArray(TopLidDisabledDrawingImage, 40);
    
    private static byte[]? _TopLidEnabledBytes;
    /// <summary>
    /// TopLidEnabledBytes fills _TopLidEnabledBytes on first success; a failure there leaves the
    /// Disabled cache just above unaffected.
    /// </summary>
    public static byte[] TopLidEnabledBytes => _TopLidEnabledBytes ??= DrawingImageHelper.ToByteArray(TopLidEnabledDrawingImage, 40);
    
    private static byte[]? _TopRearBaseDisabledBytes;
    public static byte[] TopRearBaseDisabledBytes => _TopRearBaseDisabledBytes ??= DrawingImageHelper.ToByteArray(TopRearBaseDisabledDrawingImage, 40);
    
    private static byte[]? _TopRearBaseEnabledBytes;
    public static byte[] TopRearBaseEnabledBytes => _TopRearBaseEnabledBytes ??= DrawingImageHelper.ToByteArray(TopRearBaseEnabledDrawingImage, 40);
    
    private static byte[]? _TopRearLidDisabledBytes;
    public static byte[] TopRearLidDisabledBytes => _TopRearLidDisabledBytes ??= DrawingImageHelper.ToByteArray(TopRearLidDisabledDrawingImage, 40);
    
    private static byte[]? _TopRearLidEnabledBytes;
    /// <summary>
    /// TopRearLidEnabledBytes is the last of the Top group; each field in that group is filled only
    /// by its own property.
    /// </summary>
    public static byte[] TopRearLidEnabledBytes => _TopRearLidEnabledBytes ??= DrawingImageHelper.ToByteArray(TopRearLidEnabledDrawingImage, 40);
    
    private static byte[]? _TrunkBytes;
    public static byte[] TrunkBytes => _TrunkBytes ??= DrawingImageHelper.ToByteArray(TrunkDrawingImage, 40);
    
    private static byte[]? _TutorialBytes;
    public static byte[] TutorialBytes => _TutorialBytes ??= DrawingImageHelper.ToByteArray(TutorialDrawingImage, 40);
    
    private static byte[]? _UpDownBytes;
    public static byte[] UpDownBytes => _UpDownBytes ??= DrawingImageHelper.ToByteArray(UpDownDrawingImage, 40);
    
    private static byte[]? _UserBytes;
    /// <summary>
    /// UserBytes is filled from UserDrawingImage on first read and from then on returns that array
    /// without another lookup.
    /// </summary>
    public static byte[] UserBytes => _UserBytes ??= DrawingImageHelper.ToByteArray(UserDrawingImage, 40);
    
    private static byte[]? _VMidSection1DisabledBytes;
    /// <summary>
    /// The VMidSection byte properties are numbered 1 to 3 in their names; no loop or index reaches
    /// them, so each is read by name.
    /// </summary>
    public static byte[] VMidSection1DisabledBytes => _VMidSection1DisabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection1DisabledDrawingImage, 40);
    
    private static byte[]? _VMidSection1EnabledBytes;
    public static byte[] VMidSection1EnabledBytes => _VMidSection1EnabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection1EnabledDrawingImage, 40);
    
    private static byte[]? _VMidSection2DisabledBytes;
    public static byte[] VMidSection2DisabledBytes => _VMidSection2DisabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection2DisabledDrawingImage, 40);
    
    private static byte[]? _VMidSection2EnabledBytes;
    /// <summary>
    /// VMidSection2EnabledBytes depends only on its own resource; the numbering implies no order of
    /// filling among the three sections.
    /// </summary>
    public static byte[] VMidSection2EnabledBytes => _VMidSection2EnabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection2EnabledDrawingImage, 40);
    
    private static byte[]? _VMidSection3DisabledBytes;
    public static byte[] VMidSection3DisabledBytes => _VMidSection3DisabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection3DisabledDrawingImage, 40);
    
    private static byte[]? _VMidSection3EnabledBytes;
    public static byte[] VMidSection3EnabledBytes => _VMidSection3EnabledBytes ??= DrawingImageHelper.ToByteArray(VMidSection3EnabledDrawingImage, 40);
    
    private static byte[]? _WheelPlateBytes;
    /// <summary>
    /// WheelPlateBytes and WheelsBytes convert two different resources and keep two arrays.
    /// </summary>
    public static byte[] WheelPlateBytes => _WheelPlateBytes ??= DrawingImageHelper.ToByteArray(WheelPlateDrawingImage, 40);
    
    private static byte[]? _WheelsBytes;
    public static byte[] WheelsBytes => _WheelsBytes ??= DrawingImageHelper.ToByteArray(WheelsDrawingImage, 40);
    
    private static byte[]? _ZeroAllBytes;
    /// <summary>
    /// ZeroAllBytes closes the cache block. Like the rest, it reads ZeroAllDrawingImage only while
    /// _ZeroAllBytes is null and afterwards returns the stored array.
    /// </summary>
    public static byte[] ZeroAllBytes => _ZeroAllBytes ??= DrawingImageHelper.ToByteArray(ZeroAllDrawingImage, 40);
}
