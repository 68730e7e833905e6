/*
 * Reads and writes employees with a fresh context for each call. Unlike the company repository,
 * saves and deletes run without an explicit transaction, each as a single SaveChangesAsync.
 */
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;

namespace RiskManagement.DataAccess.Sqlite.Repositories;

internal class EmployeeRepository: IEntityRepository<Employee>
{
    private readonly IAppDbContextFactory _contextFactory;

    public EmployeeRepository(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
    }
    
    public IReadOnlyCollection<Employee> GetAll(Predicate<Employee>? predicate = null)
    {
        using (var context = _contextFactory.Create())
        {
            // Loads every employee, then filters in memory; a null predicate keeps all of them.
            return context.Employees.ToArray().Where(o => predicate?.Invoke(o) ?? true).ToArray();
        }
    }

    public async Task<Employee> GetAsync(ulong id)
    {
        await using var context = _contextFactory.Create();
        // FindAsync looks up the key and yields null when no employee has it.
        return await context.Employees.FindAsync(id);
    }

    public async Task SaveAsync(Employee entity)
    {
        await using var context = (Context)_contextFactory.Create();

        // A positive Id updates the existing row; Id 0 takes the Attach branch.
        if (entity.Id > 0)
        {
            context.Employees.Update(entity);
        }
        else
        {
            // Attach: новый сотрудник добавляется, а уже сохраненная компания, на которую он ссылается, не вставляется заново
            context.Employees.Attach(entity);
        }

        await context.SaveChangesAsync();
    }

    public async Task DeleteAsync(Employee entity)
    {
        await using var context = (Context)_contextFactory.Create();
        
        // Remove attaches the detached employee to this context and marks it deleted.
        context.Employees.Remove(entity);

        await context.SaveChangesAsync();
    }
}
