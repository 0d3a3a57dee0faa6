namespace Worm.Ui.Core {
	/// <summary>A menu action calling a method of the view's object.</summary>
	public class MenuObjectAction : MenuAction {
		public MenuObjectAction(MenuActionOwner owner, UiAction action) : base(owner, action, UiActionType.Object) { }
	}
}
