/*
 * Names the categories components are grouped under; Undefined is zero, the value an unset field
 * holds, and the names after Template alias earlier members, so they share those members' numbers
 * and compare equal to them.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum ComponentCategory
{
    Undefined = 0,
    Panels,
    Extrusions,
    Latches,
    Hinges,
    Handles,
    Dishes,
    Corners,
    Feet,
    Castors,
    CastorBoards,
    Padding,
    DividerParts,
    Fasteners,
    UiComponents,
    Miscellaneous,
    Standard,
    ProductComponent,
    AbstractHardwarePoint,
    EntitiesToExcludeForExport,
    MetalePannel,
    ScaledBox,
    TakeOff,
    Accessory,
    Carcass,
    Case,
    COMPONENT,
    CONNECTOR,
    Core,
    Drilling,
    Hardware,
    HoleCutter,
    MiscPanels,
    MODELING,
    Nature,
    PanelFeature,
    PART,
    SHAPE,
    Template,
    // Names callers use for the categories above.
    None = Undefined,
    Panel = Panels,
    Fastener = Fasteners,
    Extrusion = Extrusions,
    Handle = Handles,
    Castorboard = CastorBoards,
    Caster = Castors,
    // 014's PanelService names the panels so.
    PanelOrLayer = Panels,
    Pad = Padding,
    /// <summary>
    /// Wheels, Caster and Castors all hold one value, so a switch can list only one of them.
    /// </summary>
    Wheels = Castors
}
