/*
 * Names the report kinds; each member except Undefined carries a display title in its Description
 * attribute, and the numbers run from zero to five.
 */
using System.ComponentModel;

namespace MILAVEX.CaseDesigner.Models;

public enum ReportType
{
    Undefined = 0,
    
    [Description("Calculation Report")]
    Calculation = 1,

    [Description("Bill of Materials Report")]
    BillOfMaterials = 2,

    [Description("Snapshots Report")]
    Snapshots = 3,
    
    [Description("DXF Report")]
    DxfSnapshots = 4,
    
    [Description("Extrusions Report")]
    Extrusions = 5
}
