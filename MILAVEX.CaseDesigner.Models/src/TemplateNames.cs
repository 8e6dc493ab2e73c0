namespace MILAVEX.CaseDesigner.Models;

/// <summary>
/// Values are explicit and not contiguous; keep existing numbers when adding templates.
/// </summary>
public enum  TemplateNames
{
    Trunk = 2, 
    Combo = 3,
    Single_F = 4,
    Double_F = 5,
    Split_Combo = 9,
    Double_TF = 10,
    Double_FT = 11,
    Triple_TFB = 12,
    Triple_FBT = 13,
    Triple_FTB = 14,
    // Templates the 2.0.53 migration names; their ids are not known here and follow on.
    Slanted,
    OfficeTablet,
    InstrumentCaseWheels,
    InstrumentCaseHandleWithWheels,
    SingleWheelBaseBoxPlain,
    SingleWheelBaseBoxHandle,
    InstrumentCaseSlanted
}
