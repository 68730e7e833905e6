/*
 * Gives commands one access point to the company, department, workplace, profession standard and
 * danger repositories, each typed with the capabilities it needs.
 */
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;

namespace RiskManagement.Application.Interfaces;

public interface IRepositoryProvider
{
    IEntityRepository<Company> CompanyRepository { get; }

    IEntityRepository<Department> DepartmentRepository { get; }

    IEntityRepository<Workplace> WorkplaceRepository { get; }

    IExtendedDirectoryRepository<ProfStandardCode> ProfStandardRepository { get; }

    ISearchableRepository<Danger> DangerRepository { get; }
}
