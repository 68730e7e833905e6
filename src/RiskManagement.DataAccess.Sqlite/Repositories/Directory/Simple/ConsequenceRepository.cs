/*
 * Finds Consequence entries by their Value text and lists distinct values, creating and disposing
 * a context from the factory in each call.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;

internal class ConsequenceRepository : ISimpleDirectoryRepository<Consequence>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public ConsequenceRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}
		
	public Consequence Get(string sample)
	{
		using var context = _contextFactory.Create();
		// A null or whitespace sample returns null without a query; otherwise the first exact
		// Value match.
		return string.IsNullOrWhiteSpace(sample) ? default : context.Consequences.FirstOrDefault(o => o.Value == sample);
	}

	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// Select and Distinct become part of the query, so only unique Value strings are read,
		// untracked.
		return context.Consequences.AsNoTracking().Select(o => o.Value).Distinct().ToArray();
	}
}
