/*
 * Checks the equipment issue rate provider against a temporary copy of the database. Rates by
 * profession code and by danger are saved first, and the ids of the two protective equipment
 * measures are read back by alias. Workplaces whose dangers carry those measures are then queried.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.Application.Interfaces;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using RiskManagement.Entities.EquipmentIssue;
using Xunit;
using static Application.Tests.Fixtures;

namespace Application.Tests;

public class EquipmentIssueRateTests
{
    [Fact]
    public async Task By_prof_standard_and_by_dangers_with_protective_equipment_measures()
    {
        var services = ServicesWithDatabase();
        var gloves = new Equipment { Value = "Перчатки", Type = "СИЗ" };
        var goggles = new Equipment { Value = "Очки", Type = "СИЗ" };
        var turner = new ProfStandardCode { Value = "40.001" };
        var other = new ProfStandardCode { Value = "40.002" };
        var noise = new Danger { Name = "Шум", Category = "к" };
        var dust = new Danger { Name = "Пыль", Category = "к" };
        var heat = new Danger { Name = "Жара", Category = "к" };
        MeasureWrapper protective, dermatological;
        // All setup happens in this context, which is disposed before the provider is queried, so
        // the provider only sees what SaveChanges wrote.
        using (var context = (DbContext)services.GetRequiredService<IAppDbContextFactory>().Create())
        {
            EquipmentIssueRateByProfession ByProfession(ProfStandardCode code, Equipment equipment, string index) =>
                new() { ProfStandardCode = code, Equipment = equipment, IndexNumber = index, Rate = 1, Unit = "шт", Note = "" };
            EquipmentIssueRateByDanger ByDanger(Danger danger, Equipment equipment, string index) =>
                new() { Danger = danger, Equipment = equipment, IndexNumber = index, Rate = 1, Unit = "шт", Note = "", AuxUnit = "", AuxNote = "" };
            context.AddRange(ByProfession(turner, gloves, "2"), ByProfession(turner, goggles, "1"), ByProfession(other, gloves, "1"),
                ByDanger(noise, gloves, "10.2"), ByDanger(noise, goggles, "9.1"), ByDanger(dust, goggles, "2"), ByDanger(heat, gloves, "1"));
            context.SaveChanges();
            // The test adds only rates, so measures whose alias begins with use_ must already be
            // in the database. The dictionary lookups below throw if either alias is absent.
            var measures = context.Set<Measure>().Where(o => o.Alias != null && o.Alias.StartsWith("use_")).ToDictionary(o => o.Alias!);
            protective = new MeasureWrapper { Id = measures["use_protective_equipment"].Id, Value = "СИЗ" };
            dermatological = new MeasureWrapper { Id = measures["use_dermatological_protective_equipment"].Id, Value = "Дерматологические СИЗ" };
        }
        var provider = services.GetRequiredService<IEquipmentIssueRateProvider>();

        // Noise carries the plain protective measure, dust the dermatological one, and heat an
        // unrelated measure id, so no rate for heat is expected.
        var workplace = Workplace(1, 1,
            Danger(noise.Id, 1, 1, 1, protective), Danger(dust.Id, 1, 1, 1, dermatological), Danger(heat.Id, 1, 1, 1, new MeasureWrapper { Id = 100000, Value = "Обучение" }));
        workplace.ProfStandardCode = turner;

        // Both rates for the turner code come back ordered by index number, 1 before 2, and the
        // rate for the other code is left out.
        Assert.Equal(new[] { "1 Очки", "2 Перчатки" }, (await provider.ProvideByProfessionAsync(workplace)).Select(o => $"{o.IndexNumber} {o.Equipment.Value}"));
        // Index numbers are expected in numeric order 2, 9.1, 10.2, whereas sorting them as text
        // would put 10.2 first.
        Assert.Equal(new[] { "2 Пыль", "9.1 Шум", "10.2 Шум" }, (await provider.ProvideByDangerAsync(workplace)).Select(o => $"{o.IndexNumber} {o.Danger.Name}"));

        // A workplace with no profession code and no protective measure yields no rates of either
        // kind.
        var bare = Workplace(2, 1, Danger(heat.Id, 1, 1, 1));
        Assert.Empty(await provider.ProvideByProfessionAsync(bare));
        Assert.Empty(await provider.ProvideByDangerAsync(bare));
    }
}
