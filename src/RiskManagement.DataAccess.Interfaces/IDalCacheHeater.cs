/*
 * Offers WarmUp plus the same two migration events as the context factory.
 */
namespace RiskManagement.DataAccess.Interfaces;

public interface IDalCacheHeater
{
    event EventHandler<IReadOnlyCollection<string>> DurableMigrationsDiscovered;

    event EventHandler MigrationCompleted;

    void WarmUp();
}
