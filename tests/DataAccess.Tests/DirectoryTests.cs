/*
 * Covers the directory repositories on fresh database copies. It tests the professional standard
 * code repository with its danger links and the simple directories that list distinct values. It
 * also tests the directory change service, which strips a danger from workplaces of stored
 * companies once a code is unlinked from it. Dangers are saved first and read back through
 * Suggest, so links point at stored instances that have ids.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Company;
using RiskManagement.Entities.Company.Wrappers;
using RiskManagement.Entities.Directory;
using Xunit;

namespace DataAccess.Tests;

public class DirectoryTests
{
    [Fact]
    public async Task ProfStandardIsSavedWithDangersAndFound()
    {
        var provider = Db.NewProvider();
        var dangers = provider.GetRequiredService<ISearchableRepository<Danger>>();
        var repository = provider.GetRequiredService<IExtendedDirectoryRepository<ProfStandardCode>>();
        await dangers.SaveAsync(new Danger { Name = "Шум", Category = "Физические" });
        await dangers.SaveAsync(new Danger { Name = "Вибрация", Category = "Физические" });
        // Suggest returns the stored dangers with their assigned ids for linking.
        var noise = dangers.Suggest("Шум").Single();
        var vibration = dangers.Suggest("Вибрация").Single();

        var turner = new ProfStandardCode { Value = "40.001", Description = "Токарь", Dangers = { noise } };
        await repository.SaveAsync(turner);
        await repository.SaveAsync(new ProfStandardCode { Value = "40.002", Description = "Слесарь" });

        var edited = repository.Get("40.001");
        Assert.Equal("Шум", Assert.Single(edited.Dangers).Name);
        // The link set of a loaded entry is replaced and saved again, which must rewrite the links
        // rather than add to them.
        edited.Dangers.Clear();
        edited.Dangers.Add(vibration);
        edited.Description = "Токарь-универсал";
        await repository.SaveAsync(edited);

        // GetAllDeep loads each code together with its dangers; codes without dangers appear with
        // an empty list, as 40.002: shows.
        var deep = repository.GetAllDeep();
        Assert.Equal(new[] { "40.001:Вибрация", "40.002:" },
            deep.Select(o => o.Value + ":" + string.Join(",", o.Dangers.Select(p => p.Name))).OrderBy(o => o));
        Assert.Equal("40.002", repository.Get(o => o.Description == "Слесарь").Value);
        // A whitespace value matches no code and yields null.
        Assert.Null(repository.Get(" "));
        Assert.Equal("Токарь-универсал", (await repository.GetAsync(turner.Id)).Description);
        Assert.Equal("40.002", Assert.Single(repository.GetAll(o => o.Description == "Слесарь")).Value);
        Assert.Equal("40.001", Assert.Single(repository.GetAllDeep(o => o.Dangers.Any())).Value);
        // Saving another entry with the existing value 40.002 must not produce a second listing.
        // GetValues still returns exactly two strings, formatted as value: description.
        await repository.SaveAsync(new ProfStandardCode { Value = "40.002", Description = "Слесарь" });
        Assert.Equal(new[] { "40.001: Токарь-универсал", "40.002: Слесарь" }, repository.GetValues().OrderBy(o => o));
        // The danger repository cached Вибрация before the link was set from the code side, so it
        // is invalidated to see 40.001 on that danger.
        dangers.Invalidate();
        Assert.Equal("40.001", Assert.Single(dangers.Suggest("Вибрация").Single().ProfStandardCodes).Value);
    }

    [Fact]
    public async Task SimpleDirectoriesGetByValueAndListDistinctValues()
    {
        var provider = Db.NewProvider();
        await provider.GetRequiredService<ISearchableRepository<Danger>>().SaveAsync(new Danger
        {
            Name = "Шум", Category = "Физические",
            Consequences = { new Consequence { Value = "Тугоухость", Factor = 2 }, new Consequence { Value = "Тугоухость", Factor = 3 } },
            DangerFactors = { new DangerFactor { Value = "Станок" } },
            DangerSources = { new DangerSource { Value = "Двигатель" } },
            EstimateObjects = { new EstimateObject { Value = "Оператор" } },
            Exposures = { new Exposure { Value = "Постоянно", Factor = 3 } },
            Frequencies = { new Frequency { Value = "Часто", Factor = 4 } },
            Measures = { new Measure { Value = "Беруши" } }
        });

        // For each simple directory type, the check requires three things. Get by value must
        // return the entry, and an empty or unknown value must give null. GetValues must list the
        // given values regardless of order.
        void Check<T>(string value, params string[] values) where T : RiskManagement.Entities.Directory.Directory
        {
            var repository = provider.GetRequiredService<ISimpleDirectoryRepository<T>>();
            Assert.Equal(value, repository.Get(value).Value);
            Assert.Null(repository.Get(""));
            Assert.Null(repository.Get("нет такого"));
            Assert.Equal(values.OrderBy(o => o), repository.GetValues().OrderBy(o => o));
        }

        // The two consequences share the value Тугоухость with factors 2 and 3, yet it is listed
        // once, so GetValues is distinct by value.
        Check<Consequence>("Тугоухость", "Тугоухость");
        Check<DangerFactor>("Станок", "Станок");
        Check<DangerSource>("Двигатель", "Двигатель");
        Check<EstimateObject>("Оператор", "Оператор");
        Check<Exposure>("Постоянно", "Постоянно");
        Check<Frequency>("Часто", "Часто");
        // Measure also lists the two entries present in the migrated database.
        Check<Measure>("Беруши", "Беруши", "Применение средств индивидуальной защиты", "Применение дерматологических средств индивидуальной защиты");
    }

    [Fact]
    public async Task ProfStandardUnlinkRemovesDangerFromWorkplacesOfStoredCompanies()
    {
        var provider = Db.NewProvider();
        var dangers = provider.GetRequiredService<ISearchableRepository<Danger>>();
        var profStandards = provider.GetRequiredService<IExtendedDirectoryRepository<ProfStandardCode>>();
        var companies = provider.GetRequiredService<ISearchableRepository<Company>>();
        var service = provider.GetRequiredService<IDirectoryChangeService>();
        await dangers.SaveAsync(new Danger { Name = "Шум", Category = "Физические" });
        await dangers.SaveAsync(new Danger { Name = "Вибрация", Category = "Физические" });
        await profStandards.SaveAsync(new ProfStandardCode { Value = "40.001", Description = "Токарь" });
        await profStandards.SaveAsync(new ProfStandardCode { Value = "40.002", Description = "Слесарь" });
        var noise = dangers.Suggest("Шум").Single();
        var vibration = dangers.Suggest("Вибрация").Single();
        var turner = profStandards.Get("40.001");

        // Wrappers are built anew for each workplace, so no two workplaces share a wrapper
        // instance.
        DangerWrapper[] Wrap() => new[] { new DangerWrapper { Id = noise.Id, Name = noise.Name }, new DangerWrapper { Id = vibration.Id, Name = vibration.Name } };
        Workplace NewWorkplace(string name, string code) =>
            new() { Name = name, Code = code, ProfStandardCode = profStandards.Get(code), Dangers = Wrap().ToList() };
        foreach (var name in new[] { "ООО Ромашка", "ООО Лютик" })
        {
            await companies.SaveAsync(new Company
            {
                Name = name, ShortName = name,
                Departments = { new Department { Name = "Цех", Workplaces = { NewWorkplace("Токарь", "40.001"), NewWorkplace("Слесарь", "40.002") } } }
            });
        }

        Assert.True(service.HasLinkedWorkplaces(noise, turner));
        // A code with an unknown id has no linked workplaces.
        Assert.False(service.HasLinkedWorkplaces(noise, new ProfStandardCode { Id = 999 }));

        // Tracking only records the unlink; workplaces keep the danger until CommitAsync writes
        // the change.
        service.TrackProfStandardUnlink(noise, turner);
        Assert.True(service.HasLinkedWorkplaces(noise, turner));
        await service.CommitAsync();

        // After the commit, every Токарь workplace (code 40.001) in both companies has lost Шум.
        // The Слесарь workplaces (code 40.002) keep both dangers, as the four sorted entries show.
        Assert.False(service.HasLinkedWorkplaces(noise, turner));
        var workplaces = companies.GetAll().SelectMany(o => o.Departments).SelectMany(o => o.Workplaces)
            .Select(o => o.Name + ":" + string.Join(",", o.Dangers.Select(p => p.Name)));
        Assert.Equal(new[] { "Слесарь:Шум,Вибрация", "Слесарь:Шум,Вибрация", "Токарь:Вибрация", "Токарь:Вибрация" }, workplaces.OrderBy(o => o));
    }
}
