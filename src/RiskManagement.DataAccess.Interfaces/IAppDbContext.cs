/*
 * Entity Framework Core context contract with one DbSet for each persisted type: companies,
 * employees, the directory types that describe dangers, dangers themselves and both kinds of
 * equipment issue rate. It supports both using and await using disposal.
 */
namespace RiskManagement.DataAccess.Interfaces;

using Microsoft.EntityFrameworkCore;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.EquipmentIssue;

public interface IAppDbContext : IDisposable, IAsyncDisposable
{
    DbSet<Company> Companies { get; }

    DbSet<Employee> Employees { get; }

    DbSet<Consequence> Consequences { get; }

    DbSet<DangerFactor> DangerFactors { get; }

    DbSet<DangerSource> DangerSources { get; }

    DbSet<EstimateObject> EstimateObjects { get; }

    DbSet<Exposure> Exposures { get; }

    DbSet<Frequency> Frequencies { get; }

    DbSet<Measure> Measures { get; }

    DbSet<ProfStandardCode> ProfStandardCodes { get; }

    DbSet<Danger> Dangers { get; }

    DbSet<EquipmentIssueRateByProfession> EquipmentIssueRatesByProfession { get; }

    DbSet<EquipmentIssueRateByDanger> EquipmentIssueRatesByDanger { get; }
}
