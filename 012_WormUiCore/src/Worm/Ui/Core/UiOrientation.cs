/*
 * Orientation values; Verticall shares Vertical's value, so both names give one orientation.
 */
namespace Worm.Ui.Core {
	public enum UiOrientation {
		Horizontal,
		Vertical,
		Verticall = Vertical
	}
}
