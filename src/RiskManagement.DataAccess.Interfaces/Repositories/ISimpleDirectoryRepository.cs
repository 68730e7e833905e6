namespace RiskManagement.DataAccess.Interfaces.Repositories;

/// <summary>
/// Looks up a directory item by a sample string and lists all value strings.
/// </summary>
public interface ISimpleDirectoryRepository<T>
{
    T Get(string sample);

    IReadOnlyCollection<string> GetValues();
}
