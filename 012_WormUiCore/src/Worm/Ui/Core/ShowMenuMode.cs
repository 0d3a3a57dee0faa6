/*
 * Menu display modes: shown always, or shown on hover.
 */
namespace Worm.Ui.Core {
	public enum ShowMenuMode {
		Always,
		Hover
	}
}
