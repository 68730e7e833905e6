/*
 * Supplies equipment issue rates for a workplace, matched either by its professional standard code
 * or by its dangers. Each method opens its own context and loads the full rate table into an
 * instance field on first use. Later calls on the same instance filter that in-memory copy instead
 * of querying again. Rates by danger count only for dangers carrying one of two
 * protective-equipment measures.
 */
#nullable enable

using Microsoft.EntityFrameworkCore;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.EquipmentIssue;

namespace RiskManagement.Application.Implementation.Services.EquipmentIssue;

internal sealed class EquipmentIssueRateProvider : IEquipmentIssueRateProvider
{
    private readonly IAppDbContextFactory _contextFactory;
    /// <summary>
    /// Both caches stay null until their first load and are only assigned while null, so rows added
    /// later to the database are not seen by this instance.
    /// </summary>
    private IReadOnlyCollection<EquipmentIssueRateByProfession>? _issueRatesByProfessions;
    private IReadOnlyCollection<EquipmentIssueRateByDanger>? _issueRatesByDangers;

    public EquipmentIssueRateProvider(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
    }

    public async Task<IReadOnlyCollection<EquipmentIssueRateByProfession>> ProvideByProfessionAsync(Workplace workplace)
    {
        var profession = workplace.ProfStandardCode;

        // Without a code nothing can match, so the method returns early before any context is
        // created.
        if (profession is null)
        {
            return Array.Empty<EquipmentIssueRateByProfession>();
        }

        await using var context = _contextFactory.Create();
        if (_issueRatesByProfessions is null)
        {
            _issueRatesByProfessions = await context
                .EquipmentIssueRatesByProfession
                .Include(o => o.Equipment)
                .Include(o => o.ProfStandardCode)
                .AsNoTracking()
                .OrderBy(o => o.IndexNumber)
                .ToArrayAsync();
        }

        // Filtering keeps the IndexNumber order applied when the cache was loaded.
        return _issueRatesByProfessions.Where(o => o.ProfStandardCodeId == profession.Id).ToArray();
    }

    public async Task<IReadOnlyCollection<EquipmentIssueRateByDanger>> ProvideByDangerAsync(Workplace workplace)
    {
        if (!workplace.Dangers.Any())
        {
            return Array.Empty<EquipmentIssueRateByDanger>();
        }

        var overallIssueRates = new List<EquipmentIssueRateByDanger>();

        await using var context = _contextFactory.Create();
        // Unlike the rate tables, these measures are queried again on every call.
        var targetMeasures = await context
            .Measures
            .AsNoTracking()
            .Where(o => o.Alias == "use_protective_equipment" || o.Alias == "use_dermatological_protective_equipment")
            .ToArrayAsync();

        if (_issueRatesByDangers is null)
        {
            _issueRatesByDangers = await context
                .EquipmentIssueRatesByDanger
                .Include(o => o.Equipment)
                .Include(o => o.AuxEquipment)
                .Include(o => o.Danger)
                .AsNoTracking()
                .ToArrayAsync();
        }
        
        foreach (var danger in workplace.Dangers)
        {
            // Measures are compared by Id, so a danger carrying both target measures still adds
            // its rates only once.
            if (danger.Measures.Any(o => targetMeasures.Any(p => p.Id == o.Id)))
            {
                var issueRates = _issueRatesByDangers.Where(o => o.DangerId == danger.Id);
                overallIssueRates.AddRange(issueRates);
            }
        }

        // Rates gathered per danger are merged into a single ordering here.
        return overallIssueRates
            .OrderBy(o => o.IndexNumberNormalized)
            .ToArray();
    }
}
