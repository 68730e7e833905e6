/*
 * Upgrades the SQLite schema in three parts: it adds two optional text columns to Directories,
 * makes nine existing text columns across five tables NOT NULL with an empty-string default, and
 * creates the employee, commission, commission-member and two equipment-issue-rate tables with
 * their foreign keys and one index per foreign-key column. Up creates tables in dependency order,
 * so each principal table exists before any table that references it. Down undoes the steps in
 * reverse: dependent tables first, then the new columns, then the columns made required.
 * AlterToRequired is the helper Up uses for the nullability change, while Down spells out the same
 * pairs inline.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace RiskManagement.DataAccess.Sqlite.Migrations
{
    [DbContext(typeof(Context))]
    [Migration("20240613000000_EmployeesCommissionsAndEquipmentIssueRates")]
    public class EmployeesCommissionsAndEquipmentIssueRates : Migration
    {
        // модель после этой миграции совпадает с моделью ImportEquipmentData (скрипт модель не меняет)
        public override IModel TargetModel => new ImportEquipmentData().TargetModel;

        /// <summary>
        /// The order matters for the foreign keys: Employees is created before Commission and
        /// CommissionMember because both reference it, and Commission before CommissionMember.
        /// Indexes are added last, once every table they cover exists.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both new Directories columns are nullable, so existing rows keep their data and get
            // NULL in Alias and Type.
            migrationBuilder.AddColumn<string>(
                name: "Alias",
                table: "Directories",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "Type",
                table: "Directories",
                type: "TEXT",
                nullable: true);

            // Each call turns the listed TEXT columns of one table into NOT NULL columns, one
            // AlterColumn per column; for example, the Workplaces call changes three columns:
            // Name, Dangers and Equipment.
            AlterToRequired(migrationBuilder, "Companies", "Name", "ShortName");
            AlterToRequired(migrationBuilder, "Dangers", "Name", "Category");
            AlterToRequired(migrationBuilder, "Departments", "Name");
            AlterToRequired(migrationBuilder, "Directories", "Value");
            AlterToRequired(migrationBuilder, "Workplaces", "Name", "Dangers", "Equipment");

            // Employees belong to a company; because of the cascade rule below, deleting a
            // Companies row also deletes its employees.
            migrationBuilder.CreateTable(
                name: "Employees",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Post = table.Column<string>(type: "TEXT", nullable: false),
                    CompanyId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Employees", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Employees_Companies_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Companies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A commission belongs to a company and has one chairman, who is an employee.
            // CreatedAt is stored as TEXT and Active as INTEGER, which are the SQLite storage
            // types used here for DateTime and bool.
            migrationBuilder.CreateTable(
                name: "Commission",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    CreatedAt = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    ChairmanId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    CompanyId = table.Column<ulong>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Commission", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Commission_Companies_CompanyId",
                        column: x => x.CompanyId,
                        principalTable: "Companies",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Both foreign keys cascade, so a commission is removed when either its
                    // company or its chairman is deleted. Deleting a company therefore reaches its
                    // commissions by two paths: directly, and through its employees.
                    table.ForeignKey(
                        name: "FK_Commission_Employees_ChairmanId",
                        column: x => x.ChairmanId,
                        principalTable: "Employees",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links employees to commissions, with each member's position held in OrderNumber. A
            // member row is deleted along with its commission or its employee. The table has its
            // own Id key, so this schema does not stop the same employee from being listed twice
            // in one commission.
            migrationBuilder.CreateTable(
                name: "CommissionMember",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    CommissionId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    EmployeeId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    OrderNumber = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CommissionMember", x => x.Id);
                    table.ForeignKey(
                        name: "FK_CommissionMember_Commission_CommissionId",
                        column: x => x.CommissionId,
                        principalTable: "Commission",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_CommissionMember_Employees_EmployeeId",
                        column: x => x.EmployeeId,
                        principalTable: "Employees",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Issue rates tied to a danger. IndexNumber is required, while Rate, Unit, Note and
            // the whole Aux group are nullable, so a row may name only a main equipment entry with
            // no rate and no auxiliary equipment.
            migrationBuilder.CreateTable(
                name: "EquipmentIssueRatesByDanger",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IndexNumber = table.Column<string>(type: "TEXT", nullable: false),
                    DangerId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    EquipmentId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    Rate = table.Column<uint>(type: "INTEGER", nullable: true),
                    Unit = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    AuxEquipmentId = table.Column<ulong>(type: "INTEGER", nullable: true),
                    AuxRate = table.Column<uint>(type: "INTEGER", nullable: true),
                    AuxUnit = table.Column<string>(type: "TEXT", nullable: true),
                    AuxNote = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EquipmentIssueRatesByDanger", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EquipmentIssueRatesByDanger_Dangers_DangerId",
                        column: x => x.DangerId,
                        principalTable: "Dangers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Unlike the main equipment key, the auxiliary key uses Restrict: a
                    // Directories row still referenced as auxiliary equipment cannot be deleted.
                    // Deleting the main equipment entry or the danger, by contrast, deletes the
                    // rate row.
                    table.ForeignKey(
                        name: "FK_EquipmentIssueRatesByDanger_Directories_AuxEquipmentId",
                        column: x => x.AuxEquipmentId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    table.ForeignKey(
                        name: "FK_EquipmentIssueRatesByDanger_Directories_EquipmentId",
                        column: x => x.EquipmentId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Issue rates tied to a profession-standard code. Both the code and the equipment are
            // rows of Directories, and deleting either one deletes the rate row through the
            // cascades below.
            migrationBuilder.CreateTable(
                name: "EquipmentIssueRatesByProfession",
                columns: table => new
                {
                    Id = table.Column<ulong>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IndexNumber = table.Column<string>(type: "TEXT", nullable: false),
                    ProfStandardCodeId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    EquipmentId = table.Column<ulong>(type: "INTEGER", nullable: false),
                    Rate = table.Column<uint>(type: "INTEGER", nullable: true),
                    Unit = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EquipmentIssueRatesByProfession", x => x.Id);
                    table.ForeignKey(
                        name: "FK_EquipmentIssueRatesByProfession_Directories_EquipmentId",
                        column: x => x.EquipmentId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_EquipmentIssueRatesByProfession_Directories_ProfStandardCodeId",
                        column: x => x.ProfStandardCodeId,
                        principalTable: "Directories",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each foreign-key column gets its own index, so looking up dependent rows and
            // cascading deletes from a principal row do not scan the whole child table.
            migrationBuilder.CreateIndex(name: "IX_Employees_CompanyId", table: "Employees", column: "CompanyId");
            migrationBuilder.CreateIndex(name: "IX_Commission_ChairmanId", table: "Commission", column: "ChairmanId");
            migrationBuilder.CreateIndex(name: "IX_Commission_CompanyId", table: "Commission", column: "CompanyId");
            migrationBuilder.CreateIndex(name: "IX_CommissionMember_CommissionId", table: "CommissionMember", column: "CommissionId");
            migrationBuilder.CreateIndex(name: "IX_CommissionMember_EmployeeId", table: "CommissionMember", column: "EmployeeId");
            migrationBuilder.CreateIndex(name: "IX_EquipmentIssueRatesByDanger_AuxEquipmentId", table: "EquipmentIssueRatesByDanger", column: "AuxEquipmentId");
            migrationBuilder.CreateIndex(name: "IX_EquipmentIssueRatesByDanger_DangerId", table: "EquipmentIssueRatesByDanger", column: "DangerId");
            migrationBuilder.CreateIndex(name: "IX_EquipmentIssueRatesByDanger_EquipmentId", table: "EquipmentIssueRatesByDanger", column: "EquipmentId");
            migrationBuilder.CreateIndex(name: "IX_EquipmentIssueRatesByProfession_EquipmentId", table: "EquipmentIssueRatesByProfession", column: "EquipmentId");
            migrationBuilder.CreateIndex(name: "IX_EquipmentIssueRatesByProfession_ProfStandardCodeId", table: "EquipmentIssueRatesByProfession", column: "ProfStandardCodeId");
        }

        /// <summary>
        /// Reverses Up. CommissionMember and the two rate tables go first because they hold the
        /// foreign keys, then Commission, whose chairman key points at Employees, and Employees
        /// last among the tables.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(name: "CommissionMember");
            migrationBuilder.DropTable(name: "EquipmentIssueRatesByDanger");
            migrationBuilder.DropTable(name: "EquipmentIssueRatesByProfession");
            migrationBuilder.DropTable(name: "Commission");
            migrationBuilder.DropTable(name: "Employees");
            migrationBuilder.DropColumn(name: "Alias", table: "Directories");
            migrationBuilder.DropColumn(name: "Type", table: "Directories");

            // These are the same nine table and column pairs passed to AlterToRequired in Up. A
            // pair added there must also be added here, or Down leaves that column NOT NULL.
            foreach (var (table, column) in new[] { ("Companies", "Name"), ("Companies", "ShortName"), ("Dangers", "Name"), ("Dangers", "Category"), ("Departments", "Name"),
                         ("Directories", "Value"), ("Workplaces", "Name"), ("Workplaces", "Dangers"), ("Workplaces", "Equipment") })
            {
                // Only the nullability is reverted: empty strings written while the column was
                // required stay as they are and are not turned back into NULL.
                migrationBuilder.AlterColumn<string>(name: column, table: table, type: "TEXT", nullable: true, oldClrType: typeof(string), oldType: "TEXT");
            }
        }

        /// <summary>
        /// Applies one AlterColumn per column name, in the order given; with no names it does
        /// nothing.
        /// </summary>
        private static void AlterToRequired(MigrationBuilder migrationBuilder, string table, params string[] columns)
        {
            foreach (var column in columns)
            {
                // The change applies to string columns only and keeps the TEXT type. The
                // empty-string default becomes the value a column takes when an insert leaves it
                // out.
                migrationBuilder.AlterColumn<string>(
                    name: column,
                    table: table,
                    type: "TEXT",
                    nullable: false,
                    defaultValue: "",
                    oldClrType: typeof(string),
                    oldType: "TEXT",
                    oldNullable: true);
            }
        }
    }
}
