/*
 * Persists Danger directory entries and serves reads from an in-memory list that is filled once
 * from the query built by BuildDeepQuery. GetAll and Suggest load that list under a lock when it
 * is empty, then call themselves again so filtering runs on the filled list. GetAsync reads from
 * the list when it is filled and queries the database otherwise. SaveAsync runs in one
 * transaction: for an existing danger it loads the stored graph, strips its links, saves, clears
 * the change tracker and reattaches it, then rebuilds links from the incoming object and empties
 * the list so the next read reloads it.
 */
using Microsoft.EntityFrameworkCore;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite.Repositories.Extensions;
using RiskManagement.Entities.Directory;
using RiskManagement.Utils;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory;

internal class DangerRepository : ISearchableRepository<Danger>
{
    /// <summary>
    /// An empty list means "not loaded"; if the table has no rows it stays empty, so every read
    /// goes back to the database. The 1000 is only the initial capacity.
    /// </summary>
    private readonly List<Danger> _dangersCache;
    private readonly IAppDbContextFactory _contextFactory;
    /// <summary>
    /// Static, so cache loading is serialized across every instance of the repository, not only
    /// within this one.
    /// </summary>
    private static readonly object _lock = new();

    public DangerRepository(IAppDbContextFactory contextFactory)
    {
        _contextFactory = contextFactory;
        _dangersCache = new List<Danger>(1000);
    }

    /// <summary>
    /// A null predicate lets every element through, because the null-conditional call yields null
    /// and falls back to true. The result is a new array, so later changes to the list do not show
    /// in it.
    /// </summary>
    public IReadOnlyCollection<Danger> GetAll(Predicate<Danger>? predicate = null)
    {
        if(_dangersCache.Any())
        {
            return _dangersCache.Where(o => predicate?.Invoke(o) ?? true).ToArray();
        }

        // The list is checked again inside the lock because another thread may have filled it
        // while this one waited; loading again would append a second copy of every entry.
        lock(_lock)
        {
            if(_dangersCache.Any())
            {
                return _dangersCache.Where(o => predicate?.Invoke(o) ?? true).ToArray();
            }

            using var context = _contextFactory.Create();
            _dangersCache.AddRange(context.Dangers.BuildDeepQuery());
            // Returning here when nothing was loaded stops the recursive call below from looping
            // forever on an empty table.
            if(_dangersCache.Any() is false)
            {
                return Array.Empty<Danger>();
            }
        }

        // The list is filled at this point, so the recursive call takes the filtering branch at
        // the top.
        return GetAll(predicate);
    }

    /// <summary>
    /// When the list is filled, an id that is not in it returns null without querying the database.
    /// </summary>
    public async Task<Danger?> GetAsync(ulong id)
    {
        if(_dangersCache.Any())
        {
            return _dangersCache.FirstOrDefault(o => o.Id == id);
        }

        using var context = _contextFactory.Create();
        // The entity is not tracked because the context is disposed as soon as the query
        // completes.
        return await context.Dangers
            .AsNoTracking()
            .BuildDeepQuery()
            .FirstOrDefaultAsync(o => o.Id == id);
    }

    public async Task SaveAsync(Danger danger)
    {
        // The cast is needed because AddLinksAsync takes the concrete Context type.
        var context = (Context)_contextFactory.Create();
        await using var __ = context.ConfigureAwait(false);

        // Both SaveChangesAsync calls, the one that removes links and the one that writes the new
        // state, commit together or roll back together.
        var transaction = await context.Database.BeginTransactionAsync();
        await using var _ = transaction.ConfigureAwait(false);

        try
        {
            Danger storedEntity;

            // Проверка наличия объекта в бд
            // Какой метод определения состояния не задействуй - не верно срабатывает
            // Если сохраняемое состояние существует в бд
            if(danger.Id > 0)
            {
                // Получение сохраняемого объекта вместе со всеми ссылками
                storedEntity = await context.Dangers
                    .BuildDeepQuery()
                    .FirstOrDefaultAsync(o => o.Id == danger.Id)
                    .ConfigureAwait(false);

                // Удаление прошлых ссылок
                ClearLinks(storedEntity);
                // При обновлении деталей объекта необходимо сохранить, иначе появятся коллизии
                await context.SaveChangesAsync();
                // В контексте все еще хранится объект stored, использующийся в деталях, при попытке сохранения случается коллизия, очищаем контекст
                context.ChangeTracker.Clear();

                // Подключаем объект к контексту для дальнейшей оптимизированной работы
                context.Attach(storedEntity);
            }
            else
            {
                // Если объекта не существует - добавление объекта, как нового
                var entityEntry = context.Entry(danger);
                // This marks only the danger itself as Added. Its linked items are then resolved
                // one by one in AddLinksAsync, where storedDanger and modifiedDanger are the same
                // instance.
                entityEntry.State = EntityState.Added;
                storedEntity = entityEntry.Entity;
            }

            // For a new danger, adding into storedDanger's collections also grows modifiedDanger's
            // collections. AddLinksAsync therefore iterates over ToArray snapshots.
            await AddLinksAsync(context, storedEntity, danger);

            // Name and IsArchived are the only scalar fields of the danger copied from the
            // incoming object.
            storedEntity.Name = danger.Name;
            storedEntity.IsArchived = danger.IsArchived;
            await context.SaveChangesAsync();

            // The cache is emptied only after a successful commit. On failure the catch runs
            // instead, and the cached list is kept.
            await transaction.CommitAsync();
            Invalidate();
        }
        catch
        {
            // The rollback completes before the original exception is rethrown with its stack
            // intact.
            await transaction.RollbackAsync().ConfigureAwait(false);
            throw;
        }
    }

    public Task DeleteAsync(Danger entity)
    {
        // Deletion is rejected for every danger.
        throw new NotSupportedException();
    }

    /// <summary>
    /// After this call, GetAll and Suggest reload from the database, and GetAsync queries it
    /// directly.
    /// </summary>
    public void Invalidate()
    {
        _dangersCache.Clear();
    }

    /// <summary>
    /// A null or whitespace input disables the name filter. Otherwise the match is a
    /// case-insensitive substring, so "fall" matches "Falling objects". A null predicate accepts
    /// everything.
    /// </summary>
    public IReadOnlyCollection<Danger> Suggest(string? input = null, Predicate<Danger>? predicate = null)
    {
        if(_dangersCache.Any())
        {
            // Фильтруем, если кеш не пустой
            return _dangersCache
                .Where(o => string.IsNullOrWhiteSpace(input) || o.Name.Contains(input, StringComparison.OrdinalIgnoreCase))
                .Where(o => predicate == null || predicate.Invoke(o))
                .ToArray();
        }

        lock(_lock)
        {
            if(_dangersCache.Any())
            {
                // Фильтруем, если кеш не пустой
                return _dangersCache
                    .Where(o => string.IsNullOrWhiteSpace(input) || o.Name.Contains(input, StringComparison.OrdinalIgnoreCase))
                    .Where(o => predicate == null || predicate.Invoke(o))
                    .ToArray();
            }

            // Строим кэш, если пустой
            using var context = _contextFactory.Create();
            Invalidate();
            _dangersCache.AddRange(context.Dangers.BuildDeepQuery());
            if(_dangersCache.Any() is false)
            {
                return Array.Empty<Danger>();
            }
        }

        // This call runs on the freshly filled list and takes the filtering branch.
        return Suggest(input, predicate);
    }

    /// <summary>
    /// Each linked item is resolved to a tracked entity: a positive Id is looked up with Find, and
    /// Id 0 is added as a new entity. Its fields are then copied from the incoming item, and the
    /// link is recorded on both sides of the many-to-many relation.
    /// </summary>
    private async Task AddLinksAsync(Context context, Danger storedDanger, Danger modifiedDanger)
    {
        foreach(var item in modifiedDanger.ProfStandardCodes.ToArray())
        {
            var stored = item.Id > 0
                ? await context.ProfStandardCodes.FindAsync(item.Id).ConfigureAwait(false)
                : (await context.AddAsync(item).ConfigureAwait(false)).Entity;

            // Consequences, Exposures and Frequencies also copy Factor, and Measures also copy
            // Periodicity and Responsible. The remaining link types copy only Value, and
            // ProfStandardCodes also copy Description.
            stored!.Value = item.Value;
            stored.Description = item.Description;

            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.ProfStandardCodes.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        foreach(var item in modifiedDanger.Consequences.ToArray())
        {
            var stored = item.Id > 0
                ? await context.Consequences.FindAsync(item.Id).ConfigureAwait(false)
                : (await context.AddAsync(item).ConfigureAwait(false)).Entity;

            stored!.Value = item.Value;
            stored.Factor = item.Factor;

            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.Consequences.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        foreach(var item in modifiedDanger.DangerFactors.ToArray())
        {
            // Новый фактор добавляется без графа объектов: его источники (из кэша, со ссылками на опасности) берутся ниже
            var stored = item.Id > 0
                ? await context.DangerFactors.FindAsync(item.Id)
                : context.Add(new DangerFactor { Value = item.Value }).Entity;

            stored!.Value = item.Value;
            // Обновление списка из существующих (новый источник опасности добавляется вместе с фактором)
            stored.DangerSources.AddRange(item.DangerSources.Select(o => o.Id > 0 ? context.DangerSources.Find(o.Id)! : o));
            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.DangerFactors.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        // Same resolve, copy and link steps as above, for DangerSources directly linked to the
        // danger.
        foreach(var item in modifiedDanger.DangerSources.ToArray())
        {
            var stored = item.Id > 0
                ? await context.DangerSources.FindAsync(item.Id)
                : (await context.AddAsync(item)).Entity;

            stored!.Value = item.Value;
            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.DangerSources.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        // Same steps for EstimateObjects; only Value is copied.
        foreach(var item in modifiedDanger.EstimateObjects.ToArray())
        {
            var stored = item.Id > 0
                ? await context.EstimateObjects.FindAsync(item.Id)
                : (await context.AddAsync(item)).Entity;

            stored!.Value = item.Value;
            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.EstimateObjects.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        foreach(var item in modifiedDanger.Exposures.ToArray())
        {
            var stored = item.Id > 0
                ? await context.Exposures.FindAsync(item.Id).ConfigureAwait(false)
                : (await context.AddAsync(item)).Entity;

            stored!.Value = item.Value;
            stored.Factor = item.Factor;

            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.Exposures.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        foreach(var item in modifiedDanger.Frequencies.ToArray())
        {
            var stored = item.Id > 0
                ? await context.Frequencies.FindAsync(item.Id)
                : (await context.AddAsync(item)).Entity;

            stored!.Value = item.Value;
            stored.Factor = item.Factor;
            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.Frequencies.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }

        // Measures copy three fields before linking.
        foreach(var item in modifiedDanger.Measures.ToArray())
        {
            var stored = item.Id > 0
                ? await context.Measures.FindAsync(item.Id)
                : (await context.AddAsync(item)).Entity;

            stored!.Value = item.Value;
            stored.Periodicity = item.Periodicity;
            stored.Responsible = item.Responsible;
            // Удаление удаленных связей
            stored.Dangers.Remove(storedDanger);
            // Изменение связанных связей
            storedDanger.Measures.Add(stored);
            // Создание связей
            stored.Dangers.Add(storedDanger);
        }
    }

    /// <summary>
    /// Each link is removed from both sides so the change tracker sees the join rows as deleted.
    /// The ToArray snapshots are needed because removing from a list while enumerating it throws.
    /// </summary>
    private void ClearLinks(Danger danger)
    {
        foreach(var item in danger.ProfStandardCodes.ToArray())
        {
            danger.ProfStandardCodes.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.Consequences.ToArray())
        {
            danger.Consequences.Remove(item);
            item.Dangers.Remove(danger);
        }

        // A factor's links to its sources are cleared too, so the factor–source relation is fully
        // replaced by the incoming data on save.
        foreach(var item in danger.DangerFactors.ToArray())
        {
            foreach(var itemInner in item.DangerSources.ToArray())
            {
                item.DangerSources.Remove(itemInner);
                itemInner.DangerFactors.Remove(item);
            }

            danger.DangerFactors.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.DangerSources.ToArray())
        {
            danger.DangerSources.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.EstimateObjects.ToArray())
        {
            danger.EstimateObjects.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.Exposures.ToArray())
        {
            danger.Exposures.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.Frequencies.ToArray())
        {
            danger.Frequencies.Remove(item);
            item.Dangers.Remove(danger);
        }

        foreach(var item in danger.Measures.ToArray())
        {
            danger.Measures.Remove(item);
            item.Dangers.Remove(danger);
        }
    }
}
