using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Worm {
	/// <summary>A query of objects of one type, not yet run; every method returns a new query.</summary>
	public interface IDbObjectCommand<T> : IDbObjectCommand, IEnumerable<T> {
		IDbObjectCommand<T> Where(Expression<Func<T, bool>> predicate);
		IDbObjectCommand<T> OnLoad(Action<T> action);
		IDbObjectCommand<T> OrderBy<TKey>(Expression<Func<T, TKey>> key);
		IDbObjectCommand<T> OrderByDesc<TKey>(Expression<Func<T, TKey>> key);
		IDbObjectCommand<T> Top(int count);
		T GetOrCreate();
		bool? IsMatch(T obj);
		new DbSet<T> Load();
		T Get();
		TValue GetScalar<TValue>(string expression);
		List<TValue> GetVector<TValue>(string expression);
		Result Delete();
	}
}
