/*
 * Collects all descendants of an entity by following parent links recursively, depth first, so
 * each child comes right before its own descendants. Children with a booleaned or cut result are
 * skipped, along with their whole subtree.
 */
using System.Linq.Expressions;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using MILAVEX.CaseDesigner.Core.EyeShot;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer;

public partial class EyeShotModelerService : IEyeShotModelerService
{
    # region Parent Child Relationship
    private List<Entity> GetChildEntityIds(Entity parent)
    {
        
        var childEntities = new List<Entity>();

        foreach (var child in ModelerEntities.ByParent(parent.Id().OriginalId())
                     .Where(x => !ModelerEntities.HasBooleanedResult(x.Id()) && !ModelerEntities.HasCuttedResult(x.Id())))
        {
            childEntities.Add(child);
            childEntities.AddRange(GetChildEntityIds(child));
        }

        return childEntities;
    }
    # endregion
}
