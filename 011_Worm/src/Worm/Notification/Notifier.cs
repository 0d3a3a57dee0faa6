using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Transactions;

namespace Worm.Notification {
	/// <summary>
	/// Writes a Notification (outside the saving transaction) for each local change of the registered adapters' objects, passes the
	/// other programs' notifications to the adapters as remote changes, and keeps edit locks.
	/// </summary>
	public static class Notifier {
		private static readonly Dictionary<TableAdapter, OperationType> _adapters = new Dictionary<TableAdapter, OperationType>();
		private static Timer _timer;
		private static int _lastId = -1;

		public static bool IsEnabled { get; set; }
		public static int IntervalSeconds { get; set; } = 5;

		/// <summary>Gives the Info text of a new notification.</summary>
		public static Func<Notification, string> NotificationInfo { get; set; }

		public static IEnumerable<TableAdapter> RegisteredAdapters {
			get {
				lock (_adapters)
					return _adapters.Keys.ToList();
			}
		}

		/// <summary>Notifies the operations (a mask) on the adapters' objects.</summary>
		public static void RegisterAdapters(OperationType operations, IEnumerable<TableAdapter> adapters) {
			lock (_adapters)
				foreach (TableAdapter adapter in adapters.Where(a => a != DbObject<Notification>.Adapter)) {
					if (!_adapters.ContainsKey(adapter))
						adapter.ObjectChanged += OnObjectChanged;
					_adapters[adapter] = operations;
				}
		}

		private static void OnObjectChanged(object sender, ObjectChangedEventArgs args) {
			var adapter = (TableAdapter)sender;
			OperationType operations;
			lock (_adapters)
				if (!_adapters.TryGetValue(adapter, out operations))
					return;
			bool change = args.Operation == OperationType.Insert || args.Operation == OperationType.Update || args.Operation == OperationType.Delete;
			if (IsEnabled && !args.IsRemote && change && (operations & args.Operation) == args.Operation)
				Factory.OnTrace(Write(adapter.ObjectType, args.DbObjectId, args.Operation, args.DbObject));
		}

		private static Result Write(Type type, int id, OperationType operation, IDbObject dbObject) {
			var n = new Notification {
				ObjectType = type.FullName, ObjectId = id, Operation = operation, DbObject = dbObject,
				WorkstationId = Factory.WorkstationId, SessionId = Factory.SessionId, Created = DateTime.Now
			};
			n.Info = NotificationInfo?.Invoke(n);
			using (new TransactionScope(TransactionScopeOption.Suppress))
				return n.Save();
		}

		/// <summary>The newest lock of the object taken by another program, or null.</summary>
		public static Notification GetRemoteLock(IDbObject dbObject, bool withOwn) {
			string type = dbObject.GetType().FullName, ws = Factory.WorkstationId;
			int id = dbObject.Id;
			return DbObject<Notification>.Where(n => n.ObjectType == type && n.ObjectId == id && n.Operation == OperationType.Lock)
				.OrderByDesc(n => n.Id).Load().FirstOrDefault(n => withOwn || n.WorkstationId != ws);
		}

		public static bool IsRemotelyLocked(IDbObject dbObject) => IsEnabled && !dbObject.IsNew && GetRemoteLock(dbObject, false) != null;

		/// <summary>Takes the edit lock of the object; false when another program holds it.</summary>
		public static bool Lock(IDbObject dbObject) {
			if (!IsEnabled || dbObject.IsNew)
				return true;
			if (IsRemotelyLocked(dbObject))
				return false;
			return Write(dbObject.GetType(), dbObject.Id, OperationType.Lock, dbObject).Succeed;
		}

		/// <summary>Releases this program's locks of the object.</summary>
		public static bool Unlock(IDbObject dbObject) {
			if (!IsEnabled || dbObject.IsNew)
				return true;
			string type = dbObject.GetType().FullName, ws = Factory.WorkstationId;
			int id = dbObject.Id;
			return DbObject<Notification>.Where(n => n.ObjectType == type && n.ObjectId == id && n.Operation == OperationType.Lock && n.WorkstationId == ws).Delete().Succeed;
		}

		/// <summary>Passes the other programs' changes written since the last poll to the registered adapters.</summary>
		public static Result Poll() {
			var result = new Result();
			try {
				if (_lastId < 0) {
					_lastId = DbObject<Notification>.All().GetScalar<int?>("MAX(Id)") ?? 0;
					return result;
				}
				int last = _lastId;
				string ws = Factory.WorkstationId;
				foreach (Notification n in DbObject<Notification>.Where(n => n.Id > last).OrderBy(n => n.Id).Load()) {
					_lastId = n.Id;
					if (n.WorkstationId == ws || n.Operation == OperationType.Lock)
						continue;
					foreach (TableAdapter adapter in RegisteredAdapters.Where(a => a.ObjectType.FullName == n.ObjectType)) {
						adapter.Cache.Remove(n.ObjectId);
						adapter.OnObjectChanged(n.Operation, n.ObjectId, n.WorkstationId);
					}
				}
			}
			catch (Exception ex) {
				result.AddError(ex);
			}
			return result;
		}

		/// <summary>Polls every IntervalSeconds until Factory terminates.</summary>
		public static void Start() {
			if (_timer != null)
				return;
			_timer = new Timer(_ => Factory.OnTrace(Poll()), null, 0, IntervalSeconds * 1000);
			Factory.Terminating += (s, e) => Stop();
		}

		/// <summary>Stops polling; a later start begins from the newest notification of the database then used.</summary>
		public static void Stop() {
			_timer?.Dispose();
			_timer = null;
			_lastId = -1;
		}
	}
}
