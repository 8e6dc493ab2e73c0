/*
 * Names a DXF layer kind: routing, drilling or tool shape.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum DxfLayerType
{
    Routing = 0,
    Drilling,
    ToolShape
}
