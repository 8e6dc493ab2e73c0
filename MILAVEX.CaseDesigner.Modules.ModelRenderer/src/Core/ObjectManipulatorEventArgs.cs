/*
 * Event data pairing a manipulated entity's id with the transformation applied to it.
 */
using MILAVEX.CaseDesigner.Core;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Core
{
    public record ObjectManipulatorEventArgs(string EntityId, Transformation Transformation);
}
