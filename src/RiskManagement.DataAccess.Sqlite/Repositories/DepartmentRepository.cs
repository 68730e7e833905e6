/*
 * Deletes a department and its workplaces in one transaction, working on copies loaded in a fresh
 * context and using only the Id of the instance passed in. The department is first unlinked from
 * its owning company, then its workplaces are removed, then the department itself. Each step is
 * saved separately, so the statements run in that order, and any failure rolls all of them back.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite.Repositories.Extensions;
using RiskManagement.Entities.Company;

namespace RiskManagement.DataAccess.Sqlite.Repositories;

internal class DepartmentRepository: IEntityRepository<Department>
{
    private readonly IAppDbContextFactory _contextFactory;

    public DepartmentRepository(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
    }
    
    public IReadOnlyCollection<Department> GetAll(Predicate<Department>? predicate = null)
    {
        throw new NotImplementedException();
    }

    public Task<Department> GetAsync(ulong id)
    {
        throw new NotImplementedException();
    }

    public Task SaveAsync(Department entity)
    {
        throw new NotImplementedException();
    }

    public async Task DeleteAsync(Department department)
    {
        if (department.Id == 0)
        {
            throw new ArgumentException("Department doesn't exist");
        }
        
        await using var context = (Context)_contextFactory.Create();
        
        var transaction = await context.Database.BeginTransactionAsync();

        try
        {
            // The owning company is found by searching each company's departments. A department
            // with no company throws, which rolls the transaction back.
            var company = await context.Companies.BuildDeepQuery().FirstOrDefaultAsync(o => o.Departments.Any(p => p.Id == department.Id));
            
            var trackedCompany = company ?? throw new Exception($"No company linked with department id {department.Id} found");

            // Workplaces are included so the loop below can remove each of them.
            var found = await context.Departments.Include(o => o.Workplaces).FirstOrDefaultAsync(o => o.Id == department.Id);
            var trackedDepartment = found ?? throw new Exception($"No department with id {department.Id} found");
            
            // The unlink from the company is saved before any row is deleted.
            trackedCompany.Departments.Remove(trackedDepartment);
            await context.SaveChangesAsync();

            foreach (var workplace in trackedDepartment.Workplaces)
            {
                context.Workplaces.Remove(workplace);
            }

            // Workplace rows are deleted before the department row they belong to.
            await context.SaveChangesAsync();
            
            context.Departments.Remove(trackedDepartment);
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
        }
        catch
        {
            // Rolls back every SaveChangesAsync above, so a failure at any step leaves the
            // company, department and workplaces unchanged.
            await transaction.RollbackAsync();
            throw;
        }
        finally
        {
            if (transaction != null)
            {
                await transaction.DisposeAsync();
            }
        }
    }
}
