/*
 * Horizontal alignment values; Stretch is zero, so it is the default.
 */
namespace Worm.Ui.Core {
	public enum UiHorizontalAlignment {
		Stretch,
		Left,
		Center,
		Right
	}
}
