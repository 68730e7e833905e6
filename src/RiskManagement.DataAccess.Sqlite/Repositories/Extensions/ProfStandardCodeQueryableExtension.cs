/*
 * Extends a ProfStandardCode query so the same database call also loads the dangers linked to each
 * code.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Extensions {
	internal static class ProfStandardCodeQueryableExtension {
		public static IQueryable<ProfStandardCode> BuildDeepQuery(
			this IQueryable<ProfStandardCode> profStandardCodes) {

			return profStandardCodes.Include(o => o.Dangers);
		}
	}
}
