/*
 * Describes one castor board and its castors; the ids, vector and castor list are init-only, while
 * orientation and index stay writable after construction.
 */
using System.Collections.Generic;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Services;

public class CastorsOnCastorBoards
{
    public string CastorBoardId { get; init; }
    public string ParentId { get; init; }
    public Vector2D Vector { get; init; }
    public Orientation Orientation { get; set; }
    public int Index { get; set; }
    public IEnumerable<CastorOnCastorBoard> Castors { get; init; }
}
