/*
 * Creates contexts and raises events when long-running migrations are found and when migration
 * completes.
 */
namespace RiskManagement.DataAccess.Interfaces;

public interface IAppDbContextFactory
{
    event EventHandler<IReadOnlyCollection<string>> DurableMigrationsDiscovered;

    event EventHandler MigrationCompleted;

    IAppDbContext Create();
}
