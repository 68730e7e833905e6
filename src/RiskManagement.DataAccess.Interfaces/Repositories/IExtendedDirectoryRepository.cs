namespace RiskManagement.DataAccess.Interfaces.Repositories;

/// <summary>
/// Joins directory lookup with entity storage and adds deep listing and lookup by any predicate.
/// </summary>
public interface IExtendedDirectoryRepository<T> : ISimpleDirectoryRepository<T>, IEntityRepository<T>
{
    IReadOnlyCollection<T> GetAllDeep(Predicate<T>? predicate = null);

    T Get(Func<T, bool> predicate);
}
