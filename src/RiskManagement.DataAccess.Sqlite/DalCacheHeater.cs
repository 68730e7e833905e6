/*
 * Warms the danger repository's cache and relays the context factory's migration events to its own
 * subscribers. It subscribes in the constructor so that events raised during the factory's first
 * Create are passed on, including when WarmUp's GetAll triggers that creation. WarmUp then
 * unsubscribes, so the relay covers only events raised up to that point.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;
using System;
using System.Collections.Generic;

namespace RiskManagement.DataAccess.Sqlite
{
    internal class DalCacheHeater : IDalCacheHeater
    {
        private readonly ISearchableRepository<Danger> _dangerRepository;
        private readonly IAppDbContextFactory _contextFactory;
        public event EventHandler<IReadOnlyCollection<string>> DurableMigrationsDiscovered;
        public event EventHandler MigrationCompleted;

        public DalCacheHeater(ISearchableRepository<Danger> dangerRepository, IAppDbContextFactory contextFactory)
        {
            contextFactory.DurableMigrationsDiscovered += ContextFactory_DurableMigrationsDiscovered;
            contextFactory.MigrationCompleted += ContextFactoryOnMigrationCompleted;
            _dangerRepository = dangerRepository;
            _contextFactory = contextFactory;
        }

        public void WarmUp()
        {
            _dangerRepository.GetAll(); //load data to cache

            // Detaching lets the singleton factory drop its references to this scoped instance.
            _contextFactory.DurableMigrationsDiscovered -= ContextFactory_DurableMigrationsDiscovered;
            _contextFactory.MigrationCompleted -= ContextFactoryOnMigrationCompleted;
        }

        private void ContextFactory_DurableMigrationsDiscovered(object sender, IReadOnlyCollection<string> args)
        {
            DurableMigrationsDiscovered?.Invoke(sender, args);
        }

        private void ContextFactoryOnMigrationCompleted(object sender, EventArgs args)
        {
            MigrationCompleted?.Invoke(sender,args);
        }
    }
}
