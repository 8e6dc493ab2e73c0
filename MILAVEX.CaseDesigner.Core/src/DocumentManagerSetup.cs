using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core
{
    /// <summary>
    /// Container wiring for documents, parameters and file migrations.
    /// </summary>
    public static class DocumentManagerSetup
    {
        public static IContainerRegistry UseDocumentManager(this IContainerRegistry registry)
        {
            registry.RegisterSingleton<IDocumentLoader, DocumentFileLoader>();
            registry.RegisterSingleton<IDocumentManagerService, DocumentManagerService>();
            registry.Register<IParameterManagerService, ParameterManagerService>();
            registry.RegisterDocumentFileMigrationImplements();
            return registry;
        }


        /// <summary>
        /// Every concrete IDocumentFileMigration in an already loaded assembly whose name starts
        /// with "MILAVEX." is registered under the same interface, so consumers can resolve all of
        /// them. Assemblies not yet loaded when this runs are not scanned.
        /// </summary>
        private static IContainerRegistry RegisterDocumentFileMigrationImplements(this IContainerRegistry registry)
        {
            Type[] arrayCkasser;


            // A null assembly name counts as no match, so such assemblies are skipped.
            foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(x=> x.GetName().Name?.StartsWith("MILAVEX.") ?? false))
            {
                List<Type> types = new List<Type>();
                types.AddRange(
                    assembly.DefinedTypes.Where(x => typeof(IDocumentFileMigration).IsAssignableFrom((Type)x) && (x != null && !(x.IsInterface || x.IsAbstract))).Cast<Type>()
                );


                arrayCkasser = types.ToArray();
                if (arrayCkasser.Length != 0 )
                {

                    foreach ( Type implementationType in arrayCkasser)
                    {
                        // Each migration is a singleton; registering several types under one
                        // service type relies on the container keeping them all for collection
                        // resolution.
                        registry.RegisterSingleton(typeof(IDocumentFileMigration), implementationType);
                    }
                }
            }

            return registry;
        }



    }
}
