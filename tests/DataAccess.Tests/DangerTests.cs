/*
 * Exercises the danger repository end to end on a fresh copy of the migrated database. It saves a
 * danger with every kind of linked directory entry and reuses those stored entries in a second
 * danger. It then edits the links, name and archive flag, and reads the results back through
 * GetAll, filters and Suggest. Each repository instance keeps its own cache, so dangers saved
 * through another scope appear only after Invalidate.
 */
using Microsoft.Extensions.DependencyInjection;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.Entities.Directory;
using Xunit;

namespace DataAccess.Tests;

public class DangerTests
{
    /// <summary>
    /// Flattens every link collection into one comparable string: each collection is sorted and
    /// comma-joined, and the collections are separated by |. Weighted entries appear as
    /// value:factor, and danger factors appear as value&lt;sources joined by +. Sorting makes the
    /// result independent of load order, and an empty collection leaves an empty slot, e.g. || when
    /// DangerSources is empty.
    /// </summary>
    private static string Links(Danger o) => string.Join("|",
        string.Join(",", o.ProfStandardCodes.Select(p => p.Value).OrderBy(p => p)),
        string.Join(",", o.Consequences.Select(p => $"{p.Value}:{p.Factor}").OrderBy(p => p)),
        string.Join(",", o.DangerFactors.Select(p => $"{p.Value}<{string.Join("+", p.DangerSources.Select(s => s.Value).OrderBy(s => s))}").OrderBy(p => p)),
        string.Join(",", o.DangerSources.Select(p => p.Value).OrderBy(p => p)),
        string.Join(",", o.EstimateObjects.Select(p => p.Value).OrderBy(p => p)),
        string.Join(",", o.Exposures.Select(p => $"{p.Value}:{p.Factor}").OrderBy(p => p)),
        string.Join(",", o.Frequencies.Select(p => $"{p.Value}:{p.Factor}").OrderBy(p => p)),
        string.Join(",", o.Measures.Select(p => p.Value).OrderBy(p => p)));

    [Fact]
    public async Task DangerIsSavedWithAllLinksEditedAndFoundThroughCache()
    {
        var provider = Db.NewProvider();
        var repository = provider.GetRequiredService<ISearchableRepository<Danger>>();
        // The measure comes from the directory and already exists in the migrated database, so the
        // danger mixes a stored measure with a new one.
        var sharedMeasure = provider.GetRequiredService<ISimpleDirectoryRepository<Measure>>().Get("Применение средств индивидуальной защиты");

        var noise = new Danger
        {
            Name = "Шум", Category = "Физические",
            ProfStandardCodes = { new ProfStandardCode { Value = "40.001", Description = "Токарь" } },
            Consequences = { new Consequence { Value = "Тугоухость", Factor = 2 } },
            DangerFactors = { new DangerFactor { Value = "Станок" } },
            DangerSources = { new DangerSource { Value = "Двигатель" } },
            EstimateObjects = { new EstimateObject { Value = "Оператор" } },
            Exposures = { new Exposure { Value = "Постоянно", Factor = 3 } },
            Frequencies = { new Frequency { Value = "Часто", Factor = 4 } },
            Measures = { sharedMeasure, new Measure { Value = "Беруши", Periodicity = "Ежедневно", Responsible = "Мастер" } }
        };
        await repository.SaveAsync(noise);
        var saved = await repository.GetAsync(noise.Id);
        // Станок< has nothing after < because the new factor was saved without sources. Values
        // within each slot are alphabetical, so Беруши precedes the stored measure.
        Assert.Equal("40.001|Тугоухость:2|Станок<|Двигатель|Оператор|Постоянно:3|Часто:4|Беруши,Применение средств индивидуальной защиты", Links(saved));

        // новая опасность со ссылками на уже сохраненные элементы (как их отдают справочники) и фактором с источником
        T Get<T>(string value) => provider.GetRequiredService<ISimpleDirectoryRepository<T>>().Get(value);
        var engine = Get<DangerSource>("Двигатель");
        // The links reuse stored entries as the directories return them, so only the factor
        // Перфоратор is new, and it carries the already stored source Двигатель.
        var vibration = new Danger
        {
            Name = "Вибрация", Category = "Физические",
            ProfStandardCodes = { provider.GetRequiredService<IExtendedDirectoryRepository<ProfStandardCode>>().Get("40.001") },
            Consequences = { Get<Consequence>("Тугоухость") },
            DangerFactors = { new DangerFactor { Value = "Перфоратор", DangerSources = { engine } } },
            DangerSources = { engine },
            EstimateObjects = { Get<EstimateObject>("Оператор") },
            Exposures = { Get<Exposure>("Постоянно") },
            Frequencies = { Get<Frequency>("Часто") },
            Measures = { sharedMeasure }
        };
        await repository.SaveAsync(vibration);

        // правка: ссылки заменяются, имя и архивность меняются
        var edited = await repository.GetAsync(noise.Id);
        edited.Name = "Шум производственный";
        edited.IsArchived = true;
        edited.Consequences.Clear();
        edited.Consequences.Add(new Consequence { Value = "Стресс", Factor = 1 });
        // Removing by value drops only the new measure; the shared measure stays linked.
        edited.Measures.Remove(edited.Measures.Single(o => o.Value == "Беруши"));
        edited.DangerSources.Clear();
        await repository.SaveAsync(edited);

        var all = repository.GetAll();
        // Вибрация comes first although it was saved second, so GetAll does not return dangers in
        // save order.
        Assert.Equal(new[] { "Вибрация", "Шум производственный" }, all.Select(o => o.Name));
        // Clearing the danger's own sources leaves the factor Станок with its empty source list,
        // and the consequences now hold only Стресс:1.
        Assert.Equal("40.001|Стресс:1|Станок<||Оператор|Постоянно:3|Часто:4|Применение средств индивидуальной защиты", Links(all.Last()));
        Assert.True(all.Last().IsArchived);
        // The second danger still has Тугоухость:2 and the shared measure, so editing the first
        // danger removed links only, not shared entries.
        Assert.Equal("40.001|Тугоухость:2|Перфоратор<Двигатель|Двигатель|Оператор|Постоянно:3|Часто:4|Применение средств индивидуальной защиты", Links(all.First()));

        Assert.Equal("Вибрация", Assert.Single(repository.GetAll(o => !o.IsArchived)).Name);
        // Suggest matches ШУМ against Шум производственный regardless of case, and it includes
        // archived dangers unless a filter excludes them, as the next line shows.
        Assert.Equal("Шум производственный", Assert.Single(repository.Suggest("ШУМ")).Name);
        Assert.Empty(repository.Suggest("шум", o => !o.IsArchived));

        // кэш: опасность, сохраненная через другой экземпляр репозитория, видна только после Invalidate
        var other = provider.CreateScope().ServiceProvider.GetRequiredService<ISearchableRepository<Danger>>();
        await other.SaveAsync(new Danger { Name = "Освещенность", Category = "Физические" });
        // The other instance counts Вибрация plus its own new danger.
        Assert.Equal(2, other.GetAll(o => !o.IsArchived).Count);
        // The first repository still answers from its cache and sees two dangers.
        Assert.Equal(2, repository.GetAll().Count);
        Assert.Empty(repository.Suggest("Освещ"));
        // Invalidate drops the cache, so the next reads load all three dangers from the database.
        repository.Invalidate();
        Assert.Single(repository.Suggest("Освещ"));
        Assert.Equal(3, repository.GetAll().Count);
        Assert.Equal("Вибрация", (await repository.GetAsync(vibration.Id)).Name);
    }
}
