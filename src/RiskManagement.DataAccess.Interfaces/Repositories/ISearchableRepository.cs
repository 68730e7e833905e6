namespace RiskManagement.DataAccess.Interfaces.Repositories;

/// <summary>
/// Cacheable entity repository that also suggests items from optional text and an optional
/// predicate.
/// </summary>
public interface ISearchableRepository<T> : IEntityRepository<T>, ICacheableRepository<T>
{
    IReadOnlyCollection<T> Suggest(string? input = null, Predicate<T>? predicate = null);
}
