/*
 * Groups a hardware block reference with its drilling entities and tool shape.
 */
using System.Collections.Generic;
using devDept.Eyeshot.Entities;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer.Dxf;

public record ModelHardware(BlockReference Hardware, List<Entity> Drillings, Entity Toolshape);
