/*
 * Near, Far or Tree, stored in template XML by name.
 */
namespace Worm.Ui.Core {
	public enum UiFieldRowTotalsLocation {
		Near,
		Far,
		Tree
	}
}
