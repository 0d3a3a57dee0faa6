/*
 * Three ways to show a group: group box, plain, or tabs.
 */
namespace Worm.Ui.Core {
	public enum GroupBoxView {
		GroupBox,
		Simple,
		Tabs
	}
}
