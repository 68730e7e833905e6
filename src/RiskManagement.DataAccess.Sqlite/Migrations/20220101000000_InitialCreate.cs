/*
 * Creates the first SQLite schema. It builds companies, dangers and one shared Directories table,
 * then departments and workplaces linked to companies and departments through nullable foreign
 * keys. It then adds eight join tables, each linking dangers to Directories rows in one role.
 * Tables are built in an order where every foreign key target already exists, and Down drops them
 * in reverse, join tables first. Parent links use Restrict, so a referenced company, department or
 * directory row blocks its own deletion, while join rows are removed by Cascade from either side.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RiskManagement.DataAccess.Sqlite.Migrations
{
    /// <summary>
    /// DbContext ties this migration to the Context type. The Migration string is the id EF Core
    /// writes to its history table and sorts by to order migrations. Changing it after the
    /// migration has run would make EF Core see it as new and try to create these tables again.
    /// </summary>
    [DbContext(typeof(Context))]
    [Migration("20220101000000_InitialCreate")]
    public class InitialCreate : Migration
    {
        /// <summary>
        /// Companies, Dangers and Directories have no foreign keys, so they come first. Departments
        /// needs Companies, Workplaces needs Departments and Directories, and every join table
        /// needs both Dangers and Directories.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Ids are ulong in C# but stored in SQLite INTEGER, which is signed 64-bit, so only
            // values up to the signed maximum fit. With Autoincrement, SQLite assigns ids from 1
            // upward and never reuses a deleted id, so 0 stays free as the unsaved marker the
            // commands check. Every descriptive column is nullable TEXT.
            migrationBuilder.CreateTable(
                name: "Companies",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    ShortName = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    Inn = table.Column<string>(type: "TEXT", nullable: true),
                    ChiefName = table.Column<string>(type: "TEXT", nullable: true),
                    ChiefPosition = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    RiskEstimate = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Companies", x => x.Id);
                });

            // Dangers holds only a name and a category. Each other property of a danger lives in a
            // join table below that pairs a danger id with a Directories id.
            migrationBuilder.CreateTable(
                name: "Dangers",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Category = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Dangers", x => x.Id);
                });

            // One table stores several directory kinds, told apart by the required Discriminator
            // text. Value, Factor, Type, Exposure_Factor, Frequency_Factor and Description are all
            // nullable, so a row leaves empty any column its kind does not use.
            migrationBuilder.CreateTable(
                name: "Directories",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    Discriminator = table.Column<string>(type: "TEXT", nullable: false),
                    Factor = table.Column<double>(type: "REAL", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: true),
                    Exposure_Factor = table.Column<double>(type: "REAL", nullable: true),
                    Frequency_Factor = table.Column<double>(type: "REAL", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Directories", x => x.Id);
                });

            // CompanyId is nullable, so a department row can exist without a company.
            migrationBuilder.CreateTable(
                name: "Departments",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Address = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    CompanyId = table.Column<ulong>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Departments", x => x.Id);
                    // With Restrict, a company row cannot be deleted while any department row
                    // still references it, so those departments have to be removed or unlinked
                    // first.
                    table.ForeignKey(
                        name: "FK_Departments_Companies_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Companies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // EmployeeCount is the only required non-key column here. Dangers and Equipment are
            // plain TEXT inside the workplace row, so the workplace's dangers are not tied to the
            // Dangers table by any foreign key.
            migrationBuilder.CreateTable(
                name: "Workplaces",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Code = table.Column<string>(type: "TEXT", nullable: true),
                    ClassifierCode = table.Column<string>(type: "TEXT", nullable: true),
                    EmployeeCount = table.Column<uint>(type: "INTEGER", nullable: false),
                    ProfStandardCodeId = table.Column<ulong>(type: "INTEGER", nullable: true),
                    Dangers = table.Column<string>(type: "TEXT", nullable: true),
                    Equipment = table.Column<string>(type: "TEXT", nullable: true),
                    DepartmentId = table.Column<ulong>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Workplaces", x => x.Id);
                    // With Restrict, a department that still has workplaces cannot be deleted.
                    table.ForeignKey(
                        name: "FK_Workplaces_Departments_DepartmentId",
                        column: x => x.DepartmentId,
                        principalTable: "Departments",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // The foreign key checks only that the id exists in Directories, not which
                    // kind the row is. Any directory row used as a workplace's code cannot be
                    // deleted while that workplace references it.
                    table.ForeignKey(
                        name: "FK_Workplaces_Directories_ProfStandardCodeId",
                        column: x => x.ProfStandardCodeId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Every join table follows one pattern. A composite primary key on both ids lets a
            // danger link to a given directory row only once. Two Cascade foreign keys mean that
            // deleting either the danger or the directory row removes its link rows instead of
            // failing.
            migrationBuilder.CreateTable(
                name: "DangerToConsequence",
                columns: table => new
                {
                    ConsequencesId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // ConsequencesId comes first in the key, so the key's own index serves lookups
                    // by consequence, and a separate index is needed to find the consequences of
                    // one danger.
                    table.PrimaryKey("PK_DangerToConsequence", x => new { x.ConsequencesId, x.DangersId });
                    table.ForeignKey(
                        name: "FK_DangerToConsequence_Directories_ConsequencesId",
                        column: x => x.ConsequencesId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToConsequence_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This index serves queries by danger, which the composite key cannot serve well
            // because DangersId is its second column.
            migrationBuilder.CreateIndex(
                name: "IX_DangerToConsequence_DangersId",
                table: "DangerToConsequence",
                column: "DangersId");

            // Links dangers to estimate object rows. DangersId comes first in this key, so lookups
            // by danger are already covered.
            migrationBuilder.CreateTable(
                name: "DangerToEstimateObject",
                columns: table => new
                {
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    EstimateObjectsId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToEstimateObject", x => new { x.DangersId, x.EstimateObjectsId });
                    table.ForeignKey(
                        name: "FK_DangerToEstimateObject_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToEstimateObject_Directories_EstimateObjectsId",
                        column: x => x.EstimateObjectsId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The extra index is therefore on EstimateObjectsId and serves finding every danger
            // that uses one estimate object.
            migrationBuilder.CreateIndex(
                name: "IX_DangerToEstimateObject_EstimateObjectsId",
                table: "DangerToEstimateObject",
                column: "EstimateObjectsId");

            // Links dangers to exposure rows, with the same layout as the estimate object links:
            // danger first in the key and the index on ExposuresId.
            migrationBuilder.CreateTable(
                name: "DangerToExposure",
                columns: table => new
                {
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    ExposuresId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToExposure", x => new { x.DangersId, x.ExposuresId });
                    table.ForeignKey(
                        name: "FK_DangerToExposure_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToExposure_Directories_ExposuresId",
                        column: x => x.ExposuresId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_DangerToExposure_ExposuresId",
                table: "DangerToExposure",
                column: "ExposuresId");

            // Links dangers to factor rows. DangerFactorsId sorts before DangersId because
            // uppercase F precedes lowercase s in ordinal order, so this key starts with the
            // factor id and the index goes on DangersId.
            migrationBuilder.CreateTable(
                name: "DangerToFactor",
                columns: table => new
                {
                    DangerFactorsId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToFactor", x => new { x.DangerFactorsId, x.DangersId });
                    table.ForeignKey(
                        name: "FK_DangerToFactor_Directories_DangerFactorsId",
                        column: x => x.DangerFactorsId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToFactor_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_DangerToFactor_DangersId",
                table: "DangerToFactor",
                column: "DangersId");

            // Links dangers to frequency rows, with the danger first in the key.
            migrationBuilder.CreateTable(
                name: "DangerToFrequency",
                columns: table => new
                {
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    FrequenciesId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToFrequency", x => new { x.DangersId, x.FrequenciesId });
                    table.ForeignKey(
                        name: "FK_DangerToFrequency_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToFrequency_Directories_FrequenciesId",
                        column: x => x.FrequenciesId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Serves the lookup from one frequency row to all dangers that use it.
            migrationBuilder.CreateIndex(
                name: "IX_DangerToFrequency_FrequenciesId",
                table: "DangerToFrequency",
                column: "FrequenciesId");

            // Links dangers to measure rows. A measure row can belong to many dangers, but to each
            // danger only once.
            migrationBuilder.CreateTable(
                name: "DangerToMeasure",
                columns: table => new
                {
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    MeasuresId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToMeasure", x => new { x.DangersId, x.MeasuresId });
                    table.ForeignKey(
                        name: "FK_DangerToMeasure_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToMeasure_Directories_MeasuresId",
                        column: x => x.MeasuresId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Finds every danger linked to one measure row.
            migrationBuilder.CreateIndex(
                name: "IX_DangerToMeasure_MeasuresId",
                table: "DangerToMeasure",
                column: "MeasuresId");

            // Links dangers to profession standard codes held in Directories, the same table
            // Workplaces.ProfStandardCodeId references. Deleting such a row removes its danger
            // links here by Cascade, but Restrict on Workplaces still blocks the deletion while
            // any workplace uses it.
            migrationBuilder.CreateTable(
                name: "DangerToProfStandardCode",
                columns: table => new
                {
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    ProfStandardCodesId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToProfStandardCode", x => new { x.DangersId, x.ProfStandardCodesId });
                    table.ForeignKey(
                        name: "FK_DangerToProfStandardCode_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToProfStandardCode_Directories_ProfStandardCodesId",
                        column: x => x.ProfStandardCodesId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_DangerToProfStandardCode_ProfStandardCodesId",
                table: "DangerToProfStandardCode",
                column: "ProfStandardCodesId");

            // Links dangers to source rows. DangerSourcesId sorts before DangersId because
            // uppercase S precedes lowercase s, so, as with the factor links, the key starts with
            // the source id and the index is on DangersId.
            migrationBuilder.CreateTable(
                name: "DangerToSource",
                columns: table => new
                {
                    DangerSourcesId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    DangersId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DangerToSource", x => new { x.DangerSourcesId, x.DangersId });
                    table.ForeignKey(
                        name: "FK_DangerToSource_Directories_DangerSourcesId",
                        column: x => x.DangerSourcesId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DangerToSource_Dangers_DangersId",
                        column: x => x.DangersId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateIndex(
                name: "IX_DangerToSource_DangersId",
                table: "DangerToSource",
                column: "DangersId");

            // Indexes on the child foreign key columns speed up finding a parent's children. The
            // database runs the same kind of search when it checks Restrict on deleting a company,
            // department or directory row.
            migrationBuilder.CreateIndex(
                name: "IX_Departments_CompanyId",
                table: "Departments",
                column: "CompanyId");

            // Serves listing the workplaces of one department.
            migrationBuilder.CreateIndex(
                name: "IX_Workplaces_DepartmentId",
                table: "Workplaces",
                column: "DepartmentId");

            // Serves finding the workplaces that use one profession standard code row.
            migrationBuilder.CreateIndex(
                name: "IX_Workplaces_ProfStandardCodeId",
                table: "Workplaces",
                column: "ProfStandardCodeId");
        }

        /// <summary>
        /// Down reverses Up. Join tables go first because they reference Dangers and Directories,
        /// Workplaces goes before Departments and Directories, and Departments goes before
        /// Companies. With SQLite foreign key enforcement on, dropping a parent while child rows
        /// still reference it would fail the Restrict checks.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "DangerToConsequence");

            migrationBuilder.DropTable(name: "DangerToEstimateObject");

            migrationBuilder.DropTable(name: "DangerToExposure");

            migrationBuilder.DropTable(name: "DangerToFactor");

            migrationBuilder.DropTable(name: "DangerToFrequency");

            migrationBuilder.DropTable(name: "DangerToMeasure");

            migrationBuilder.DropTable(name: "DangerToProfStandardCode");

            migrationBuilder.DropTable(name: "DangerToSource");

            // Workplaces references both Departments and Directories, so it must be dropped before
            // either of them.
            migrationBuilder.DropTable(name: "Workplaces");

            migrationBuilder.DropTable(name: "Departments");

            // Once nothing references them, the remaining parent tables can be dropped.
            migrationBuilder.DropTable(name: "Directories");

            migrationBuilder.DropTable(name: "Dangers");

            migrationBuilder.DropTable(name: "Companies");
        }
    }
}
