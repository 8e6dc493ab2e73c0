/*
 * Moves the stored component property overrides from the CustomComponentPropertyOverrides table
 * into a table named ComponentPropertyOverrides in the dbo schema, keeping every column and row.
 * Up creates the new table and its ComponentId index, copies the rows with an INSERT ... SELECT,
 * then drops the old table. Down runs the same three steps in the opposite direction. The order
 * matters in both: the copy needs both tables to exist, so the drop has to come last.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MILAVEX.CaseDesigner.UserDbMigrations
{
    /// <inheritdoc />
    public partial class RenameCustomComponentPropertyOverrides : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Columns match the earlier table one for one; only the table, key and index names
            // change. Every override value is nullable, while ComponentId is required.
            migrationBuilder.CreateTable(
                name: "ComponentPropertyOverrides",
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
                    // Id is set explicitly by the copy below, so existing keys keep their values.
                    // With SQLite autoincrement, a later new row gets an id above the largest one
                    // in use; for example, after copying ids 1, 2 and 5, the next added row gets
                    // 6.
                    table.PrimaryKey("PK_ComponentPropertyOverrides", x => x.Id);
                });

            // The index is not unique, so it speeds lookups by ComponentId but does not stop a
            // component from having more than one override row.
            migrationBuilder.CreateIndex(
                name: "IX_ComponentPropertyOverrides_ComponentId",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                column: "ComponentId");

            // Stored override rows are copied into the new table before the earlier one is dropped.
            migrationBuilder.Sql(
                "INSERT INTO ComponentPropertyOverrides (Id, AssemblyTime, BasePrice, BasePriceSurcharge, ComponentId, MachiningTime, NumberOfRivets, ShowInSelectionLists, WastePercentage) " +
                "SELECT Id, AssemblyTime, BasePrice, BasePriceSurcharge, ComponentId, MachiningTime, NumberOfRivets, ShowInSelectionLists, WastePercentage FROM CustomComponentPropertyOverrides;");

            // The old table's primary key and ComponentId index are removed along with it, so only
            // the new names remain afterwards.
            migrationBuilder.DropTable(
                name: "CustomComponentPropertyOverrides",
                schema: "dbo");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {

            // The old table is recreated with the same column types and nullability as the new
            // one, so the copy back needs no conversion and cannot fail on a NOT NULL column.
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
                    // The primary key gets its earlier name back, matching the restored table
                    // name.
                    table.PrimaryKey("PK_CustomComponentPropertyOverrides", x => x.Id);
                });

            // The index also gets its earlier name back and is again not unique.
            migrationBuilder.CreateIndex(
                name: "IX_CustomComponentPropertyOverrides_ComponentId",
                schema: "dbo",
                table: "CustomComponentPropertyOverrides",
                column: "ComponentId");

            // Rows in the renamed table are copied back before it is dropped.
            migrationBuilder.Sql(
                "INSERT INTO CustomComponentPropertyOverrides (Id, AssemblyTime, BasePrice, BasePriceSurcharge, ComponentId, MachiningTime, NumberOfRivets, ShowInSelectionLists, WastePercentage) " +
                "SELECT Id, AssemblyTime, BasePrice, BasePriceSurcharge, ComponentId, MachiningTime, NumberOfRivets, ShowInSelectionLists, WastePercentage FROM ComponentPropertyOverrides;");

            // The renamed table is dropped only after its rows have been copied, so reverting
            // loses no override values.
            migrationBuilder.DropTable(
                name: "ComponentPropertyOverrides",
                schema: "dbo");
        }
    }
}
