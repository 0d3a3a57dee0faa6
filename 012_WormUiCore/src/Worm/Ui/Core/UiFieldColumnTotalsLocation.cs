/*
 * Near or Far, stored in template XML by member name.
 */
namespace Worm.Ui.Core {
	public enum UiFieldColumnTotalsLocation {
		Near,
		Far
	}
}
