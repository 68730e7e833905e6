/*
 * Extends a Danger query so it loads all of its related collections and returns the dangers sorted
 * by name.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Extensions {
	internal static class DangerQueryableExtension {
		public static IQueryable<Danger> BuildDeepQuery(this IQueryable<Danger> dangers) {
			return dangers
				.Include(o => o.Consequences)
				.Include(o => o.DangerFactors)
					.ThenInclude(o => o.DangerSources)
				.Include(o => o.DangerSources)
				.Include(o => o.EstimateObjects)
				.Include(o => o.Exposures)
				.Include(o => o.Frequencies)
				.Include(o => o.Measures)
				.Include(o => o.ProfStandardCodes)
				.OrderBy(o => o.Name);
		}
	}
}
