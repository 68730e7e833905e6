/*
 * Finds workplaces with a given ProfStandardCode across all companies, checks or removes a given
 * danger from them, and writes the affected companies back. HasLinkedWorkplaces only reads.
 * TrackProfStandardUnlink edits the loaded companies in memory and queues them in a buffer.
 * Nothing reaches the database until CommitAsync saves each queued company through the company
 * repository and empties the buffer. The buffer is instance state, so an unlink and its commit
 * must go through the same instance.
 */
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite;

internal class DirectoryChangeService : IDirectoryChangeService
{
    /// <summary>
    /// Companies changed but not yet saved. A company is added once for each workplace it lost the
    /// danger from, so it can appear more than once.
    /// </summary>
    private readonly List<Company> _buffer;
    private readonly ISearchableRepository<Company> _companyRepository;

    public DirectoryChangeService(ISearchableRepository<Company> companyRepository)
    {
        _buffer = new List<Company>();
        _companyRepository = companyRepository;
    }

    /// <summary>
    /// Returns true at the first workplace with the ProfStandardCode that lists the danger. Returns
    /// false otherwise, including when there are no companies.
    /// </summary>
    public bool HasLinkedWorkplaces(Danger danger, ProfStandardCode profStandardCode)
    {
        var companies = _companyRepository.GetAll();
        foreach (var company in companies)
        {
            // A workplace whose ProfStandardCode is null yields a null Id and never matches.
            var links = company.Departments.SelectMany(o => o.Workplaces).Where(o => o.ProfStandardCode?.Id == profStandardCode.Id).ToArray();
            if (links.Any())
            {
                if (links.Any(o => o.Dangers.Any(p => p.Id == danger.Id)))
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    public void TrackProfStandardUnlink(Danger danger, ProfStandardCode profStandardCode)
    {
        var companies = _companyRepository.GetAll();
        foreach (var company in companies)
        {
            var links = company.Departments.SelectMany(o => o.Workplaces).Where(o => o.ProfStandardCode?.Id == profStandardCode.Id).ToArray();
            if (links.Any())
            {
                foreach (var wp in links)
                {
                    var dangerLink = wp.Dangers.FirstOrDefault(o => o.Id == danger.Id);
                    if (dangerLink != null)
                    {
                        wp.Dangers.Remove(dangerLink);
                        _buffer.Add(company);
                    }
                }
            }
        }
    }

    public async Task CommitAsync()
    {
        foreach (var company in _buffer)
        {
            await _companyRepository.SaveAsync(company);
        }
        
        // Runs only after every save succeeds. If a SaveAsync throws, the companies saved before
        // it stay committed, and the whole buffer, those companies included, remains for the next
        // call.
        _buffer.Clear();
    }
}
