/*
 * Defines the Entity Framework Core model for the case designer's SQL Server database. Seven
 * entity sets map to tables in the dbo schema, each with its key, column lengths, database
 * defaults, indexes and foreign keys. The provider and connection come only from the options
 * passed to the constructor. OnModelCreating configures each entity in turn, then calls
 * OnModelCreatedImpl last to declare the database triggers on five of those tables.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.EntityFrameworkCore;
using MILAVEX.CaseDesigner.Api.Data.Entities;
using MILAVEX.CaseDesigner.Common;

namespace MILAVEX.CaseDesigner.Api.Data.Context
{
    public class CaseDesignerApiModel : DbContext
    {
        #region constructor

        /// <summary>
        /// The options must already name the provider and connection, since OnConfiguring adds
        /// nothing; without them the context fails on first use.
        /// </summary>
        public CaseDesignerApiModel(DbContextOptions<CaseDesignerApiModel> options)
            : base(options)
        {
        }

        #endregion

        /// <summary>
        /// Left empty so that configuration comes only from the injected options.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
        }

        #region DbSets

        /// <summary>
        /// The base DbContext constructor assigns DbSet properties that have public setters, so
        /// null! only quiets the nullable warning and the sets are never null once built.
        /// </summary>
        public virtual DbSet<ApiInfo> ApiInfo { get; set; } = null!;
        public virtual DbSet<Binary> Binaries { get; set; } = null!;
        public virtual DbSet<Category> Categories { get; set; } = null!;
        public virtual DbSet<Component> Components { get; set; } = null!;
        public virtual DbSet<ErrorLogEntry> ErrorLogEntries { get; set; } = null!;
        public virtual DbSet<Report> Reports { get; set; } = null!;
        public virtual DbSet<Template> Templates { get; set; } = null!;

        #endregion

        /// <summary>
        /// Applied after all per-entity configuration; ToTable with only a builder action keeps the
        /// table names already set in OnModelCreating.
        /// </summary>
        private void OnModelCreatedImpl(ModelBuilder modelBuilder)
        {
            // HasTrigger only tells EF Core that a trigger exists, so the SQL Server provider
            // saves without a plain OUTPUT clause, which SQL Server rejects on tables with
            // triggers. ApiInfo and ErrorLogEntry declare none and keep the default save path.
            modelBuilder.Entity<Component>().ToTable(tb => tb.HasTrigger("SetComponentUpdateCounter"));
            modelBuilder.Entity<Binary>().ToTable(tb => tb.HasTrigger("SetBinaryUpdateCounter"));
            modelBuilder.Entity<Category>().ToTable(tb => tb.HasTrigger("SetCategoryUpdateCounter"));
            modelBuilder.Entity<Template>().ToTable(tb => tb.HasTrigger("SetTemplateUpdateCounter"));
            modelBuilder.Entity<Report>().ToTable(tb => tb.HasTrigger("SetReportLastModifiedStamp"));
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The base configuration runs first so the explicit settings below take precedence.
            base.OnModelCreating(modelBuilder);

            // Every table mapped below lands in this schema, for example Component becomes
            // dbo.Component.
            modelBuilder.HasDefaultSchema("dbo");

            modelBuilder.Entity<ApiInfo>(entity =>
            {
                entity.ToTable("ApiInfo");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.LastPimProductSyncDate)
                    .IsRequired();
            });

            modelBuilder.Entity<Binary>(entity =>
            {
                entity.ToTable("Binary");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                // No maximum length is set, so the column takes the provider's unbounded size for
                // this property's type.
                entity.Property(t => t.Content)
                    .IsRequired();

                entity.Property(t => t.Extension)
                    .IsRequired()
                    .HasMaxLength(10);

                entity.Property(t => t.Description)
                    .HasMaxLength(200);
            });

            modelBuilder.Entity<Category>(entity =>
            {
                entity.ToTable("Category");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.Description)
                    .HasMaxLength(200);
                // ParentCategoryId is indexed to speed lookups of child categories through the
                // self-reference configured below.
                entity.HasIndex(t => t.ParentCategoryId);
                // A database default equal to the CLR default changes nothing for inserts: false
                // is stored either way.
                entity.Property(t => t.AdminOnly)
                    .HasDefaultValue(false)
                    .IsRequired();
                entity.Property(t => t.Sort)
                    .HasDefaultValue(0)
                    .IsRequired();
                // WithMany() without a collection makes the self-reference one-directional, so a
                // Category can reach its parent but has no child list.
                entity.HasOne(p => p.ParentCategory)
                .WithMany()
                .HasForeignKey(k => k.ParentCategoryId);
            });

            modelBuilder.Entity<Component>(entity =>
            {
                entity.ToTable("Component");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.Code)
                    .HasMaxLength(50)
                    .IsRequired();
                // Code and ComponentId (below) each carry a unique index, so saving a second
                // Component with an existing value fails with a DbUpdateException.
                entity.HasIndex(t => t.Code).IsUnique();
                entity.Property(t => t.Description)
                    .HasMaxLength(200);
                entity.Property(t => t.Weight)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.Property(t => t.CalculationUnit)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.Property(t => t.Operation3D)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.HasIndex(t => t.CategoryId);
                entity.HasIndex(t => t.SubCategoryId);
                entity.HasIndex(t => t.ThumbId);
                entity.HasIndex(t => t.Asset3DId);
                entity.Property(t => t.Movable)
                    .HasDefaultValue(false)
                    .IsRequired();
                entity.Property(t => t.Deletable)
                    .HasDefaultValue(false)
                    .IsRequired();
                entity.Property(t => t.Rotatable)
                    .HasDefaultValue(false)
                    .IsRequired();
                entity.Property(t => t.DefaultBasePrice)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.HasIndex(t => t.LastModifiedStamp);
                entity.Property(t => t.Replacements)
                    .HasMaxLength(200);
                entity.Property(t => t.Size)
                    .HasMaxLength(100);
                entity.Property(t => t.CustomerIds)
                    .HasMaxLength(200);
                entity.HasIndex(t => t.Toolshapes);
                // EF Core treats the CLR default 0 as unset and leaves the column out of the
                // INSERT. A new Component saved with UnitFactor 0 is stored with 1.
                entity.Property(t => t.UnitFactor)
                    .HasDefaultValue(1)
                    .IsRequired();
                entity.Property(t => t.Url)
                    .HasMaxLength(200);
                entity.Property(t => t.AllowedParents)
                    .HasMaxLength(400);
                entity.Property(t => t.FastenerCode)
                    .HasMaxLength(50);
                entity.Property(t => t.DefaultMachiningTime)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.Property(t => t.DefaultAssemblyTime)
                    .HasDefaultValue(0)
                    .IsRequired();
                // The same rule applies here. A new Component saved with false is left out of the
                // INSERT and stored as true, so false can only be set by a later update.
                entity.Property(t => t.DefaultExecuteDrillings)
                    .HasDefaultValue(true)
                    .IsRequired();
                entity.Property(t => t.ComponentId)
                    .HasMaxLength(90)
                    .IsRequired();
                entity.HasIndex(t => t.ComponentId).IsUnique();
                entity.Property(t => t.SalesRegions)
                    .HasMaxLength(200);
                entity.Property(t => t.FastenerComponentId)
                    .HasMaxLength(90);
                // These four references use WithMany() with no inverse collection. CategoryId and
                // SubCategoryId are separate foreign keys, each with its own index above.
                entity.HasOne(p => p.Category)
                .WithMany()
                .HasForeignKey(k => k.CategoryId);
                entity.HasOne(p => p.SubCategory)
                .WithMany()
                .HasForeignKey(k => k.SubCategoryId);
                entity.HasOne(p => p.Thumb)
                .WithMany()
                .HasForeignKey(k => k.ThumbId);
                entity.HasOne(p => p.Asset3D)
                .WithMany()
                .HasForeignKey(k => k.Asset3DId);
            });

            modelBuilder.Entity<ErrorLogEntry>(entity =>
            {
                // Unlike the other tables, this name is plural and does not match the entity name.
                entity.ToTable("ErrorLogEntries");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.Message)
                    .HasMaxLength(2048)
                    .IsRequired();

                entity.Property(t => t.ErrorHash)
                    .IsRequired()
                    .HasMaxLength(256);
                // The index is not unique, so several entries may share one ErrorHash.
                entity.HasIndex(t => t.ErrorHash);

                entity.Property(t => t.ActivationKey)
                    .HasMaxLength(40);

                entity.Property(t => t.ComputerKey)
                    .HasMaxLength(40);
            });

            modelBuilder.Entity<Report>(entity =>
            {
                entity.ToTable("Report");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.Name)
                    .IsRequired()
                    .HasMaxLength(50);

                entity.Property(t => t.Layout)
                    .IsRequired();

                // Report has only a key, name, layout and type configured; its other columns
                // follow EF Core conventions.
                entity.Property(t => t.Type)
                    .IsRequired();
            });

            modelBuilder.Entity<Template>(entity =>
            {
                entity.ToTable("Template");

                // Primary Key
                entity.HasKey(t => t.Id);

                // Properties
                entity.Property(t => t.Id)
                    .ValueGeneratedOnAdd()
                    .IsRequired();

                entity.Property(t => t.Name)
                    .HasMaxLength(50)
                    .IsRequired();

                entity.Property(t => t.Description)
                    .HasMaxLength(200);
                // ThumbId is indexed to match the Thumb relationship configured at the end of this
                // block.
                entity.HasIndex(t => t.ThumbId);
                entity.Property(t => t.AdminOnly)
                    .HasDefaultValue(false)
                    .IsRequired();
                entity.Property(t => t.Sort)
                    .HasDefaultValue(0)
                    .IsRequired();
                entity.HasOne(p => p.Thumb)
                .WithMany()
                .HasForeignKey(k => k.ThumbId);
            });

            // Called last so the trigger declarations apply to tables that are already fully
            // mapped.
            OnModelCreatedImpl(modelBuilder);
        }
    }
}
