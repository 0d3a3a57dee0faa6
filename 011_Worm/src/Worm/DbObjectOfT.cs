using System;
using System.Linq;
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

		/// <summary>The object itself: a form's object field of this type shows and chooses by it (the designer's Binding "This").</summary>
		public T This => (T)this;

		/// <summary>A copy of the mapped values, the id included (the same row).</summary>
		public T Clone() {
			T copy = CloneAsNew();
			copy.Id = Id;
			return copy;
		}

		/// <summary>A new, unsaved copy of the mapped values; with copyFeatures the feature values too.</summary>
		public T CloneAsNew(bool copyFeatures = false) {
			var copy = new T();
			Adapter.CopyObject(this, copy);
			if (copyFeatures && this is Features.IFeaturable source && copy is Features.IFeaturable target)
				foreach (Features.Feature feature in source.Features.Where(f => f.ValueText != null))
					target.Features[feature.Definition].ValueText = feature.ValueText;
			return copy;
		}

		/// <summary>The object with the id, or null (also for a null id).</summary>
		public static T Get(int? id) => id.HasValue ? Adapter.GetObject(id.Value, false) : null;

		public static T Get(int id) => Adapter.GetObject(id, false);

		public static T Get(Expression<Func<T, bool>> predicate) => Where(predicate).Get();

		/// <summary>The object with the id, or a new object when there is none.</summary>
		public static T GetOrCreate(int? id) => Get(id) ?? new T();

		public static T GetOrCreate(int id) => Get(id) ?? new T();

		/// <summary>The first object meeting the condition, or a new object when there is none.</summary>
		public static T GetOrCreate(Expression<Func<T, bool>> predicate) => Get(predicate) ?? new T();

		/// <summary>The first object meeting the condition (tested in memory) among the cached ones; when none is, all objects are read into the cache and tested.</summary>
		public static T GetCached(Expression<Func<T, bool>> predicate) {
			Func<T, bool> test = predicate.Compile();
			T found = Adapter.Cache.Objects.OfType<T>().FirstOrDefault(test);
			if (found != null)
				return found;
			foreach (T obj in All().Load())
				Adapter.Cache.Add(obj);
			return Adapter.Cache.Objects.OfType<T>().FirstOrDefault(test);
		}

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
