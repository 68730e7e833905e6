/*
 * Attaches an object graph to the context, marking each entity it reaches as added or modified,
 * unless an entity with the same type and Id is already tracked.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace RiskManagement.DataAccess.Sqlite.Repositories.Extensions {
	internal static class DbContextExtension {
		public static void TrackChanges(
			this DbContext context,
			object rootEntity) {
			context.ChangeTracker.TrackGraph(rootEntity, o => {
				if (context.ChangeTracker.Entries().Any(p => {
					if (p.Entity.GetType() != o.Entry.Entity.GetType()) {
						return false;
					}

					var id = GetPropertyValue(p.Entity, "Id");

					// The cast requires Id to be a boxed ulong, and an Id of zero never counts as
					// a match.
					return id != null && (ulong)id != 0 && id.Equals(GetPropertyValue(o.Entry.Entity, "Id"));
				})) {
					// The state stays untouched, so TrackGraph does not walk this entity's
					// navigations.
					return;
				}

				o.Entry.State = o.Entry.IsKeySet
					? EntityState.Modified
					: EntityState.Added;
			});
		}

		private static object? GetPropertyValue(
			object @object,
			string propertyName) {

			return @object?.GetType().GetProperty(propertyName)?.GetValue(@object, null);
		}
	}
}
