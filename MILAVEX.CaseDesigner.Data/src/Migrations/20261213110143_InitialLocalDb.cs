/*
 * Creates the initial local SQLite schema: application info, binaries, a self-referencing category
 * tree, reports, templates and components, with the foreign keys and indexes between them. Up
 * creates Binary and Category before the tables that point at them, and Down drops those
 * referencing tables first, so no step meets a missing referenced table. The SQLite provider
 * stores booleans, ints and longs as INTEGER, strings and Guids as TEXT, doubles as REAL and byte
 * arrays as BLOB.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace MILAVEX.CaseDesigner.Data.Migrations
{
    /// <inheritdoc />
    public partial class InitialLocalDb : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The Sqlite annotations show the SQLite provider, which has no schemas and ignores
            // this step along with the dbo schema names below.
            migrationBuilder.EnsureSchema(
                name: "dbo");

            // Id is autoincremented by SQLite. Updating defaults to false and PriceFileCounter may
            // be null, but DatabaseVersion has no default and must come with each inserted row.
            migrationBuilder.CreateTable(
                name: "ApplicationInfo",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Updating = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    DatabaseVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    PriceFileCounter = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApplicationInfo", x => x.Id);
                });

            // Unlike ApplicationInfo and Template, Id carries no Autoincrement annotation, so ids
            // come with each row, as they do for Category and Component.
            migrationBuilder.CreateTable(
                name: "Binary",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Extension = table.Column<string>(type: "TEXT", maxLength: 10, nullable: false),
                    Content = table.Column<byte[]>(type: "BLOB", nullable: false),
                    LastModifiedStamp = table.Column<long>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Binary", x => x.Id);
                });

            // Categories form a tree: ParentCategoryId points at another Category row and is null
            // for a root. AdminOnly defaults to false, Sort to 0, and EnumValue may be empty.
            migrationBuilder.CreateTable(
                name: "Category",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    AdminOnly = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Sort = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    EnumValue = table.Column<int>(type: "INTEGER", nullable: true),
                    LastModifiedStamp = table.Column<long>(type: "INTEGER", nullable: true),
                    ParentCategoryId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Category", x => x.Id);
                    // The self-reference sets no delete action, so where SQLite enforces foreign
                    // keys a category that still has children cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Category_Category_ParentCategoryId",
                        column: x => x.ParentCategoryId,
                        principalSchema: "dbo",
                        principalTable: "Category",
                        principalColumn: "Id");
                });

            // Report has no foreign keys, so its place in the create and drop order does not
            // matter; its Guid key is stored as TEXT.
            migrationBuilder.CreateTable(
                name: "Report",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    LastModifiedStamp = table.Column<long>(type: "INTEGER", nullable: true),
                    Layout = table.Column<byte[]>(type: "BLOB", nullable: false),
                    Name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Report", x => x.Id);
                });

            // Template rows get autoincremented ids. Components, Menu, Parameters,
            // RequiredParameters and ParameterChangeExpressions are TEXT with no length limit,
            // while Name is required and capped at 50.
            migrationBuilder.CreateTable(
                name: "Template",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    AdminOnly = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Components = table.Column<string>(type: "TEXT", nullable: true),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    LastModifiedStamp = table.Column<long>(type: "INTEGER", nullable: true),
                    Menu = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    ParameterChangeExpressions = table.Column<string>(type: "TEXT", nullable: true),
                    Parameters = table.Column<string>(type: "TEXT", nullable: true),
                    RequiredParameters = table.Column<string>(type: "TEXT", nullable: true),
                    Sort = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    ThumbId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Template", x => x.Id);
                    // A template's optional thumbnail points at a Binary row, which is why Binary
                    // is created first.
                    table.ForeignKey(
                        name: "FK_Template_Binary_ThumbId",
                        column: x => x.ThumbId,
                        principalSchema: "dbo",
                        principalTable: "Binary",
                        principalColumn: "Id");
                });

            // When an insert leaves a value out, Component's defaults apply: UnitFactor 1.0,
            // DefaultExecuteDrillings true, the other flags false and the prices, times and weight
            // 0. Active has no default, and Code and ComponentId are required.
            migrationBuilder.CreateTable(
                name: "Component",
                schema: "dbo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    AdditionalProperties = table.Column<string>(type: "TEXT", nullable: true),
                    AllowedParents = table.Column<string>(type: "TEXT", maxLength: 400, nullable: true),
                    Asset3DId = table.Column<int>(type: "INTEGER", nullable: true),
                    CalculationUnit = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    CategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    Code = table.Column<string>(type: "TEXT", maxLength: 50, nullable: false),
                    ComponentId = table.Column<string>(type: "TEXT", maxLength: 90, nullable: false),
                    CustomerIds = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    DefaultAssemblyTime = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    DefaultBasePrice = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    DefaultExecuteDrillings = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: true),
                    DefaultMachiningTime = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0),
                    Deletable = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Description = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Drillings = table.Column<string>(type: "TEXT", nullable: true),
                    FastenerCode = table.Column<string>(type: "TEXT", maxLength: 50, nullable: true),
                    FastenerComponentId = table.Column<string>(type: "TEXT", maxLength: 90, nullable: true),
                    LastModifiedStamp = table.Column<long>(type: "INTEGER", nullable: true),
                    MaxAllowed = table.Column<int>(type: "INTEGER", nullable: true),
                    Movable = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    Operation3D = table.Column<int>(type: "INTEGER", nullable: false, defaultValue: 0),
                    ParentSnapPoint = table.Column<string>(type: "TEXT", nullable: true),
                    Replacements = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Rotatable = table.Column<bool>(type: "INTEGER", nullable: false, defaultValue: false),
                    SalesRegions = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Size = table.Column<string>(type: "TEXT", maxLength: 100, nullable: true),
                    SubCategoryId = table.Column<int>(type: "INTEGER", nullable: true),
                    Tags = table.Column<string>(type: "TEXT", nullable: true),
                    ThumbId = table.Column<int>(type: "INTEGER", nullable: true),
                    Toolshapes = table.Column<string>(type: "TEXT", nullable: true),
                    UnitFactor = table.Column<double>(type: "REAL", nullable: false, defaultValue: 1.0),
                    Url = table.Column<string>(type: "TEXT", maxLength: 200, nullable: true),
                    Weight = table.Column<double>(type: "REAL", nullable: false, defaultValue: 0.0)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Component", x => x.Id);
                    // Four optional foreign keys: two into Binary for the 3D asset and the
                    // thumbnail, and two into Category for the category and sub-category. None of
                    // them sets a delete action, so a referenced Binary or Category row cannot be
                    // deleted while a component points at it, where foreign keys are enforced.
                    table.ForeignKey(
                        name: "FK_Component_Binary_Asset3DId",
                        column: x => x.Asset3DId,
                        principalSchema: "dbo",
                        principalTable: "Binary",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Component_Binary_ThumbId",
                        column: x => x.ThumbId,
                        principalSchema: "dbo",
                        principalTable: "Binary",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Component_Category_CategoryId",
                        column: x => x.CategoryId,
                        principalSchema: "dbo",
                        principalTable: "Category",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Component_Category_SubCategoryId",
                        column: x => x.SubCategoryId,
                        principalSchema: "dbo",
                        principalTable: "Category",
                        principalColumn: "Id");
                });

            // Each foreign key column gets a plain, non-unique index, which speeds up finding the
            // rows that point at a given category or binary.
            migrationBuilder.CreateIndex(
                name: "IX_Category_ParentCategoryId",
                schema: "dbo",
                table: "Category",
                column: "ParentCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Component_Asset3DId",
                schema: "dbo",
                table: "Component",
                column: "Asset3DId");

            migrationBuilder.CreateIndex(
                name: "IX_Component_CategoryId",
                schema: "dbo",
                table: "Component",
                column: "CategoryId");

            // Code must be unique across components, so inserting a second component with an
            // existing Code fails.
            migrationBuilder.CreateIndex(
                name: "IX_Component_Code",
                schema: "dbo",
                table: "Component",
                column: "Code",
                unique: true);

            // ComponentId is unique as well, independently of Code, so two components may not
            // share either value.
            migrationBuilder.CreateIndex(
                name: "IX_Component_ComponentId",
                schema: "dbo",
                table: "Component",
                column: "ComponentId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Component_SubCategoryId",
                schema: "dbo",
                table: "Component",
                column: "SubCategoryId");

            migrationBuilder.CreateIndex(
                name: "IX_Component_ThumbId",
                schema: "dbo",
                table: "Component",
                column: "ThumbId");

            migrationBuilder.CreateIndex(
                name: "IX_Template_ThumbId",
                schema: "dbo",
                table: "Template",
                column: "ThumbId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables holding foreign keys go first: Component and Template before Category and
            // Binary, which they reference. Each table's indexes, and Category's self-reference,
            // disappear with their own table.
            migrationBuilder.DropTable(
                name: "ApplicationInfo",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Component",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Report",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Template",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Category",
                schema: "dbo");

            migrationBuilder.DropTable(
                name: "Binary",
                schema: "dbo");
        }
    }
}
