/*
 * Finds EstimateObject entries by Value and lists their distinct values; every call creates a
 * context from the factory and disposes it on return.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;

internal class EstimateObjectRepository : ISimpleDirectoryRepository<EstimateObject>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public EstimateObjectRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}
		
	public EstimateObject Get(string sample)
	{
		using var context = _contextFactory.Create();
		// Returns null for a null or blank sample without querying, else the first exact Value
		// match.
		return string.IsNullOrWhiteSpace(sample) ? default : context.EstimateObjects.FirstOrDefault(o => o.Value == sample);
	}
		
	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// Distinct applies to the projected strings inside the query, untracked.
		return context.EstimateObjects.AsNoTracking().Select(o => o.Value).Distinct().ToArray();
	}
}
