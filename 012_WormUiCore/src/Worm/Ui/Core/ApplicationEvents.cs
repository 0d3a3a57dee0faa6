using System;
using System.Linq;
using System.Reflection;
using Worm.Scripting;

namespace Worm.Ui.Core {
	/// <summary>
	/// The program's event script: its public classes' methods named after a UiApplicationEvent event
	/// ("FormLoaded(object sender, UiApplicationEventArgs e)") run when it is raised.
	/// </summary>
	[DbTable("ApplicationEvents")]
	public class ApplicationEvents : DbObject<ApplicationEvents> {
		private static object[] _handlers = new object[0];

		[DbField(100, FieldFlags.Required | FieldFlags.Unique)] public string Product { get; set; }
		[DbField(FieldFlags.Clob)] public string Source { get; set; }

		public static ApplicationEvents Get(string product) => Get(e => e.Product == product);

		/// <summary>Compiles the script (none: no handlers) and runs its handlers on the events raised from now on.</summary>
		public static Result Init(ApplicationEvents events) {
			var result = new Result();
			UiApplicationEvent.Raised -= OnRaised;
			var assembly = string.IsNullOrWhiteSpace(events?.Source) ? null : ScriptExecuter.Compile(events.Source, result);
			_handlers = assembly?.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
				.Select(Activator.CreateInstance).ToArray() ?? new object[0];
			UiApplicationEvent.Raised += OnRaised;
			return result;
		}

		private static void OnRaised(object sender, UiApplicationEventArgs e) {
			foreach (var handler in _handlers)
				handler.GetType().GetMethod(e.EventName, new[] { typeof(object), typeof(UiApplicationEventArgs) })?.Invoke(handler, new[] { sender, e });
		}
	}
}
