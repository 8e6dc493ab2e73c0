/*
 * Up creates one table of optional numeric and boolean values keyed by an autoincrementing Id and
 * tied to a ComponentId, plus a lookup index on ComponentId. Down reverses this by dropping the
 * table.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MILAVEX.CaseDesigner.UserDbMigrations
{
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The table below is created in dbo, so the schema has to be ensured first.
            migrationBuilder.EnsureSchema(
                name: "dbo");

            // Apart from Id and ComponentId, every column is nullable, so a row can leave any
            // value unset; the bool column is stored as INTEGER.
            migrationBuilder.CreateTable(
                name: "CustomComponentPropertyOverrides",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AssemblyTime = table.Column<double>(type: "REAL", nullable: true),
                    BasePrice = table.Column<double>(type: "REAL", nullable: true),
                    BasePriceSurcharge = table.Column<double>(type: "REAL", nullable: true),
                    ComponentId = table.Column<int>(type: "INTEGER", nullable: false),
                    MachiningTime = table.Column<double>(type: "REAL", nullable: true),
                    NumberOfRivets = table.Column<int>(type: "INTEGER", nullable: true),
                    ShowInSelectionLists = table.Column<bool>(type: "INTEGER", nullable: true),
                    WastePercentage = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CustomComponentPropertyOverrides", x => x.Id);
                });

            // The index is not marked unique, so several rows may share one ComponentId.
            migrationBuilder.CreateIndex(
                name: "IX_CustomComponentPropertyOverrides_ComponentId",
                schema: "dbo",
                table: "CustomComponentPropertyOverrides",
                column: "ComponentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index, but the dbo schema ensured in Up stays.
            migrationBuilder.DropTable(
                name: "CustomComponentPropertyOverrides",
                schema: "dbo");
        }
    }
}
