/*
 * Creates contexts for the configured connection string and brings the schema up to date on the
 * first creation in the factory's lifetime. Before migrating, it looks for pending migrations
 * whose names match a class implementing IDurableDatabaseUpdate in this assembly, and raises
 * DurableMigrationsDiscovered with those names. It then migrates, vacuums and raises
 * MigrationCompleted. Later creations only vacuum.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using RiskManagement.DataAccess.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace RiskManagement.DataAccess.Sqlite
{
    internal sealed class ContextFactory : IAppDbContextFactory
    {
        private readonly string _connectionString;
        private readonly ILoggerFactory _loggerFactory;

        /// <summary>
        /// Set only after Migrate and the vacuum succeed, so if either throws, the next Create
        /// tries again.
        /// </summary>
        private bool _migrated;

        public ContextFactory(string connectionString, ILoggerFactory loggerFactory)
        {
            _connectionString = connectionString;
            _loggerFactory = loggerFactory;
        }

        public IAppDbContext Create()
        {
            var res = new Context(_connectionString, _loggerFactory);
            if (!_migrated)
            {
                if (CheckPendingDurableMigrations(res, out var migrationNames))
                {
                    DurableMigrationsDiscovered?.Invoke(this, migrationNames);
                }
                res.Database.Migrate();
                res.Database.ExecuteSqlRaw("vacuum");
                _migrated = true;
                MigrationCompleted?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                res.Database.ExecuteSqlRaw("vacuum");
            }


            return res;
        }

        public event EventHandler<IReadOnlyCollection<string>> DurableMigrationsDiscovered;
        public event EventHandler MigrationCompleted;

        private bool CheckPendingDurableMigrations(Context context, out IReadOnlyCollection<string> migrationNames)
        {
            migrationNames = Array.Empty<string>();
            var migrationNameRegex = new Regex(@"^\d+_",RegexOptions.Compiled);
           // Migration ids are a digit prefix, an underscore and a name, so "123_AddMeasures"
           // becomes "AddMeasures" and can be compared with class names.
           var migrations = context.Database.GetPendingMigrations().Select(o => migrationNameRegex.Replace(o, string.Empty));

            if (!migrations.Any())
            {
                return false;
            }
            var asm = new[] { typeof(Context).Assembly }; // миграции лежат только здесь; типы чужих сборок на Mono загружаются не все
            var markerType = typeof(IDurableDatabaseUpdate);
            var migrationTypeNames = asm
                .SelectMany(o => o.GetTypes().Where(p => p.IsClass && markerType.IsAssignableFrom(p)))
              
                .Select(o => o.Name);
            // Matching is by simple type name only, so a marker class must carry exactly the
            // migration's name.
            var selection = migrations.Where(o => migrationTypeNames.Contains(o)).ToArray() ;
            if (selection.Any())
            {
                migrationNames = selection;
                return true;
            }

            return false;

        }
    }
}
