using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Implementation;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;

namespace Application.Tests;

internal static class Fixtures
{
    public static IServiceProvider Services() => new ServiceCollection().AddRiskManagement().BuildServiceProvider();

    public static DangerWrapper Danger(ulong id, double? consequence, double? exposure, double? frequency, params MeasureWrapper[] measures)
    {
        var danger = new DangerWrapper { Id = id, Name = $"Опасность {id}", Category = "к", Measures = measures.ToList() };
        if (consequence.HasValue) danger.Consequences.Add(new ConsequenceWrapper { Id = 1, Value = "последствия", Factor = consequence.Value });
        if (exposure.HasValue) danger.Exposures.Add(new ExposureWrapper { Id = 2, Value = "подверженность", Factor = exposure.Value });
        if (frequency.HasValue) danger.Frequencies.Add(new FrequencyWrapper { Id = 3, Value = "частота", Factor = frequency.Value });
        return danger;
    }

    public static Workplace Workplace(ulong id, uint employees, params DangerWrapper[] dangers) =>
        new() { Id = id, Name = $"Место {id}", EmployeeCount = employees, Dangers = dangers.ToList() };

    public static Department Department(ulong id, params Workplace[] workplaces) =>
        new() { Id = id, Name = $"Подразделение {id}", Workplaces = workplaces.ToList() };

    public static Company Company(params Department[] departments) =>
        new() { Id = 1, Name = "Организация", Departments = departments.ToList() };
}
