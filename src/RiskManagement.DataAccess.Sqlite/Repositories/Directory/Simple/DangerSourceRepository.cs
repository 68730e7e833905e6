/*
 * Looks up DangerSource entries by Value and returns the set of distinct Value strings, each call
 * using its own short-lived context.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;

internal class DangerSourceRepository : ISimpleDirectoryRepository<DangerSource>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public DangerSourceRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}
		
	public DangerSource Get(string sample)
	{
		using var context = _contextFactory.Create();
		// A whitespace-only, empty or null sample returns null at once; otherwise the first row
		// whose Value equals it.
		return string.IsNullOrWhiteSpace(sample) ? default : context.DangerSources.FirstOrDefault(o => o.Value == sample);
	}

	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// Only the Value column is projected, deduplicated and read without tracking.
		return context.DangerSources.AsNoTracking().Select(o => o.Value).Distinct().ToArray();
	}
}
