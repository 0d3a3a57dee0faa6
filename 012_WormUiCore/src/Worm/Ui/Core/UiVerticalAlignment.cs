/*
 * Vertical alignment values; Stretch is zero, so it is the default.
 */
namespace Worm.Ui.Core {
	public enum UiVerticalAlignment {
		Stretch,
		Top,
		Center,
		Bottom
	}
}
