using System;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>
	/// A menu action calling a method of a custom control class: the class is kept in the
	/// view's UiCustomControl that the action refers to (UiCustomControlRef), created on first choice.
	/// </summary>
	public class MenuControlAction : MenuAction {
		public MenuControlAction(MenuActionOwner owner, UiAction action) : base(owner, action, UiActionType.Default) { }

		private UiCustomControl Control => string.IsNullOrEmpty(UiAction.UiCustomControlRef) ? null
			: Owner.Container.AllElements.OfType<UiCustomControl>().FirstOrDefault(c => c.Name == UiAction.UiCustomControlRef);

		private UiCustomControl GetOrCreateControl() {
			var control = Control;
			if (control != null)
				return control;
			control = new UiCustomControl { Name = (UiAction.Name ?? "Action") + "Control", DontConnectOnStartup = true, IsHidden = true };
			Owner.Container.Items.Add(control);
			UiAction.UiCustomControlRef = control.Name;
			return control;
		}

		/// <summary>Name of the assembly holding the control class.</summary>
		public string Assembly {
			get => Control?.Assembly;
			set {
				GetOrCreateControl().Assembly = value;
				OnPropertyChanged();
			}
		}

		public Type Class {
			get {
				var control = Control;
				return control?.Control == null ? null : UiHelper.LoadCustomControlType(control.Assembly, control.Control, new Result());
			}
			set {
				var control = GetOrCreateControl();
				control.Control = value?.FullName;
				if (value != null)
					control.Assembly = value.Assembly.GetName().Name;
				OnPropertyChanged();
			}
		}
	}
}
