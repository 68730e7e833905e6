/*
 * Reads and saves ProfStandardCode records, opening a fresh context from the factory in every call
 * and disposing it before returning. SaveAsync runs inside one transaction. In edit mode it loads
 * the stored record, strips its danger links and persists that removal. It then rebuilds the links
 * through AddLinksAsync and copies Value and Description. In insert mode the incoming object
 * itself is added and linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using RiskManagement.DataAccess.Interfaces;
using RiskManagement.DataAccess.Interfaces.Repositories;
using RiskManagement.DataAccess.Sqlite.Repositories.Extensions;
using RiskManagement.Entities.Directory;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Directory;

internal class ProfStandardRepository : IExtendedDirectoryRepository<ProfStandardCode>
{
	private readonly IAppDbContextFactory _contextFactory;
		
	public ProfStandardRepository(IAppDbContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public ProfStandardCode Get(string sample)
	{
		using var context = _contextFactory.Create();
		// A null, empty or whitespace sample returns null without a query; otherwise the first
		// code whose Value matches exactly is loaded through BuildDeepQuery.
		return string.IsNullOrWhiteSpace(sample)
			? default
			: context.ProfStandardCodes.BuildDeepQuery().FirstOrDefault(o => o.Value == sample);
	}

	public IReadOnlyCollection<string> GetValues()
	{
		using var context = _contextFactory.Create();
		// ToString runs in memory after AsEnumerable, so every row is loaded and Distinct removes
		// duplicate strings client-side.
		return context.ProfStandardCodes.AsNoTracking().AsEnumerable().Select(o => o.ToString()).Distinct().ToArray();
	}
		
	public IReadOnlyCollection<ProfStandardCode> GetAll(Predicate<ProfStandardCode> predicate = null)
	{
		using (var context = _contextFactory.Create())
			return context.ProfStandardCodes.AsNoTracking().ToArray().Where(o => predicate?.Invoke(o) ?? true).ToArray();
	}

	public async Task<ProfStandardCode> GetAsync(ulong id)
	{
		using (var context = _contextFactory.Create())
			return await context.ProfStandardCodes.FindAsync(id);
	}

	public async Task SaveAsync(ProfStandardCode profStandard)
	{
		await using Context context = (Context)_contextFactory.Create();
		await using IDbContextTransaction transaction = await context.Database.BeginTransactionAsync();

		try
		{
			ProfStandardCode storedProfStandard;
				
			// Edit mode
			if (profStandard.Id > 0)
			{
				// Load stored profStandard
				storedProfStandard = await context.ProfStandardCodes.BuildDeepQuery().FirstOrDefaultAsync(o => o.Id == profStandard.Id);

				// A missing stored record ends the call without a commit, so disposing the
				// transaction discards it.
				if (storedProfStandard == null)
					return;

				// Remove all dependent links from stored profStandard
				ClearLinks(storedProfStandard);
					
				// Persisting the removed links, clearing the tracker, then attaching the stored
				// record as unchanged lets the rebuilt links and copied values below be saved as
				// new changes.
				await context.SaveChangesAsync();
				context.ChangeTracker.Clear();
				context.Attach(storedProfStandard);
			}
			else
			{
				// Save ProfStandard without links
				var entityEntry = context.Entry(profStandard);
				// Only this root entry is marked Added; here stored and modified are the same
				// instance.
				entityEntry.State = EntityState.Added;
				storedProfStandard = entityEntry.Entity;
			}
				
			// Add all dependent links to stored profStandard
			await AddLinksAsync(context, storedProfStandard, profStandard);

			storedProfStandard.Value = profStandard.Value;
			storedProfStandard.Description = profStandard.Description;

			await context.SaveChangesAsync();

			await transaction.CommitAsync();
		}
		catch
		{
			// Any failure rolls back every save made in this call, including a danger id with no
			// stored row, and then rethrows.
			await transaction.RollbackAsync();
			throw;
		}
	}
		
	/// <summary>
	/// Deletion always throws.
	/// </summary>
	public Task DeleteAsync(ProfStandardCode entity) => throw new NotSupportedException();
		
	public IReadOnlyCollection<ProfStandardCode> GetAllDeep(Predicate<ProfStandardCode> predicate = null)
	{
		using var context = _contextFactory.Create();
		return context.ProfStandardCodes.BuildDeepQuery().AsNoTracking().ToArray().Where(o => predicate?.Invoke(o) ?? true).ToArray();
	}
		
	public ProfStandardCode Get(Func<ProfStandardCode, bool> predicate)
	{
		using var context = _contextFactory.Create();
		// A Func rather than an expression makes FirstOrDefault test rows in memory as they stream
		// in, stopping at the first match.
		return context.ProfStandardCodes.FirstOrDefault(predicate);
	}

	#region AddLinks
		
	/// <summary>
	/// Loads each danger of the modified object by id and links it to the stored record on both
	/// sides. Removing before adding keeps the danger from listing the record twice. The ToArray
	/// snapshot allows additions in insert mode, where the loop walks the same collection.
	/// </summary>
	private async Task AddLinksAsync(Context context, ProfStandardCode storedProfStandard, ProfStandardCode modifiedProfStandard)
	{
		foreach(var item in modifiedProfStandard.Dangers.ToArray())
		{
			// Load stored danger
			var storedDanger = await context.Dangers.BuildDeepQuery().FirstOrDefaultAsync(o => o.Id == item.Id);
					
			// Remove circular references from stored danger
			storedDanger.ProfStandardCodes.Remove(storedProfStandard);
			
			// Add danger to stored profStandard
			storedProfStandard.Dangers.Add(storedDanger);
		
			// Add profStandard to stored danger
			storedDanger.ProfStandardCodes.Add(storedProfStandard);
		}
	}
		
	#endregion AddLinks
		
	#region ClearLinks
		
	/// <summary>
	/// Unlinks every danger from both sides; the snapshot is needed because the loop removes from
	/// the collection it walks.
	/// </summary>
	private void ClearLinks(ProfStandardCode profStandard)
	{
		foreach (var danger in profStandard.Dangers.ToArray())
		{
			profStandard.Dangers.Remove(danger);
			danger.ProfStandardCodes.Remove(profStandard);
		}
	}
		
	#endregion ClearLinks
}
