/*
 * Contract for the 3D viewport: it exposes the design document, camera orientation and its
 * previous value, action and selection modes, and projection. It converts between screen and world
 * coordinates, picks entities under the cursor or inside a rectangle, saves and restores cameras,
 * and gives access to the manipulator, entities, blocks and temporary entities. The file also
 * declares a minimal read-only orientation contract and the 2D/3D screen mode enum.
 */
using devDept.Geometry;
using Block = devDept.Eyeshot.Block;
using System.Drawing;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public interface IEyeShotRenderer : IEyeShotModel
{
    DesignDocument Document { get; }

    Color SelectionColor { get; }

    /// <summary>
    /// The orientation of the camera (front, back, top, etc).
    /// </summary>
    CaseView ViewOrientation { get; set; }

    /// <summary>
    /// The previous orientation of the camera (front, back, top, etc).
    /// </summary>
    CaseView PreviousViewOrientation { get; }

    actionType ActionMode { get; set; }

    selectionFilterType SelectionType { get; set; }

    Viewport ActiveViewport { get; }

    void Invalidate();

    /// <summary>
    /// Returns an entity index, not the entity itself; selectableOnly defaults to true.
    /// </summary>
    int GetEntityUnderMouseCursor(Point getMousePosAsDrawingPoint, bool selectableOnly = true);

    /// <summary>
    /// Returns the indices of visible entities inside a screen rectangle and filters by
    /// selectability by default.
    /// </summary>
    int[] GetAllVisibleEntities(Rectangle selectionBox, bool selectableOnly = true);

    System.Windows.Point GetMousePosition(System.Windows.Input.MouseEventArgs mouseEventArgs);

    /// <summary>
    /// Try-style signature: the bool result says whether a point was found, and that point is
    /// written to intPoint.
    /// </summary>
    bool ScreenToPlane(Point mousePos, Plane plane, out Point3D intPoint);

    Point3D WorldToScreen(Point3D input);

    Point3D ScreenToWorld(Point mousePos);

    void SetView(viewType viewType);

    void SetView(viewType viewType, bool zoomFit, bool animate);

    /// <summary>
    /// Pairs with RestoreView: a camera captured here through the out parameter can be passed back
    /// later.
    /// </summary>
    void SaveView(out Camera saved);

    void RestoreView(Camera saved);

    void AdjustNearAndFarPlanes();

    void SetViewOrientation(CaseView viewOrientation, bool zoomFit, bool animate);

    ObjectManipulator Manipulator { get; }

    projectionType ProjectionMode { get; set; }

    void SetSelectionColor(Color color);

    EntityList Entities { get; }

    BlockKeyedCollection Blocks { get; }

    void CopyToClipboardRaster(Size size);

    TempEntityList TempEntities { get; }
}

/// <summary>
/// Exposes only the current view orientation, for consumers that need nothing else from the
/// renderer.
/// </summary>
public interface IEyeShotRendererInfoService
{
    CaseView CurrentViewOrientation { get; }
}

/// <summary>
/// Fixed values 0 and 1 give each screen mode a stable numeric form.
/// </summary>
public enum ScreenMode
{
    ScreenMode3D = 0,
    ScreenMode2D = 1
}
