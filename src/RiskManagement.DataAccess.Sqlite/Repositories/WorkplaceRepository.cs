/*
 * Deletes a workplace in one transaction, working on tracked copies loaded in a fresh context and
 * using only the Id of the instance passed in. The owning department is found first, and the
 * workplace is removed from its collection and saved. Then the workplace row is deleted and saved,
 * and any failure rolls both steps back.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;

namespace RiskManagement.DataAccess.Sqlite.Repositories;

internal class WorkplaceRepository: IEntityRepository<Workplace>
{
    private readonly IAppDbContextFactory _contextFactory;

    public WorkplaceRepository(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
    }
    
    public IReadOnlyCollection<Workplace> GetAll(Predicate<Workplace>? predicate = null)
    {
        throw new NotImplementedException();
    }

    public Task<Workplace> GetAsync(ulong id)
    {
        throw new NotImplementedException();
    }

    public Task SaveAsync(Workplace entity)
    {
        throw new NotImplementedException();
    }

    public async Task DeleteAsync(Workplace workplace)
    {
        // Id 0 means the workplace was never saved, so it is rejected before a context is opened.
        if (workplace.Id == 0)
        {
            throw new ArgumentException("Workplace doesn't exist");
        }
        
        await using var context = (Context)_contextFactory.Create();
        
        var transaction = await context.Database.BeginTransactionAsync();

        try
        {
            // Workplaces are included so the workplace loaded below resolves to the same tracked
            // instance held in the department's collection and can be removed from it.
            var department = await context.Departments.Include(o => o.Workplaces).FirstOrDefaultAsync(o => o.Workplaces.Any(p => p.Id == workplace.Id));
            
            // A workplace not linked to any department throws, which rolls the transaction back.
            var trackedDepartment = department ?? throw new Exception($"No department linked with workplace id {workplace.Id} found");

            var found = await context.Workplaces.FirstOrDefaultAsync(o => o.Id == workplace.Id);
            var trackedWorkplace = found ?? throw new Exception($"No workplace with id {workplace.Id} found");
            
            trackedDepartment.Workplaces.Remove(trackedWorkplace);
            await context.SaveChangesAsync();

            // The row is deleted only after the unlink has been saved.
            context.Workplaces.Remove(trackedWorkplace);
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
        }
        catch
        {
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
