/*
 * Ways a column chooser is offered: none, list, look-up or window.
 */
namespace Worm.Ui.Core {
	public enum UiColumnChooserType {
		None,
		List,
		LookUp,
		Window
	}
}
