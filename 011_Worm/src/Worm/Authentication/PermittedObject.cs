using System;
using System.Linq.Expressions;

namespace Worm.Authentication {
	/// <summary>An authorized object whose lists are read only by users with Read rights to its class.</summary>
	public abstract class PermittedObject<T> : AuthorizedObject<T> where T : PermittedObject<T>, new() {
		/// <summary>The objects matching the condition (all when null), or none without Read rights.</summary>
		public static DbSet<T> LoadAll(Expression<Func<T, bool>> predicate = null) {
			if (!CanAccess(typeof(T), AccessRights.Read))
				return new DbSet<T>();
			return predicate == null ? All().Load() : Where(predicate).Load();
		}
	}
}
