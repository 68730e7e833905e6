/*
 * Adds a required IsArchived flag to the Dangers table on upgrade and removes it on downgrade.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using RiskManagement.DataAccess.Sqlite;

namespace RiskManagement.DataAccess.Sqlite.Migrations
{
    public partial class AllowDangerArchivation : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite stores the bool as INTEGER, and the false default fills existing rows so the
            // non-null column is valid.
            migrationBuilder.AddColumn<bool>(
                name: "IsArchived",
                table: "Dangers",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any archive flags set since the upgrade are lost.
            migrationBuilder.DropColumn(
                name: "IsArchived",
                table: "Dangers");
        }
    }
}
