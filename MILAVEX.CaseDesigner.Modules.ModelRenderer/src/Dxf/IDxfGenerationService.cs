/*
 * Contract for exporting the design to a DXF file at a given location and for passing in snapshot
 * data for the DXF report.
 */
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Dxf;

public interface IDxfGenerationService
{
    void ExportToDxfFile(string fileLocation);

    void SetDxfReportSnapshots(DxfReportSnapshotCommandArgs args);
}
