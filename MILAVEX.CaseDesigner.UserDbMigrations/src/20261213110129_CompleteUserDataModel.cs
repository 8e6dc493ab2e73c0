/*
 * Moves the user database schema forward and back. Up drops WastePercentage from
 * ComponentPropertyOverrides, turns its ComponentId from integer to text and adds nine nullable
 * columns. It then creates six tables and the indexes of UserComponent, whose two foreign keys
 * point at UserBinary. Down undoes these steps in reverse: it drops UserComponent before
 * UserBinary, then the added columns, then restores ComponentId as an integer and WastePercentage
 * as an empty nullable column. The Sqlite annotations show that these steps run on SQLite.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MILAVEX.CaseDesigner.UserDbMigrations
{
    /// <inheritdoc />
    public partial class CompleteUserDataModel : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column's values go with it: after Up and then Down, every row holds NULL in
            // WastePercentage.
            migrationBuilder.DropColumn(
                name: "WastePercentage",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            // Existing integer ids are kept as text, so a row with ComponentId 42 holds '42'
            // afterwards, and the column stays non-null. SQLite stores TEXT of any length, so the
            // database does not check the limit of 90.
            migrationBuilder.AlterColumn<string>(
                name: "ComponentId",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 90,
                nullable: false,
                oldClrType: typeof(int),
                oldType: "INTEGER");

            // Every column added to ComponentPropertyOverrides is nullable and has no default.
            // Rows that already exist get NULL in each of them, and no values are needed for the
            // change.
            migrationBuilder.AddColumn<string>(
                name: "ComponentCode",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ComponentDescription",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 200,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "DrillingLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            // SQLite stores the bool as INTEGER 0 or 1. Unlike ExecuteDrillings in UserComponent,
            // this column has no default and allows NULL, so existing rows read back as null.
            migrationBuilder.AddColumn<bool>(
                name: "ExecuteDrillings",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "FastenerCode",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            // FastenerId is a plain integer column with no foreign key or index, so the database
            // does not check that it names any row.
            migrationBuilder.AddColumn<int>(
                name: "FastenerId",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "INTEGER",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Keywords",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 200,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RoutingLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ToolshapeLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "TEXT",
                maxLength: 50,
                nullable: true);

            // With Sqlite:Autoincrement, SQLite hands out ids above the largest one ever used in
            // the table, so ids of deleted rows are not reused; the same holds for every table
            // created here. Code has no index, so several prices may share one code.
            migrationBuilder.CreateTable(
                name: "ComponentPrice",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Price = table.Column<double>(type: "REAL", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ComponentPrice", x => x.Id);
                });

            // TemplateId has no foreign key, so the database does not check it.
            // AlteredTemplateComponents, Parameters and PresetComponents have no maximum length.
            // Besides the key and TemplateId, only PresetComponents, DisplayContext and Title must
            // be non-null.
            migrationBuilder.CreateTable(
                name: "Preset",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AlteredTemplateComponents = table.Column<string>(type: "TEXT", nullable: true),
                    DisplayContext = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true),
                    PresetComponents = table.Column<string>(type: "TEXT", nullable: false),
                    TemplateId = table.Column<int>(type: "INTEGER", nullable: false),
                    Title = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Preset", x => x.Id);
                });

            // Document is required text with no length limit. TemplateId has no index and no
            // uniqueness, so one template id can appear in several TemplateOverride rows.
            migrationBuilder.CreateTable(
                name: "TemplateOverride",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Document = table.Column<string>(type: "TEXT", nullable: false),
                    TemplateId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TemplateOverride", x => x.Id);
                });

            // Key has no unique index, so the same key may be stored more than once. SQLite does
            // not check the length limits of 100 and 200.
            migrationBuilder.CreateTable(
                name: "Translation",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Key = table.Column<string>(type: "TEXT", maxLength: 100, nullable: false),
                    Title = table.Column<string>(type: "TEXT", maxLength: 200, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Translation", x => x.Id);
                });

            // This table is created before UserComponent because UserComponent's foreign keys
            // reference its Id. Content is a required BLOB, and Extension is required text of at
            // most 10 characters in the model.
            migrationBuilder.CreateTable(
                name: "UserBinary",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Content = table.Column<byte[]>(type: "BLOB", nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Extension = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserBinary", x => x.Id);
                });

            // A column given a defaultValue gets that value when an insert leaves it out: Active,
            // ExecuteDrillings and ShowInSelectionLists become true, and the numeric columns
            // become 0. Deletable, Movable and Rotatable are non-null and have no default, so
            // every insert must set them.
            migrationBuilder.CreateTable(
                name: "UserComponent",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    AssemblyTime = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    Asset3DId = table.Column<int>(type: "INTEGER", nullable: true),
                    BasePrice = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    BasePriceSurcharge = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    CalculationUnit = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    Code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    ComponentId = table.Column<string>(type: "TEXT", maxLength: 90, nullable: false),
                    Deletable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    DrillingLayer = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    Drillings = table.Column<string>(type: "TEXT", nullable: true),
                    ExecuteDrillings = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    FastenerCode = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    Keywords = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    MachiningTime = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    MaxAllowed = table.Column<int>(type: "INTEGER", nullable: true),
                    Movable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Operation3D = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    ParentSnapPoint = table.Column<string>(type: "TEXT", nullable: true),
                    Rotatable = table.Column<bool>(type: "INTEGER", nullable: false),
                    RoutingLayer = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    ShowInSelectionLists = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    Size = table.Column<string>(type: "TEXT", nullable: true),
                    SubCategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    ThumbId = table.Column<int>(type: "INTEGER", nullable: true),
                    ToolshapeLayer = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    Toolshapes = table.Column<string>(type: "TEXT", nullable: true),
                    Weight = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserComponent", x => x.Id);
                    // No onDelete is given, so the key takes no referential action. While SQLite
                    // enforces foreign keys, a UserBinary row still named in Asset3DId cannot be
                    // deleted. A NULL Asset3DId references nothing.
                    table.ForeignKey(
                        name: "FK_UserComponent_UserBinary_Asset3DId",
                        column: x => x.Asset3DId,
                        principalSchema: "dbo",
                        principalTable: "UserBinary",
                        principalColumn: "Id");
                    // ThumbId references the same UserBinary table as Asset3DId under its own
                    // constraint name. One binary row can therefore serve as both thumbnail and
                    // asset, and deleting it is blocked in the same way.
                    table.ForeignKey(
                        name: "FK_UserComponent_UserBinary_ThumbId",
                        column: x => x.ThumbId,
                        principalSchema: "dbo",
                        principalTable: "UserBinary",
                        principalColumn: "Id");
                });

            // The index is not unique, so many components may point at one binary. Lookups by
            // Asset3DId, including SQLite's check when a UserBinary row is deleted, can use this
            // index instead of scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_UserComponent_Asset3DId",
                schema: "dbo",
                table: "UserComponent",
                column: "Asset3DId");

            // The index is unique, so inserting or updating a second UserComponent with a Code
            // already in use, such as two rows with 'A-100', fails with a constraint error.
            migrationBuilder.CreateIndex(
                name: "IX_UserComponent_Code",
                schema: "dbo",
                table: "UserComponent",
                column: "Code",
                unique: true);

            // ComponentId is unique as well, apart from Code, so each ComponentId text belongs to
            // at most one UserComponent row.
            migrationBuilder.CreateIndex(
                name: "IX_UserComponent_ComponentId",
                schema: "dbo",
                table: "UserComponent",
                column: "ComponentId",
                unique: true);

            // This index serves ThumbId in the same way the earlier index serves Asset3DId.
            migrationBuilder.CreateIndex(
                name: "IX_UserComponent_ThumbId",
                schema: "dbo",
                table: "UserComponent",
                column: "ThumbId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping a table deletes all of its rows. The four tables without foreign keys can
            // be dropped in any order.
            migrationBuilder.DropTable(
                name: "ComponentPrice",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Preset",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "TemplateOverride",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Translation",
                schema: "dbo");

            // UserComponent must be dropped before UserBinary because its two foreign keys
            // reference UserBinary.
            migrationBuilder.DropTable(
                name: "UserComponent",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "UserBinary",
                schema: "dbo");

            // Each column that Up added is removed together with its values.
            migrationBuilder.DropColumn(
                name: "ComponentCode",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "ComponentDescription",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "DrillingLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "ExecuteDrillings",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "FastenerCode",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "FastenerId",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "Keywords",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "RoutingLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            migrationBuilder.DropColumn(
                name: "ToolshapeLayer",
                schema: "dbo",
                table: "ComponentPropertyOverrides");

            // This runs after the added columns are dropped and turns text ids that read as whole
            // numbers back into integers, such as '42' into 42. oldMaxLength records the limit
            // that Up set.
            migrationBuilder.AlterColumn<int>(
                name: "ComponentId",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "INTEGER",
                nullable: false,
                oldClrType: typeof(string),
                oldType: "TEXT",
                oldMaxLength: 90);

            // The column comes back nullable and without data, because Up discarded its values, so
            // every row reads NULL for WastePercentage.
            migrationBuilder.AddColumn<double>(
                name: "WastePercentage",
                schema: "dbo",
                table: "ComponentPropertyOverrides",
                type: "REAL",
                nullable: true);
        }
    }
}
