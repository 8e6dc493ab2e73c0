using devDept.Geometry;
using MILAVEX.CaseDesigner.Core;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Snapshot;

/// <summary>
/// Snapshots come back as byte arrays; the file and clipboard variants also store the image and
/// accept a null camera rotation, and CreateSnapshots returns one image per CaseView.
/// </summary>
public interface ISnapshotService
{
    /// <summary>
    ///     Returns the snapshot of the camera rotation after saving it to the file.
    /// </summary>
    byte[] CreateCameraSnapshotToFile(Quaternion? cameraRotation, string filePath);

    /// <summary>
    ///     Returns the snapshot of the camera rotation after setting it to the clipboard.
    /// </summary>
    byte[] CreateCameraSnapshotToClipboard(Quaternion? cameraRotation);

    /// <summary>
    ///     Returns a snapshot of the whole DesignDocument as a byte array.
    /// </summary>
    Dictionary<CaseView, byte[]> CreateSnapshots();

    /// <summary>
    ///     Returns a snapshot of the current trimetric view for the dxf report.
    /// </summary>
    byte[] CreateTrimetricSnapshot();

    /// <summary>
    /// Creates and returns extrusion cutting details for reporting.
    /// </summary>
    IEnumerable<ExtrusionCuttingDetail> CreateExtrusionCuttingDetails();
}
