/*
 * The buttons an action's UiMessage confirmation offers: Ok alone, or Ok and Cancel.
 */
namespace Worm.Ui.Core {
	public enum UiMessageButton {
		Ok,
		OkCancel
	}
}
