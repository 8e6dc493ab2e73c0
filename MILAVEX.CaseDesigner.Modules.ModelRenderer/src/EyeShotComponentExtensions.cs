/*
 * Helpers over the Eyeshot entity API: one hands a container-resolved component its model, one
 * reads a block reference from an entity list by index, and two project an entity's box corners
 * through a transformation.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using MILAVEX.CaseDesigner.Core.EyeShot;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Modules.ModelRenderer
{
    public static class EyeShotComponentExtensions
    {
        public static void ConnectEyeShotAwareExtension<T>(this IEyeShotModel eyeShotModeler) where T : class,IEyeShotAware
        {
            // Prism's container resolves T, and any result that is not a T, null included, raises
            // the exception, so Model is never assigned to the wrong object.
            if(ContainerLocator.Container.Resolve(typeof(T)) is not T localComponentExtension)
                throw new NullReferenceException("The requested EyeShotAwareExtension could not be resolved as " + typeof(T).Name + ". Make sure this type has been registered in the DI container.");

            localComponentExtension.Model = eyeShotModeler;
        }

        public static bool TryGetEntityByIndex(this IReadOnlyList<Entity> entityCollection, int index, out BlockReference blockReference)
        {
            blockReference = null;

            // Count - 1 < index means index >= Count: with three entities, indexes 0 to 2 pass and
            // 3 returns false.
            if (entityCollection is null || index < 0 || entityCollection.Count - 1 < index)
                return false;

            if (entityCollection[index] is not BlockReference blockRef)
                return false;

            blockReference = blockRef;
            return true;
        }

        public static TranslatedBoundingBox TranslatedBoundingBox(this Entity input, Transformation transform)
        {
            Utility.GetBoundingBoxTransformed(transform, input.BoxMin, input.BoxMax, out var localBoxMin, out var localBoxMax);
            return new TranslatedBoundingBox { BoxMin = localBoxMin, BoxMax = localBoxMax};
        }

        /// <summary>
        /// Same corner computation as TranslatedBoundingBox, returned as an Eyeshot BoundingBox
        /// instead.
        /// </summary>
        public static BoundingBox TransformedBoundingBox(this Entity input, Transformation transform)
        {
            Utility.GetBoundingBoxTransformed(transform, input.BoxMin, input.BoxMax, out var localBoxMin, out var localBoxMax);
            return new BoundingBox(localBoxMin, localBoxMax);
        }
    }
}
