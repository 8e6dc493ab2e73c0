/*
 * Names the display mode; View3D is zero, the default.
 */
namespace MILAVEX.CaseDesigner.Models;

public enum ViewMode
{ 
    View3D = 0, 
    Edit
}
