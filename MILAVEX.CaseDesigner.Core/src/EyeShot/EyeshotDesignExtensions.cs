/*
 * Points the active viewport of a design at a CaseView and returns the design for chaining.
 * Isometric uses orthographic projection and every other value uses perspective. Each named
 * direction then maps to the matching standard view.
 */
using devDept.Eyeshot;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Core.EyeShot;

public static class EyeshotDesignExtensions
{
    public static IDesign SetViewOrientation(this IDesign design, CaseView view)
    {
        design.ActiveViewport.Camera.ProjectionMode = view is CaseView.Isometric ? projectionType.Orthographic : projectionType.Perspective;
        
        switch (view)
        {
            case CaseView.Top:
                design.ActiveViewport.SetView(viewType.Top);
                break;
            case CaseView.Bottom:
                design.ActiveViewport.SetView(viewType.Bottom);
                break;
            case CaseView.Back:
                design.ActiveViewport.SetView(viewType.Back);
                break;
            case CaseView.Front:
                design.ActiveViewport.SetView(viewType.Front);
                break;
            case CaseView.Right:
                design.ActiveViewport.SetView(viewType.Right);
                break;
            case CaseView.Left:
                design.ActiveViewport.SetView(viewType.Left);
                break;
            case CaseView.Isometric:
                design.ActiveViewport.SetView(viewType.Iso);
                break;
            case CaseView.Trimetric:
                design.ActiveViewport.SetView(viewType.Trimetric);
                break;
            // None and Custom keep the current camera direction, but the projection has already
            // been switched to perspective above.
            case CaseView.None:
            case CaseView.Custom:
                break;
            // Values outside the enum throw before the design is returned.
            default: throw new ArgumentOutOfRangeException(nameof(view), view, null);
        }

        return design;
    }
}
