/*
 * Checks the cache heater in two ways. The first open of an empty database, run in a separate
 * process, must report the durable migrations and their completion through the heater's events.
 * Warming up must also load dangers into one scope's repository cache, so a save made later from
 * another scope stays invisible to it.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;
using Xunit;

namespace DataAccess.Tests;

public class DalCacheHeaterTests
{
    [Fact]
    public void HeaterPassesOnFactoryEvents()
    {
        // Reading Template triggers the one-time lazy creation, which runs the separate process
        // and fills FirstOpenOutput; the discard only forces that side effect.
        _ = Db.Template;
        Assert.Equal(new[] { "heater durable: ImportEquipmentData,ClearOldDangersAndBackupMapping,FixDangersInStoredJsons", "heater completed" },
            Db.FirstOpenOutput.Where(o => o.StartsWith("heater ")));
    }

    [Fact]
    public async Task WarmUpFillsDangerCache()
    {
        var provider = Db.NewProvider();
        var scope = provider.CreateScope().ServiceProvider;
        var other = provider.CreateScope().ServiceProvider.GetRequiredService<ISearchableRepository<Danger>>();
        await other.SaveAsync(new Danger { Name = "Шум", Category = "Физические" });

        scope.GetRequiredService<IDalCacheHeater>().WarmUp();
        // This save happens after WarmUp, so a single result named Шум shows that the scope's
        // repository answers from the cache WarmUp filled rather than rereading the database.
        await other.SaveAsync(new Danger { Name = "Вибрация", Category = "Физические" });

        Assert.Equal("Шум", Assert.Single(scope.GetRequiredService<ISearchableRepository<Danger>>().GetAll()).Name);
    }
}
