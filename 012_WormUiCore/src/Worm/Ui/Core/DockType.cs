/*
 * Where an element docks: nowhere, one of four sides, or fill.
 */
namespace Worm.Ui.Core {
	public enum DockType {
		None,
		Left,
		Right,
		Top,
		Bottom,
		Fill
	}
}
