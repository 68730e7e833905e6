/*
 * Finds Exposure entries by exact Value and returns the distinct values, opening and disposing a
 * context per call.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory.Simple;

internal class ExposureRepository : ISimpleDirectoryRepository<Exposure>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public ExposureRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}
		
	public Exposure Get(string sample)
	{
		using var context = _contextFactory.Create();
		// Null, empty or whitespace input returns null with no query; otherwise the first exact
		// match or null.
		return string.IsNullOrWhiteSpace(sample) ? default : context.Exposures.FirstOrDefault(o => o.Value == sample);
	}

	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// Returns each distinct Value once, read without tracking.
		return context.Exposures.AsNoTracking().Select(o => o.Value).Distinct().ToArray();
	}
}
