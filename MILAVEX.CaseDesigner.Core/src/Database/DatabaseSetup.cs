using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MILAVEX.CaseDesigner.Data.Context;
using Prism.Ioc;

namespace MILAVEX.CaseDesigner.Core.Database
{
    public static class DatabaseSetup
    {
        public static IContainerRegistry UseUserDb(this IContainerRegistry registry)
        {
            var dataContextOptionsBuilder = new DbContextOptionsBuilder<UserDataModel>();
            dataContextOptionsBuilder.UseSqlite(DbManager.GetUserDbConnectionString(), options =>
            {
                options.CommandTimeout(1); // Decrease timeout to 1s from the default to prevent excessive waiting since busy timeout is already set
            });
            
            // Options are typed per context, so this does not replace the CaseDesignerModel
            // options. The context is transient, so each resolve gets its own instance.
            registry.RegisterInstance(dataContextOptionsBuilder.Options);
            registry.Register<UserDataModel>();
            return registry;
        }

        public static IContainerRegistry UseLocalDb(this IContainerRegistry registry, string overrideDbPath = null)
        {
            var dataContextOptionsBuilder = new DbContextOptionsBuilder<CaseDesignerModel>();
            dataContextOptionsBuilder.UseSqlite(DbManager.GetLocalDbConnectionString(overrideDbPath), options =>
            {
                options.CommandTimeout(1); // Decrease timeout to 1s from the default to prevent excessive waiting since busy timeout is already set
            });
            
            registry.RegisterInstance(dataContextOptionsBuilder.Options);
            // The options instance is shared, while each resolve creates a new CaseDesignerModel.
            registry.Register<CaseDesignerModel>();
            return registry;
        }

        /// <summary>
        /// Variant for Microsoft dependency injection. It takes the connection string directly
        /// instead of building it through DbManager.
        /// </summary>
        public static IServiceCollection UseLocalDb(this IServiceCollection registry, string connectionString)
        {
            var dataContextOptionsBuilder = new DbContextOptionsBuilder<CaseDesignerModel>();
            dataContextOptionsBuilder.UseSqlite(connectionString, options =>
            {
                options.CommandTimeout(1); // Decrease timeout to 1s from the default to prevent excessive waiting since busy timeout is already set
            });

            // The options are a singleton and the context is transient, matching the Prism
            // registration above.
            registry.AddSingleton(dataContextOptionsBuilder.Options);
            registry.AddTransient<CaseDesignerModel>();

            return registry;
        }
    }
}
