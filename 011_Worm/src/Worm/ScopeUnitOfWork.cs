using System;
using System.Collections.Generic;
using System.Linq;

namespace Worm {
	/// <summary>
	/// The changes of an edit: objects announced by Changing keep their values from that moment, and
	/// objects inserted through the watched adapters meanwhile are noted. Rollback deletes the inserted
	/// ones and writes the kept values back; Commit forgets them.
	/// </summary>
	public class ScopeUnitOfWork {
		private readonly List<TableAdapter> _adapters;
		private readonly List<IDbObject> _inserted = new List<IDbObject>();
		private readonly List<KeyValuePair<IDbObject, Dictionary<FieldDef, object>>> _snapshots = new List<KeyValuePair<IDbObject, Dictionary<FieldDef, object>>>();

		public ScopeUnitOfWork(IEnumerable<TableAdapter> adapters) {
			_adapters = adapters.ToList();
			_adapters.ForEach(a => a.ObjectChanged += OnObjectChanged);
		}

		private void OnObjectChanged(object sender, ObjectChangedEventArgs args) {
			if (!args.IsRemote && args.Operation == OperationType.Insert && args.DbObject != null && !_inserted.Contains(args.DbObject))
				_inserted.Add(args.DbObject);
		}

		/// <summary>Notes the object before it changes: a new one is deleted on rollback, an existing one gets its present values back.</summary>
		public void Changing(IDbObject dbObject, OperationType operation) {
			if (operation == OperationType.Insert || dbObject.IsNew) {
				if (!_inserted.Contains(dbObject)) _inserted.Add(dbObject);
			} else if (_snapshots.All(s => s.Key != dbObject))
				_snapshots.Add(new KeyValuePair<IDbObject, Dictionary<FieldDef, object>>(dbObject, dbObject.GetAdapter().Fields.ToDictionary(f => f, f => f.GetValue(dbObject))));
		}

		/// <summary>Undoes the noted changes; the progress text goes to the message action.</summary>
		public Result Rollback(Action<string> setMessage = null) {
			var result = new Result();
			foreach (IDbObject dbObject in Enumerable.Reverse(_inserted).Where(o => !o.IsNew)) {
				setMessage?.Invoke("Usuwanie " + dbObject);
				result.Append(dbObject.Delete());
			}
			foreach (var snapshot in _snapshots) {
				setMessage?.Invoke("Przywracanie " + snapshot.Key);
				foreach (var value in snapshot.Value.Where(v => v.Key.CanWrite)) value.Key.SetValue(snapshot.Key, value.Value);
				result.Append(snapshot.Key.Save());
			}
			Commit();
			return result;
		}

		/// <summary>Keeps the changes and stops watching.</summary>
		public void Commit() {
			_adapters.ForEach(a => a.ObjectChanged -= OnObjectChanged);
			_inserted.Clear();
			_snapshots.Clear();
		}
	}
}
