using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Worm.Scripting;

namespace Worm.Ui.Core {
	/// <summary>
	/// The event script of a mapped type (its usings and source, per product): a class derived from
	/// DbObjectEventBase whose handlers run when the type's objects are saved, deleted or edited.
	/// </summary>
	[DbTable("ObjectEvents")]
	public class ObjectEvents : DbObject<ObjectEvents> {
		private static readonly Dictionary<Type, DbObjectEventBase> Instances = new Dictionary<Type, DbObjectEventBase>();

		[DbField(300, FieldFlags.Required | FieldFlags.Indexed)] public string Type { get; set; }
		[DbField(FieldFlags.Clob)] public string Usings { get; set; }
		[DbField(FieldFlags.Clob)] public string Source { get; set; }
		[DbField(100)] public string Product { get; set; }

		/// <summary>The whole script: the usings, then the source.</summary>
		public string Script => (Usings ?? "") + (Source ?? "");

		/// <summary>The program's own name (Factory.AppName), under which the object-events editor stores a script.</summary>
		public static string CurrentProduct => Factory.AppName;

		/// <summary>Compiles the program's object-event scripts and hooks them to their types' adapters; the errors of each script are returned.</summary>
		public static Result InitObjectEvents() {
			var result = new Result();
			foreach (var type in Instances.Keys.ToList()) Unhook(type);
			string product = CurrentProduct;
			foreach (var events in All().Load().Where(e => string.IsNullOrEmpty(e.Product) || e.Product == product)) {
				var type = UiHelper.ResolveType(events.Type);
				var r = new Result();
				var handlerType = ScriptExecuter.Compile(events.Script, r)?.GetExportedTypes().FirstOrDefault(t => typeof(DbObjectEventBase).IsAssignableFrom(t) && !t.IsAbstract);
				if (type == null || handlerType == null) r.AddError($"Zdarzenia typu '{events.Type}' nie zawierają klasy pochodnej od {nameof(DbObjectEventBase)}.");
				result.Append(r);
				if (r.Fail) continue;
				Instances[type] = (DbObjectEventBase)Activator.CreateInstance(handlerType);
				var adapter = Factory.GetTableAdapter(type);
				adapter.ObjectChanging += OnObjectChanging;
				adapter.ObjectChanged += OnObjectChanged;
			}
			return result;
		}

		private static void Unhook(Type type) {
			var adapter = Factory.GetTableAdapter(type);
			adapter.ObjectChanging -= OnObjectChanging;
			adapter.ObjectChanged -= OnObjectChanged;
			Instances.Remove(type);
		}

		/// <summary>The event handlers of the object's type (or of its nearest base type having them), or null.</summary>
		public static DbObjectEventBase GetInstance(IDbObject dbObject) {
			for (var type = dbObject?.GetType(); type != null; type = type.BaseType)
				if (Instances.TryGetValue(type, out var instance)) return instance;
			return null;
		}

		private static void OnObjectChanging(object sender, ObjectChangingEventArgs e) {
			var handler = GetInstance(e.DbObject);
			if (e.Operation == OperationType.Insert) handler?.OnInserting(sender, e);
			else if (e.Operation == OperationType.Update) handler?.OnUpdating(sender, e);
			else if (e.Operation == OperationType.Delete) handler?.OnDeleting(sender, e);
		}

		private static void OnObjectChanged(object sender, ObjectChangedEventArgs e) {
			var handler = e.IsRemote ? null : GetInstance(e.DbObject);
			var args = new ObjectChangingEventArgs(e.Operation, e.DbObject, new Result());
			if (e.Operation == OperationType.Insert) handler?.OnInserted(sender, args);
			else if (e.Operation == OperationType.Update) handler?.OnUpdated(sender, args);
			else if (e.Operation == OperationType.Delete) handler?.OnDeleted(sender, args);
			if (args.Result.HasMessages) Factory.OnTrace(args.Result);
		}

		public override string ToString() => Type;
	}
}
