/*
 * Base for migrations whose Up runs a single SQL script embedded in the assembly. A subclass
 * supplies only the script name.
 */
using System.IO;
using Microsoft.EntityFrameworkCore.Migrations;

namespace RiskManagement.DataAccess.Sqlite.MigrationScripts;

/// <summary>
/// Миграция, выполняющая SQL-скрипт <see cref="ScriptName"/>.sql, встроенный в сборку.
/// </summary>
public abstract class MigrationScriptRunnerBase : Migration
{
    protected abstract string ScriptName { get; }

    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // The name combines the base class namespace, the script name and .sql. For example,
        // ScriptName AddIndexes gives
        // RiskManagement.DataAccess.Sqlite.MigrationScripts.AddIndexes.sql, looked up in this base
        // class's assembly rather than the subclass's.
        var resourceName = $"{typeof(MigrationScriptRunnerBase).Namespace}.{ScriptName}.sql";
        // A missing resource fails the migration with InvalidOperationException.
        using var stream = typeof(MigrationScriptRunnerBase).Assembly.GetManifestResourceStream(resourceName)
            ?? throw new InvalidOperationException($"Не найден скрипт миграции {resourceName}");
        using var reader = new StreamReader(stream);

        // The whole script is passed as one SQL operation.
        migrationBuilder.Sql(reader.ReadToEnd());
    }
}
