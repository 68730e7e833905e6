/*
 * Extends a company query so one database call also loads departments with workplaces and their
 * ProfStandardCode, commissions with members, employees and chairman, and company employees.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Extensions {
	internal static class CompanyQueryableExtension {
		public static IQueryable<Company> BuildDeepQuery(
			this IQueryable<Company> companies) {
			return companies.Include(o => o.Departments)
				.ThenInclude(o => o.Workplaces)
					.ThenInclude(o => o.ProfStandardCode)
					.Include(o => o.Commissions)
						.ThenInclude(o => o.Members)
							.ThenInclude(o => o.Employee)
					.Include(o => o.Commissions)
						.ThenInclude(o => o.Chairman)
					.Include(o => o.Employees);
		}
	}
}
