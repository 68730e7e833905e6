/*
 * Repository capability to drop cached data through Invalidate.
 */
namespace RiskManagement.DataAccess.Interfaces.Repositories;

public interface ICacheableRepository<T>
{
    void Invalidate();
}
