using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Worm.Ui.Core.Events {
	/// <summary>A named C# script of a product, stored in the database and run by the actions that name it (UiAction.ScriptName).</summary>
	[DbTable("ActionScript")]
	public class ActionScript : DbObject<ActionScript> {
		private UiScript _uiScript;

		[DbField(200, FieldFlags.Required | FieldFlags.Indexed)]
		public string Name { get; set; }

		[DbField(100)]
		public string Product { get; set; }

		[DbField(FieldFlags.Clob)]
		public string Source { get; set; }

		/// <summary>The script as a view element (compiled and run through it).</summary>
		public UiScript UiScript {
			get {
				if (_uiScript == null || _uiScript.Script?.Value != Source)
					_uiScript = new UiScript { Name = "ActionScript_" + Name, Script = new XmlDocument().CreateCDataSection(Source ?? "") };
				return _uiScript;
			}
		}

		/// <summary>The actions of the stored views that run this script.</summary>
		public IEnumerable<UiAction> Actions =>
			UserView.All().Load().SelectMany(v => v.Container?.AllElements.OfType<UiAction>() ?? Enumerable.Empty<UiAction>()).Where(a => a.ScriptName == Name).ToList();

		/// <summary>The product's script the action names, or null.</summary>
		public static ActionScript Get(string product, UiAction action) {
			string name = action?.ScriptName;
			return string.IsNullOrEmpty(name) ? null : Get(s => s.Name == name && s.Product == product);
		}

		public override string ToString() => Name;
	}
}
