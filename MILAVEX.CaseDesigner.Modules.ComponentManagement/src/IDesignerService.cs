using System.Windows.Input;
using devDept.Eyeshot.Control;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Models;

namespace MILAVEX.CaseDesigner.Modules.ComponentManagement
{
    /// <summary>
    /// Bridge between the view models and the Eyeshot design: loads assets, and holds the tool
    /// shape, parent snap line and drillings in model space.
    /// </summary>
    public interface IDesignerService
    {
        event EventHandler<object> EntityUnderCursorChanged;

        event EventHandler<KeyEventArgs> KeyDown;

        event EventHandler<string> AssetChanged;

        /// <summary>
        /// Carries the move as a delta vector, not the new absolute point.
        /// </summary>
        event EventHandler<Vector3D> InsertionPointChanged;

        /// <summary>
        /// Fires when the selection of a face is performed.
        /// Will fire after the face color has changed.
        /// </summary>
        event EventHandler<Point3D> OnPickFace;

        /// <summary>
        /// Assigns a <see cref="Design"/> object to the underlying ViewportLayout 
        /// </summary>
        internal void AssignModel(Design design);

        /// <summary>
        /// Starts the face picking mode.
        /// This will set the mouse mode to face picking.
        /// </summary>
        void StartPickFaceMode();

        /// <summary>
        /// Stops the face picking mode.
        /// This will set the mouse mode to standard view.
        /// </summary>
        void StopPickFaceMode();

        /// <summary>
        /// The background asset block; meaningful only while HasAsset is true.
        /// </summary>
        BlockReference LoadedAsset { get; }

        bool HasAsset { get; }

        Point3D InsertionPoint { get; }

        /// <summary>
        /// Load a background 3dAsset from an entity Reference type
        /// </summary>
        /// <param name="binaryContent">The binary file content of a Eyeshot entity reference</param>
        /// <param name="code">A unique code to mark these parts</param>
        void Load3dAsset(byte[] binaryContent, string code);

        /// <summary>
        /// Import a 3rd party file
        /// </summary>
        void ImportAsset(string fileName, string code);

        void ExportAsset(string fileName);

        /// <summary>
        /// The code selects the parts marked by the same code given to Load3dAsset or ImportAsset.
        /// </summary>
        byte[] Get3dAssetAsByteArray(string code);

        /// <summary>
        /// Clears any assets in model space from ViewportLayout and no longer have control over the model
        /// </summary>
        void ClearAsset();

        void RotateAsset(Axis axis);

        /// <summary>
        /// Reflects the snap line currently held by the design, not the stored component.
        /// </summary>
        bool HasParentSnapping { get; }

        /// <summary>
        /// Reflects the tool shape entity in the design; view models read it after each rebuild.
        /// </summary>
        bool HasToolShape { get; }

        IEnumerable<Entity> ToolShapeEntities { get; }

        Entity ToolShapeRegion { get; }
        Entity ToolShapeBrep { get; }

        /// <summary>
        /// Indicates that the first asset from the background layer has been set to the Design view (ModelSpace)
        /// </summary>
        bool IsLoaded { get; }

        void UpdateInsertionPoint(Point3D newInsertionPoint);

        void RotateToolShape(Axis axis);

        void ClearToolShape();

        void SetToolShapeVisibility(bool value);

        /// <summary>
        /// Moves the existing tool shape without rebuilding it from its size.
        /// </summary>
        void UpdateToolShapeInsertionPoint(Point3D newInsertionPoint);

        void SetDrillingsVisibility(bool value);

        void AddOrUpdateSelectedDrilling(Drilling drilling);

        IEnumerable<Drilling> GetDrillings();

        void RemoveDrilling(Drilling drilling);

        void SelectDrilling(Drilling drilling);

        /// <summary>
        /// Creates the snap line if absent, otherwise replaces it.
        /// </summary>
        void AddOrUpdateParentSnapping(ParentSnapping parentSnapping);

        void RemoveParentSnapping();

        void SetParentSnappingVisibility(bool value);

        /// <summary>
        /// Adds a new tool shape based on the provided size in model space from modelling studio.
        /// Assumes all values in inches.
        /// </summary>
        void AddToolShape(Size3D size, Point3D insertionPoint, string cornerRadii);

        /// <summary>
        /// Rebuilds the tool shape entity from size, point and radii, replacing the existing one.
        /// </summary>
        void CreateToolShapeEntity(Size3D size, Point3D insertionPoint, string cornerRadii);

        Size GetAssetSize();

        void RemoveDrillings();

        /// <summary>
        /// Determines if the asset entity has changed from default
        /// </summary>
        bool AssetDirty();

        /// <summary>
        /// Call after saving so AssetDirty reports only later edits.
        /// </summary>
        void ResetAssetDirty();

        /// <summary>
        /// Gets the shifted origin value by using the center point of the asset on the specified axis. Default is Y.
        /// </summary>
        double GetShiftedOriginValueFor(Axis? centerOnAxis);

        Props GetPopulatePropsFromAsset(string additionalPropsString, Category subCategory);

        /// <summary>
        /// Set the visibility of the dimensions
        /// </summary>
        /// <param name="value"></param>
        void SetOrToggleDimensionsVisibility(bool? value);
    }
}
