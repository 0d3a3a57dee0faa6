using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Worm.Core;
using Worm.ExpressionVisitors;

namespace Worm {
	/// <summary>
	/// A query of T: conditions joined by AND (or OR after Or()), order, row limit and load actions.
	/// The building methods change this query and return it (callers rely on that); SQL is built when
	/// the query runs, so values are read then. Selects keep to the adapter's Prefilter and, when the
	/// selector allows it, its Filter.
	/// </summary>
	public class DbObjectSelector<T> : IDbObjectCommand<T> where T : DbObject<T>, new() {
		private readonly bool _useFilter;
		private List<KeyValuePair<string, Func<SqlWhereBuilder, string>>> _conditions = new List<KeyValuePair<string, Func<SqlWhereBuilder, string>>>();
		private List<KeyValuePair<LambdaExpression, bool>> _orderBy = new List<KeyValuePair<LambdaExpression, bool>>();
		private List<Action<T>> _onLoad = new List<Action<T>>();
		private List<KeyValuePair<string, Func<T, bool>>> _tests = new List<KeyValuePair<string, Func<T, bool>>>();
		private string _nextOperator = " AND ";
		private int? _top;

		internal DbObjectSelector(bool useFilter) {
			_useFilter = useFilter;
		}

		public TableAdapter Adapter => DbObject<T>.Adapter;

		private DbObjectSelector<T> Change(Action<DbObjectSelector<T>> change) {
			change(this);
			return this;
		}

		/// <summary>A copy whose changes leave this query as it is.</summary>
		private DbObjectSelector<T> Copy() {
			var copy = (DbObjectSelector<T>)MemberwiseClone();
			copy._conditions = _conditions.ToList();
			copy._orderBy = _orderBy.ToList();
			copy._onLoad = _onLoad.ToList();
			copy._tests = _tests.ToList();
			return copy;
		}

		private DbObjectSelector<T> AddCondition(Func<SqlWhereBuilder, string> condition, Func<T, bool> test = null) {
			return Change(s => {
				s._conditions.Add(new KeyValuePair<string, Func<SqlWhereBuilder, string>>(s._nextOperator, condition));
				s._tests.Add(new KeyValuePair<string, Func<T, bool>>(s._nextOperator, test));
				s._nextOperator = " AND ";
			});
		}

		#region Building

		public DbObjectSelector<T> Where(Expression<Func<T, bool>> predicate) => AddCondition(b => b.Translate(predicate), predicate.Compile());

		/// <summary>An SQL condition given as text (kept as the caller wrote it).</summary>
		public DbObjectSelector<T> Where(string sqlCondition) => AddCondition(b => sqlCondition);

		public DbObjectSelector<T> WhereIn<TValue>(Expression<Func<T, TValue>> member, IEnumerable<TValue> values) =>
			AddCondition(b => b.In(member, values), o => values.Contains(member.Compile()(o)));

		internal DbObjectSelector<T> WhereId(int id) => AddCondition(b => b.Column((Expression<Func<T, int>>)(o => o.Id)) + " = " + b.Parameter(id, typeof(int)));

		/// <summary>The next condition is joined with AND (the default).</summary>
		public DbObjectSelector<T> And() => Change(s => s._nextOperator = " AND ");

		/// <summary>The next condition is joined with OR to all before it.</summary>
		public DbObjectSelector<T> Or() => Change(s => s._nextOperator = " OR ");

		public DbObjectSelector<T> OrderBy<TKey>(Expression<Func<T, TKey>> key) => Change(s => s._orderBy.Add(new KeyValuePair<LambdaExpression, bool>(key, false)));
		public DbObjectSelector<T> OrderByDesc<TKey>(Expression<Func<T, TKey>> key) => Change(s => s._orderBy.Add(new KeyValuePair<LambdaExpression, bool>(key, true)));
		/// <summary>Orders by the mapped field of that column (or member) name.</summary>
		public DbObjectSelector<T> OrderBy(string fieldName) {
			FieldDef field = Adapter.GetFieldDefByDbName(fieldName) ?? Adapter.GetFieldDefByClrName(fieldName)
				?? throw new WormException("Klasa " + typeof(T).Name + " nie ma pola " + fieldName);
			ParameterExpression row = Expression.Parameter(typeof(T), "o");
			return Change(s => s._orderBy.Add(new KeyValuePair<LambdaExpression, bool>(Expression.Lambda(Expression.MakeMemberAccess(row, field.Member), row), false)));
		}

		public DbObjectSelector<T> Top(int count) => Change(s => s._top = count);

		/// <summary>An action run on every object this query loads.</summary>
		public DbObjectSelector<T> OnLoad(Action<T> action) => Change(s => s._onLoad.Add(action));

		private string BuildWhere(SqlWhereBuilder builder, bool useFilter) {
			var parts = new List<string> { Adapter.Prefilter };
			if (useFilter && !string.IsNullOrEmpty(Adapter.Filter))
				parts.Add(Adapter.Filter);
			string where = null;
			foreach (var condition in _conditions) {
				string sql = condition.Value(builder);
				where = where == null ? sql : "(" + where + ")" + condition.Key + "(" + sql + ")";
			}
			if (where != null)
				parts.Add(where);
			return string.Join(" AND ", parts.Select(p => "(" + p + ")"));
		}

		private string BuildOrderBy() {
			return string.Join(", ", _orderBy.Select(o => new SqlWhereBuilder(Adapter, null).Column(o.Key) + (o.Value ? " DESC" : "")));
		}

		/// <summary>This query's condition with the values written in (for SQL that callers keep as text).</summary>
		public string WhereTextWithValues => BuildWhere(new SqlWhereBuilder(Adapter, null) { InlineValues = true }, false);

		#endregion

		#region Running

		private string Select(string columns, List<KeyValuePair<string, TypedValue>> parameters, bool ordered) {
			string where = BuildWhere(new SqlWhereBuilder(Adapter, parameters), _useFilter);
			return Adapter.Provider.SelectQuery(Adapter, columns, where, ordered ? BuildOrderBy() : null, _top);
		}

		public DbSet<T> Load() {
			var parameters = new List<KeyValuePair<string, TypedValue>>();
			string query = Select("*", parameters, true);
			var set = new DbSet<T>(Adapter.Provider.Load<T>(Adapter, query, parameters)) { Command = Copy() };
			foreach (T obj in set)
				foreach (Action<T> action in _onLoad)
					action(obj);
			return set;
		}

		public T Get() => Copy().Top(1).Load().FirstOrDefault();

		public T GetOrCreate() => Get() ?? new T();

		/// <summary>Tests the object against the expression conditions joined by AND; null when an SQL text, OR or the table's (pre)filter takes part.</summary>
		public bool? IsMatch(T obj) {
			if (_tests.Any(t => t.Value == null || t.Key != " AND ") || Adapter.Prefilter != "1=1" || _useFilter && !string.IsNullOrEmpty(Adapter.Filter))
				return null;
			return _tests.All(t => t.Value(obj));
		}

		/// <summary>The first object, taken from the adapter's cache when its id is there.</summary>
		public T GetCachedOrGet() {
			int id = Copy().Top(1).GetScalar<int>(Adapter.Provider.ObjectName(Adapter.IdentityField.DbName));
			return id == DbObject.ZeroId ? null : DbObject<T>.GetCached(id);
		}

		public int Count() => GetScalar<int>("COUNT(*)");

		public bool Any() => Count() > 0;

		/// <summary>One value computed over the matching rows (an SQL expression: a column, SUM(...) ...).</summary>
		public TValue GetScalar<TValue>(string expression) {
			var parameters = new List<KeyValuePair<string, TypedValue>>();
			return ConvertValue<TValue>(Adapter.Provider.ExecuteScalar(Select(expression, parameters, _top.HasValue), parameters));
		}

		/// <summary>One value (an SQL expression) of every matching row.</summary>
		public List<TValue> GetVector<TValue>(string expression) {
			var parameters = new List<KeyValuePair<string, TypedValue>>();
			string query = Select(expression, parameters, true);
			var values = new List<TValue>();
			using (var connection = Adapter.Provider.GetConnection(null))
			using (var command = Adapter.Provider.CreateCommand(connection, query, parameters.Select(Adapter.Provider.CreateParameter)))
			using (var reader = command.ExecuteReader())
				while (reader.Read())
					values.Add(ConvertValue<TValue>(reader.GetValue(0)));
			return values;
		}

		public TValue GetScalar<TValue>(Expression<Func<T, TValue>> member) {
			return GetScalar<TValue>(new SqlWhereBuilder(Adapter, null).Column(member));
		}

		/// <summary>The greatest value of the member among the matching rows (the type's default when none matches).</summary>
		public TValue Max<TValue>(Expression<Func<T, TValue>> member) {
			return GetScalar<TValue>("MAX(" + new SqlWhereBuilder(Adapter, null).Column(member) + ")");
		}

		public List<TValue> GetVector<TValue>(Expression<Func<T, TValue>> member) {
			return GetVector<TValue>(new SqlWhereBuilder(Adapter, null).Column(member));
		}

		/// <summary>Deletes the matching rows in one statement (no object events run).</summary>
		public Result Delete() {
			var result = new Result();
			try {
				if (Adapter.IsReadOnly)
					return result.AddError(Adapter.TableName, "read only");
				var parameters = new List<KeyValuePair<string, TypedValue>>();
				string where = BuildWhere(new SqlWhereBuilder(Adapter, parameters), false);
				result.Data = Adapter.Provider.ExecuteNonQuery("DELETE FROM " + Adapter.Provider.ObjectName(Adapter.TableName) + " WHERE " + where, parameters);
				Adapter.Cache.Clear();
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		private static TValue ConvertValue<TValue>(object value) {
			if (value == null || value is DBNull)
				return default(TValue);
			Type target = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
			if (target.IsEnum)
				return (TValue)Enum.ToObject(target, value);
			if (target == typeof(TimeSpan))
				return (TValue)TimeSpanToLongConverter.Instance.FromDb(value);
			return (TValue)(target.IsInstanceOfType(value) ? value : Convert.ChangeType(value, target, CultureInfo.InvariantCulture));
		}

		public IEnumerator<T> GetEnumerator() => Load().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		IDbObjectCommand<T> IDbObjectCommand<T>.Where(Expression<Func<T, bool>> predicate) => Where(predicate);
		IDbObjectCommand<T> IDbObjectCommand<T>.OnLoad(Action<T> action) => OnLoad(action);
		IDbObjectCommand<T> IDbObjectCommand<T>.OrderBy<TKey>(Expression<Func<T, TKey>> key) => OrderBy(key);
		IDbObjectCommand<T> IDbObjectCommand<T>.OrderByDesc<TKey>(Expression<Func<T, TKey>> key) => OrderByDesc(key);
		IDbObjectCommand<T> IDbObjectCommand<T>.Top(int count) => Top(count);
		IDbSet IDbObjectCommand.Load() => Load();
		IEnumerable<IDbObject> IDbObjectCommand.AsEnumerable() => Load().Cast<IDbObject>();
		bool? IDbObjectCommand.IsMatch(object obj) => obj is T item ? IsMatch(item) : false;

		#endregion
	}
}
