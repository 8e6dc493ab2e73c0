/*
 * Value record: insertion point, size per axis, corner radii text, extrusion-cut flag.
 */
namespace MILAVEX.CaseDesigner.Models;

public record ToolShape(double InsertionX, double InsertionY,  double InsertionZ, double SizeX, double SizeY, double SizeZ, string CornerRadii, bool CutEdgeExtrusions);
