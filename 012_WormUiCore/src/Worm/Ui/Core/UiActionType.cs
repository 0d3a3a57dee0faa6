/*
 * Values of UiAction.ActionType: Default, Workspace, Object, Script or Window.
 */
namespace Worm.Ui.Core {
	public enum UiActionType {
		Default,
		Workspace,
		Object,
		Script,
		Window
	}
}
