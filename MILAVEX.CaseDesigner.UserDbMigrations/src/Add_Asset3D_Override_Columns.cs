/*
 * Moves the ComponentPropertyOverrides table of the UserDataModel database from a NumberOfRivets
 * integer column to three nullable text columns: Drillings, ParentSnapPoint and Toolshapes. Entity
 * Framework Core runs Up when migrating forward and Down when reverting, and Down undoes Up's
 * steps in reverse order. BuildTargetModel describes the model as it stands once Up has run,
 * covering ComponentPrice, ComponentPropertyOverrides and Preset. Entity Framework compares
 * against that model when it builds later migrations, so it must stay in step with Up.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using MILAVEX.CaseDesigner.Data.Context;
using MILAVEX.CaseDesigner.Data.Entities;

#nullable disable

namespace MILAVEX.CaseDesigner.UserDbMigrations
{
    /// <summary>
    /// The DbContext attribute binds this migration to UserDataModel. The Migration id is the key
    /// Entity Framework sorts by to place it among that context's migrations, and the key it
    /// records once the migration is applied.
    /// </summary>
    [DbContext(typeof(UserDataModel))]
    [Migration("20240610123647_Add_Asset3D_Override_Columns")]
    public class Add_Asset3D_Override_Columns : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The drop comes first and deletes whatever rivet counts the rows held; nothing copies
            // them into the new columns.
            migrationBuilder.DropColumn(
                name: "NumberOfRivets",
                table: "ComponentPropertyOverrides",
                schema: "dbo");

            // Each new column is nullable with no default, so existing rows get null in all three,
            // and inserts that omit them still succeed.
            migrationBuilder.AddColumn<string>(
                name: "Drillings",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                schema: "dbo",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ParentSnapPoint",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                schema: "dbo",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Toolshapes",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                schema: "dbo",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "Drillings",
                table: "ComponentPropertyOverrides",
                schema: "dbo");

            migrationBuilder.DropColumn(
                name: "ParentSnapPoint",
                table: "ComponentPropertyOverrides",
                schema: "dbo");

            migrationBuilder.DropColumn(
                name: "Toolshapes",
                table: "ComponentPropertyOverrides",
                schema: "dbo");

            // Re-adding NumberOfRivets as a nullable INTEGER restores the column Up removed, but
            // every row gets null because the dropped values were not kept.
            migrationBuilder.AddColumn<int>(
                name: "NumberOfRivets",
                table: "ComponentPropertyOverrides",
                type: "INTEGER",
                schema: "dbo",
                nullable: true);
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasDefaultSchema("dbo")
                .HasAnnotation("ProductVersion", "8.0.4");

            modelBuilder.Entity("MILAVEX.CaseDesigner.Data.Entities.ComponentPrice", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // Code is required and capped at 50 characters. Id, in this entity and the
                    // other two, is the key and is generated by the database on insert.
                    b.Property<string>("Code")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("TEXT");

                    b.Property<long?>("LastModifiedStamp")
                        .HasColumnType("INTEGER");

                    b.Property<double>("Price")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.ToTable(nameof(ComponentPrice), "dbo");
                });

            // Here the table name and several column names come from nameof on the entity class.
            // Renaming the class or one of those properties would change this model, while Up and
            // Down keep using literal names.
            modelBuilder.Entity("MILAVEX.CaseDesigner.Data.Entities.ComponentPropertyOverrides", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<double?>(nameof(ComponentPropertyOverrides.AssemblyTime))
                        .HasColumnType("REAL");

                    b.Property<double?>(nameof(ComponentPropertyOverrides.BasePrice))
                        .HasColumnType("REAL");

                    b.Property<double?>(nameof(ComponentPropertyOverrides.BasePriceSurcharge))
                        .HasColumnType("REAL");

                    b.Property<int>(nameof(ComponentPropertyOverrides.ComponentId))
                        .HasColumnType("INTEGER");

                    // Drillings, ParentSnapPoint and Toolshapes appear here and NumberOfRivets
                    // does not, which matches the columns as Up leaves them.
                    b.Property<string>("Drillings")
                        .HasColumnType("TEXT");

                    b.Property<double?>(nameof(ComponentPropertyOverrides.MachiningTime))
                        .HasColumnType("REAL");

                    b.Property<string>("ParentSnapPoint")
                        .HasColumnType("TEXT");

                    b.Property<bool?>("ShowInSelectionLists")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Toolshapes")
                        .HasColumnType("TEXT");

                    b.Property<double?>("WastePercentage")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    // The index on ComponentId is not declared unique, so several override rows
                    // may refer to the same component.
                    b.HasIndex("ComponentId");

                    b.ToTable(nameof(ComponentPropertyOverrides), "dbo");
                });

            modelBuilder.Entity("MILAVEX.CaseDesigner.Data.Entities.Preset", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // DisplayContext, PresetComponents and Title are required, and DisplayContext
                    // and Title are capped at 200 characters; Parameters has no such rule and may
                    // be null.
                    b.Property<string>("DisplayContext")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.Property<string>(nameof(Preset.Parameters))
                        .HasColumnType("TEXT");

                    b.Property<string>("PresetComponents")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>(nameof(Preset.TemplateId))
                        .HasColumnType("INTEGER");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable(nameof(Preset), "dbo");
                });
        }
    }
}
