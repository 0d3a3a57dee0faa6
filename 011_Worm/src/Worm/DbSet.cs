using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Worm {
	/// <summary>A loaded list of objects; it remembers the query that loaded it (Reload, IsMatch) and tells of items added and removed through it.</summary>
	public class DbSet<T> : List<T>, IDbSet, INotifyCollectionChanged {
		private readonly List<Action<T>> _onAdd = new List<Action<T>>();
		private readonly List<T> _removed = new List<T>();

		public DbSet() { }

		public DbSet(IEnumerable<T> items) : base(items) { }

		/// <summary>The items, sorted by the comparer when one is given.</summary>
		public DbSet(IEnumerable<T> items, IComparer<T> comparer) : base(items) {
			if (comparer != null)
				Sort(comparer);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>The query the set was loaded by (null for a set made from items).</summary>
		public IDbObjectCommand<T> Command { get; internal set; }

		public static DbSet<T> Create() => new DbSet<T>();

		/// <summary>Runs the action for every item added later through the set.</summary>
		public DbSet<T> OnAdd(Action<T> action) {
			_onAdd.Add(action);
			return this;
		}

		public new void Add(T item) {
			base.Add(item);
			_onAdd.ForEach(a => a(item));
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, Count - 1));
		}

		int IList.Add(object value) {
			Add((T)value);
			return Count - 1;
		}

		public new bool Remove(T item) {
			int index = IndexOf(item);
			if (index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		/// <summary>Through IList (a grid's list) the item only leaves the list: Save does not delete it.</summary>
		void IList.Remove(object value) {
			int index = IndexOf((T)value);
			if (index >= 0)
				RemoveAt(index, false);
		}

		void IList.Insert(int index, object value) => Insert(index, (T)value);

		void IList.RemoveAt(int index) => RemoveAt(index, false);

		void IList.Clear() => Clear();

		public new void Insert(int index, T item) {
			base.Insert(index, item);
			_onAdd.ForEach(a => a(item));
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>Removes the item; a saved object removed so is deleted by the next Save.</summary>
		public new void RemoveAt(int index) => RemoveAt(index, true);

		private void RemoveAt(int index, bool deleteOnSave) {
			T item = this[index];
			base.RemoveAt(index);
			if (deleteOnSave && item is IDbObject { IsNew: false })
				_removed.Add(item);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
		}

		public new void Clear() {
			base.Clear();
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>Fills the set again by its query (nothing changes for a set made from items).</summary>
		public void Reload() {
			if (Command == null)
				return;
			base.Clear();
			AddRange(Command.Load());
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		/// <summary>Whether the object meets the conditions of the set's query (null when unknown).</summary>
		public bool? IsMatch(object obj) => obj is T item && Command != null ? Command.IsMatch(item) : null;

		/// <summary>The first item meeting the condition (tested in memory), or null.</summary>
		public T Get(Func<T, bool> predicate) => this.FirstOrDefault(predicate);

		/// <summary>The first item meeting the condition, or a new one added to the set.</summary>
		public T GetOrCreate(Func<T, bool> predicate) {
			T item = Get(predicate);
			if (item == null) {
				item = Activator.CreateInstance<T>();
				Add(item);
			}
			return item;
		}

		/// <summary>Deletes the saved objects removed from the list (unless deleted already or back in it), then saves every object of the list; the results are joined.</summary>
		public Result Save() {
			var result = new Result();
			foreach (DbObject obj in _removed.Where(i => !Contains(i)).OfType<DbObject>().Where(o => !o.WasDeleted).ToList())
				result.Append(obj.Delete());
			if (result.Succeed)
				_removed.Clear();
			foreach (IDbObject obj in this.OfType<IDbObject>().ToList())
				result.Append(obj.Save());
			return result;
		}

		/// <summary>Deletes every object of the list; the results are joined.</summary>
		public Result Delete() {
			var result = new Result();
			foreach (IDbObject obj in this.OfType<IDbObject>().ToList())
				result.Append(obj.Delete());
			return result;
		}
	}
}
