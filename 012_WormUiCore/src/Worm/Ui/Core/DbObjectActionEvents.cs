using System;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>The event script of a mapped type being edited: its text (a template at first) split into usings and source, and the handlers added to it.</summary>
	public class DbObjectActionEvents {
		public enum DbObjectActionEventType {
			OnDbObjectInserting,
			OnDbObjectInserted,
			OnDbObjectUpdating,
			OnDbObjectUpdated,
			OnDbObjectDeleting,
			OnDbObjectDeleted,
			OnDbObjectBeforeEditMode,
			OnDbObjectBeforeCancelEditMode
		}

		private readonly Type _type;

		public DbObjectActionEvents(TableAdapter adapter) {
			_type = adapter.ObjectType;
			WorkScript = "using System;\r\nusing Worm;\r\nusing Worm.Ui.Core;\r\nusing " + _type.Namespace + ";\r\n\r\n" +
				"public class " + _type.Name + "Events : DbObjectEventBase\r\n{\r\n}\r\n";
		}

		/// <summary>The script as edited.</summary>
		public string WorkScript { get; set; }

		/// <summary>The script compiled (usings included).</summary>
		public string FullScript => WorkScript;

		private string[] Lines => (WorkScript ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);

		private static bool IsUsing(string line) => line.TrimStart().StartsWith("using ", StringComparison.Ordinal) && line.TrimEnd().EndsWith(";", StringComparison.Ordinal);

		/// <summary>The leading using lines.</summary>
		public string GetUsings() => string.Concat(Lines.TakeWhile(l => IsUsing(l) || l.Trim() == "").Where(IsUsing).Select(l => l + "\r\n"));

		/// <summary>The script after its leading using lines.</summary>
		public string GetScriptWithoutUsings() => string.Join("\r\n", Lines.SkipWhile(l => IsUsing(l) || l.Trim() == ""));

		/// <summary>The handler of the event: the DbObjectEventBase method it overrides.</summary>
		public static string GetMethodName(DbObjectActionEventType type) =>
			type == DbObjectActionEventType.OnDbObjectBeforeEditMode ? nameof(DbObjectEventBase.OnBeforeEdit)
			: type == DbObjectActionEventType.OnDbObjectBeforeCancelEditMode ? nameof(DbObjectEventBase.OnBeforeCancelEdit)
			: "On" + type.ToString().Substring("OnDbObject".Length);

		/// <summary>Adds the handler's method to the class (before its closing brace) unless it is there.</summary>
		public void AddEventCode(DbObjectActionEventType type) {
			var name = GetMethodName(type);
			var script = WorkScript ?? "";
			var end = script.LastIndexOf('}');
			if (script.Contains(" " + name + "(") || end < 0) return;
			WorkScript = script.Substring(0, end) + "\tpublic override void " + name + "(object sender, ObjectChangingEventArgs e)\r\n\t{\r\n\t\tvar obj = (" +
				_type.FullName + ")e.DbObject;\r\n\t}\r\n" + script.Substring(end);
		}
	}
}
