using System;
using System.Linq.Expressions;
using Worm.ExpressionVisitors;

namespace Worm {
	/// <summary>The adapter of one DbObject type (one instance per type: DbObject&lt;T&gt;.Adapter).</summary>
	public class TableAdapter<T> : TableAdapter where T : DbObject<T>, new() {
		internal static readonly TableAdapter<T> Instance = new TableAdapter<T>();

		private TableAdapter() : base(typeof(T)) { }

		public override IDbObject CreateObject() => new T();
		public override IDbSet CreateSet() => new DbSet<T>();

		/// <summary>The object with the id (from the cache unless bypassed), or null.</summary>
		public T GetObject(int id, bool bypassCache) {
			if (!bypassCache && IsCached && Cache.TryGet(id, out IDbObject cached))
				return (T)cached;
			T obj = new DbObjectSelector<T>(false).WhereId(id).Get();
			if (obj != null && IsCached)
				Cache.Add(obj);
			return obj;
		}

		internal override IDbObject GetObjectById(int id, bool bypassCache) => GetObject(id, bypassCache);

		public FieldDef GetFieldDef<TValue>(Expression<Func<T, TValue>> member) {
			return SqlWhereBuilder.GetFieldDef(this, member);
		}

		public string GetDbFieldName<TValue>(Expression<Func<T, TValue>> member) => GetFieldDef(member).DbName;
	}
}
