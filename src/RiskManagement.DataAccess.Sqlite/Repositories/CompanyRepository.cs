/*
 * Reads and writes companies through a fresh database context for each call. Returned companies
 * are therefore not tracked by any live context and are written back by attaching them to a new
 * one. Reads go through BuildDeepQuery. SaveAsync and DeleteAsync each run inside their own
 * transaction, which is rolled back and the error rethrown on failure. Suggest narrows by name in
 * the query and applies any caller predicate in memory.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite.Repositories.Extensions;
using Company = RiskManagement.Entities.Company.Company;

namespace RiskManagement.DataAccess.Sqlite.Repositories;

internal class CompanyRepository: ISearchableRepository<Company>, ICacheableRepository<Company>
{
    private readonly IAppDbContextFactory _contextFactory;

    public CompanyRepository(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
    }
    
    public IReadOnlyCollection<Company> GetAll(Predicate<Company>? predicate = null)
    {
        using (var context = _contextFactory.Create())
        {
            // All companies are loaded first, then the predicate runs in memory. A null predicate
            // keeps every company.
            return context.Companies.BuildDeepQuery().ToArray().Where(o => predicate?.Invoke(o) ?? true).ToArray();
        }
    }

    public async Task<Company> GetAsync(ulong id)
    {
        using (var context = _contextFactory.Create())
        {
            // Yields null when no company has the id.
            return await context.Companies.BuildDeepQuery().FirstOrDefaultAsync(o => o.Id == id);
        }
    }

    public async Task SaveAsync(Company company)
    {
        // The cast to Context throws InvalidCastException if the factory returns another context
        // type.
        await using var context = (Context)_contextFactory.Create();
        
        var transaction = await context.Database.BeginTransactionAsync();
        
        try
        {
            context.TrackChanges(company);
            
            // A positive Id means the row exists, so Update marks the graph for update. Id 0
            // inserts the company through AddAsync.
            if (company.Id > 0)
            {
                context.Update(company);
            }
            else
            {
                await context.AddAsync(company);
            }
            
            await context.SaveChangesAsync();
            await transaction.CommitAsync();
        }
        catch
        {
            // Undoes only this call's work; the exception then reaches the caller unchanged.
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

    public async Task DeleteAsync(Company company)
    {
        // A company with Id 0 was never saved, so it is rejected before any context or transaction
        // is opened.
        if (company.Id == 0)
        {
            throw new ArgumentException("Company doesn't exist");
        }
        
        await using var context = (Context)_contextFactory.Create();

        var transaction = await context.Database.BeginTransactionAsync();
        
        try
        {
            // The company comes from another context, so Remove attaches it here and marks it for
            // deletion.
            context.Companies.Remove(company);
            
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

    public IReadOnlyCollection<Company> Suggest(string? input = null, Predicate<Company>? predicate = null)
    {
        // Null, empty or whitespace input, for example "  ", skips the name filter and returns
        // GetAll with the same predicate.
        if (string.IsNullOrWhiteSpace(input))
        {
            return GetAll(predicate);
        }
        
        using (var context = _contextFactory.Create())
        {
            // The Name or ShortName match runs in the database. AsEnumerable moves the predicate
            // to memory because a delegate cannot be translated to SQL.
            return context.Companies
                .Where(o => o.Name.Contains(input) || o.ShortName.Contains(input))
                .BuildDeepQuery()
                .AsEnumerable()
                .Where(o => predicate == null || predicate(o))
                .ToArray();
        }
    }

    public void Invalidate()
    {
        // компании не кэшируются: сбрасывать нечего
    }
}
