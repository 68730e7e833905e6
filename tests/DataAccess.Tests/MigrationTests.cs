/*
 * Verifies migration on first open. The template built by the separate process must record every
 * migration and match the model snapshot column for column. The temporary mapping table must also
 * be gone and the measure aliases set. A second test migrates a new file only up to a named
 * migration and inserts a company without a risk estimate. A later first open must then report a
 * single durable step and leave the estimate null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using RiskManagement.DataAccess.Sqlite;
using Xunit;

namespace DataAccess.Tests;

public class MigrationTests
{
    [Fact]
    public void FirstOpenOfEmptyDatabaseAppliesAllMigrationsAndGivesSnapshotSchema()
    {
        var path = Db.Template;

        Assert.Equal(new[] { "factory durable: ImportEquipmentData,ClearOldDangersAndBackupMapping,FixDangersInStoredJsons", "factory completed" },
            Db.FirstOpenOutput.Where(o => o.StartsWith("factory ")));

        // Migrations are counted by their attribute, so adding one needs no change here.
        var migrations = typeof(Context).Assembly.GetTypes().Count(o => o.IsDefined(typeof(MigrationAttribute), false));
        Assert.Equal((long)migrations, Db.Scalar(path, "select count(*) from __EFMigrationsHistory"));

        var snapshotType = typeof(Context).Assembly.GetType("RiskManagement.DataAccess.Sqlite.Migrations.ContextModelSnapshot");
        var snapshot = (ModelSnapshot)Activator.CreateInstance(snapshotType, true);
        // A column counts as NOT NULL only on a type without a base type, or when it is the
        // primary key. Derived types share the base table, so their columns must accept null for
        // rows of other types. Distinct merges columns that several types declare the same way.
        var expected = snapshot.Model.GetEntityTypes()
            .SelectMany(t => t.GetDeclaredProperties().Select(p => (
                Table: t.GetTableName(),
                Column: p.GetColumnName(),
                Type: p.GetColumnType(),
                NotNull: !p.IsNullable && (t.BaseType == null || p.IsPrimaryKey()))))
            .Distinct()
            .OrderBy(o => o.Table).ThenBy(o => o.Column)
            .ToArray();

        var actual = expected.Select(o => o.Table).Distinct()
            .SelectMany(table => Db.Columns(path, table).Select(c => (Table: table, Column: c.Name, c.Type, c.NotNull)))
            .OrderBy(o => o.Table).ThenBy(o => o.Column)
            .ToArray();

        Assert.Equal(expected, actual);
        // table_info returns no rows for a missing table, so an empty result means the table is
        // absent.
        Assert.Empty(Db.Columns(path, "__danger_mapping"));
        Assert.Equal("use_dermatological_protective_equipment,use_protective_equipment",
            Db.Scalar(path, "select group_concat(Alias) from (select Alias from Directories where Discriminator = 'Measure' order by Alias)"));
    }

    [Fact]
    public void CompanyWithoutRiskEstimateIsMigrated()
    {
        var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"dal-test-{Guid.NewGuid():N}")).FullName;
        var path = Path.Combine(directory, "risk.db");
        // The context is disposed before the separate process opens the same file.
        using (var context = new Context($"Data Source={path}", null))
        {
            context.GetService<IMigrator>().Migrate("20240618184037_SetMeasureAliases");
            context.Database.ExecuteSqlRaw("insert into Companies (Name, ShortName) values ('ООО Ромашка', 'РМШ')");
        }

        // Heater lines are excluded so that only factory events are compared. For a file already
        // at SetMeasureAliases, FixDangersInStoredJsons is the only durable step reported.
        Assert.Equal(new[] { "factory durable: FixDangersInStoredJsons", "factory completed" }, Db.FirstOpen(directory).Where(o => !o.StartsWith("heater ")));
        Assert.Equal(1L, Db.Scalar(path, "select count(*) from Companies where RiskEstimate is null"));
    }
}
