/*
 * The Style of a UiObject control; LookUp is zero, the default.
 */
namespace Worm.Ui.Core {
	public enum UiObjectStyle {
		LookUp,
		Link
	}
}
