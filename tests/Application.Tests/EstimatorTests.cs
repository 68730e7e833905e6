/*
 * Tests the risk estimator on small companies built by Fixtures, where each workplace danger has
 * consequence, exposure and frequency factors. The expected values treat a danger's integral value
 * as the sum of the factor products over the workplaces that hold it, divided by their total
 * employee count. This is checked both for the whole company and per department. The class also
 * covers wrapper equality and the errors raised on missing data.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation.Exceptions;
using RiskManagement.Application.Implementation.Services;
using RiskManagement.Entities.Company.Wrappers;
using Xunit;
using static Application.Tests.Fixtures;

namespace Application.Tests;

public class EstimatorTests
{
    private readonly Estimator _estimator = Services().GetRequiredService<Estimator>();

    [Fact]
    public void Integral_value_per_danger_over_company_and_departments_with_measures()
    {
        var m1 = new MeasureWrapper { Id = 1, Value = "Обучение" };
        var m2 = new MeasureWrapper { Id = 2, Value = "СИЗ" };
        var company = Company(
            Department(1, Workplace(1, 2, Danger(10, 2, 3, 4, m1)), Workplace(2, 3, Danger(10, 1, 1, 1, m1, m2), Danger(20, 5, 1, 1))),
            Department(2, Workplace(3, 5, Danger(10, 1, 2, 3))));

        var estimate = _estimator.Estimate(company);

        var shared = estimate.SharedDangerRiskEstimates.Single(o => o.DangerId == 10);
        // Danger 10 occurs in workplaces 1, 2 and 3 with products 24, 1 and 6 and with 2+3+5
        // employees, so the result is 31/10 = 3.1.
        Assert.Equal((24 + 1 + 6) / 10.0, shared.IntegralValue, 6);
        Assert.Equal(new ulong[] { 1, 2, 3 }, shared.WorkplaceDangerRiskEstimates.Select(o => o.WorkplaceId));
        // Measures from all workplaces with the danger are merged without duplicates: m1 appears
        // in two workplaces but is listed once.
        Assert.Equal(new[] { "Обучение", "СИЗ" }, shared.Measures.Select(o => o.Value));
        // Danger 20 occurs only in workplace 2: a product of 5 over 3 employees.
        Assert.Equal(5 / 3.0, estimate.SharedDangerRiskEstimates.Single(o => o.DangerId == 20).IntegralValue, 6);

        var first = estimate.DepartmentRiskEstimates.Single(o => o.DepartmentId == 1);
        // Department 1 counts only its own workplaces: (24+1)/(2+3) = 5, and it has both dangers.
        Assert.Equal((24 + 1) / 5.0, first.DangerRiskEstimates.Single(o => o.DangerId == 10).IntegralValue, 6);
        Assert.Equal(2, first.DangerRiskEstimates.Count);
        Assert.Equal(6 / 5.0, estimate.DepartmentRiskEstimates.Single(o => o.DepartmentId == 2).DangerRiskEstimates.Single().IntegralValue, 6);
    }

    [Fact]
    public void Equal_wrappers_hash_alike_so_measures_merge()
    {
        // Each pair differs in id or in fields other than Value, or for dangers in fields other
        // than Id. Distinct must still fold each pair to one item, so equality and hash codes must
        // ignore those differing fields.
        object[][] pairs =
        {
            new object[] { new MeasureWrapper { Id = 1, Value = "СИЗ" }, new MeasureWrapper { Value = "СИЗ" } },
            new object[] { new ConsequenceWrapper { Id = 1, Value = "т", Factor = 2 }, new ConsequenceWrapper { Value = "т" } },
            new object[] { new ExposureWrapper { Id = 1, Value = "п", Factor = 2 }, new ExposureWrapper { Value = "п" } },
            new object[] { new FrequencyWrapper { Id = 1, Value = "ч", Factor = 2 }, new FrequencyWrapper { Value = "ч" } },
            new object[] { new DangerFactorWrapper { Id = 1, Value = "ф" }, new DangerFactorWrapper { Value = "ф" } },
            new object[] { new DangerSourceWrapper { Id = 1, Value = "и" }, new DangerSourceWrapper { Value = "и" } },
            new object[] { new EstimateObjectWrapper { Id = 1, Value = "о" }, new EstimateObjectWrapper { Value = "о" } },
            new object[] { new ProfStandardCodeWrapper { Id = 1, Value = "01", Description = "д" }, new ProfStandardCodeWrapper { Value = "01" } },
            new object[] { new DangerWrapper { Id = 1, Name = "Шум", Category = "к" }, new DangerWrapper { Id = 1, Name = "Шум 2" } },
        };
        Assert.All(pairs, o => Assert.Single(o.Distinct()));
    }

    [Fact]
    public void Refuses_without_dangers_or_employee_count()
    {
        // A workplace without dangers leaves nothing to estimate, and the estimator raises the
        // fatal error.
        var noDangers = Company(Department(1, Workplace(1, 2)));
        Assert.Throws<FatalInsufficientDataException>(() => _estimator.Estimate(noDangers));

        // One workplace has zero employees, and the estimator refuses even though the other
        // workplace has two.
        var noEmployees = Company(Department(1, Workplace(1, 2, Danger(10, 1, 1, 1)), Workplace(2, 0, Danger(10, 1, 1, 1))));
        Assert.Throws<FatalInsufficientDataException>(() => _estimator.Estimate(noEmployees));
    }

    [Theory]
    [InlineData(null, 1.0, 1.0)]
    [InlineData(1.0, null, 1.0)]
    [InlineData(1.0, 1.0, null)]
    public void Incomplete_workplace_danger_refused_or_skipped(double? consequence, double? exposure, double? frequency)
    {
        // In each theory row, workplace 2 lacks one of the three factors.
        var company = Company(Department(1,
            Workplace(1, 2, Danger(10, 2, 2, 2)),
            Workplace(2, 4, Danger(10, consequence, exposure, frequency))));

        // By default the missing factor raises InsufficientDataException. With skipMinorErrors the
        // incomplete workplace is dropped, leaving workplace 1: product 8 over 2 employees gives
        // 4.
        Assert.Throws<InsufficientDataException>(() => _estimator.Estimate(company));

        var estimate = _estimator.Estimate(company, skipMinorErrors: true);
        var shared = estimate.SharedDangerRiskEstimates.Single();
        Assert.Equal(new ulong[] { 1 }, shared.WorkplaceDangerRiskEstimates.Select(o => o.WorkplaceId));
        Assert.Equal(8 / 2.0, shared.IntegralValue, 6);
    }
}
