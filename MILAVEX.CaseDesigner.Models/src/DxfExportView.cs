/*
 * Names the side a DXF export shows; Front aliases Outside.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum DxfExportView
{
    Inside = 0,
    Outside,
    Front = Outside,
}
