using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Worm.Provider;

namespace Worm {
	/// <summary>A mapped class T: its adapter, provider and queries.</summary>
	public abstract class DbObject<T> : DbObject where T : DbObject<T>, new() {
		public static TableAdapter<T> Adapter => TableAdapter<T>.Instance;

		public static DbProvider Provider {
			get => Adapter.Provider;
			set => Adapter.Provider = value;
		}

		public override TableAdapter GetAdapter() => Adapter;

		/// <summary>The object with the id, or null (also for a null id).</summary>
		public static T Get(int? id) => id.HasValue ? Adapter.GetObject(id.Value, false) : null;

		public static T Get(Expression<Func<T, bool>> predicate) => Where(predicate).Get();

		/// <summary>The object with the id, or a new object when there is none.</summary>
		public static T GetOrCreate(int? id) => Get(id) ?? new T();

		/// <summary>The object with the id, kept in the adapter's cache after the first read.</summary>
		public static T GetCached(int id) {
			if (Adapter.Cache.TryGet(id, out IDbObject cached))
				return (T)cached;
			T obj = Adapter.GetObject(id, true);
			if (obj != null)
				Adapter.Cache.Add(obj);
			return obj;
		}

		public static DbObjectSelector<T> All() => new DbObjectSelector<T>(true);

		/// <summary>A query that finds nothing.</summary>
		public static DbObjectSelector<T> None() => All().Where("1=0");

		public static DbObjectSelector<T> Where(Expression<Func<T, bool>> predicate) => All().Where(predicate);

		public static DbObjectSelector<T> Where(string sqlCondition) => All().Where(sqlCondition);

		public static DbObjectSelector<T> WhereIn<TValue>(Expression<Func<T, TValue>> member, IEnumerable<TValue> values) => All().WhereIn(member, values);
	}
}
