using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using MILAVEX.CaseDesigner.Data.Context;

#nullable disable

namespace MILAVEX.CaseDesigner.UserDbMigrations
{
    [DbContext(typeof(UserDataModel))]
    [Migration("20231206160829_RenameCustomComponentPropertyOverrides")]
    partial class RenameCustomComponentPropertyOverrides
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasDefaultSchema("dbo")
                .HasAnnotation("ProductVersion", "7.0.13");

            modelBuilder.Entity("MILAVEX.CaseDesigner.Data.Entities.ComponentPropertyOverrides", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<double?>("AssemblyTime")
                        .HasColumnType("REAL");

                    b.Property<double?>("BasePrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("BasePriceSurcharge")
                        .HasColumnType("REAL");

                    b.Property<int>("ComponentId")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("MachiningTime")
                        .HasColumnType("REAL");

                    b.Property<int?>("NumberOfRivets")
                        .HasColumnType("INTEGER");

                    b.Property<bool?>("ShowInSelectionLists")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("WastePercentage")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("ComponentId");

                    b.ToTable("ComponentPropertyOverrides", "dbo");
                });
#pragma warning restore 612, 618
        }
    }
}
