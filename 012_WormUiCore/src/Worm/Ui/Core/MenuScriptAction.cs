using System;
using System.Reflection;
using Worm.Ui.Core.Events;

namespace Worm.Ui.Core {
	/// <summary>
	/// A menu action running a method of a class compiled from a stored script: ScriptName names
	/// the script, Namespace the class, Binding the method.
	/// </summary>
	public class MenuScriptAction : MenuAction {
		private ActionScript _script;
		private Assembly _assembly;

		public MenuScriptAction(MenuActionOwner owner, UiAction action) : base(owner, action, UiActionType.Script) { }

		public ActionScript Script {
			get => _script ?? (_script = string.IsNullOrEmpty(UiAction.ScriptName) ? null : ActionScript.Get(s => s.Name == UiAction.ScriptName));
			set {
				_script = value;
				UiAction.ScriptName = value?.Name;
				_assembly = null;
				OnPropertyChanged();
			}
		}

		/// <summary>The compiled script, or null when it does not compile (the errors go to the log).</summary>
		public Assembly Assembly {
			get {
				if (_assembly != null || Script == null)
					return _assembly;
				var result = new Result();
				_assembly = Script.UiScript.GetAssembly(result);
				if (result.Fail)
					Log.Add(result);
				return result.Fail ? null : _assembly;
			}
		}

		public Type[] Types => Assembly?.GetTypes() ?? Type.EmptyTypes;

		public Type Class {
			get => string.IsNullOrEmpty(UiAction.Namespace) ? null : Assembly?.GetType(UiAction.Namespace);
			set {
				UiAction.Namespace = value?.FullName;
				OnPropertyChanged();
			}
		}

		/// <summary>Forgets the compiled script, so the chosen (or edited) script is compiled again.</summary>
		public void Clean() {
			_script = null;
			_assembly = null;
		}
	}
}
