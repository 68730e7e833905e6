/*
 * Finds DangerFactor entries by exact Value text and lists the distinct values, with a fresh
 * context from the factory for each call.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;

internal class DangerFactorRepository : ISimpleDirectoryRepository<DangerFactor>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public DangerFactorRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public DangerFactor Get(string sample)
	{
		using var context = _contextFactory.Create();
		// Blank or null samples give null and skip the database; any other sample returns the
		// first exact match or null.
		return string.IsNullOrWhiteSpace(sample) ? default : context.DangerFactors.FirstOrDefault(o => o.Value == sample);
	}

	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// Duplicates are removed in the query, and no entities are tracked.
		return context.DangerFactors.AsNoTracking().Select(o => o.Value).Distinct().ToArray();
	}
}
