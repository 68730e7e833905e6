/*
 * Basic entity store: optionally filtered listing, asynchronous get by ulong id, save and delete.
 */
namespace RiskManagement.DataAccess.Interfaces.Repositories;

public interface IEntityRepository<T>
{
    IReadOnlyCollection<T> GetAll(Predicate<T>? predicate = null);

    Task<T> GetAsync(ulong id);

    Task SaveAsync(T entity);

    Task DeleteAsync(T entity);
}
