/*
 * Field area values; RowArea is the zero member used when unset.
 */
namespace Worm.Ui.Core {
	public enum UiFieldArea {
		RowArea,
		ColumnArea,
		FilterArea,
		DataArea
	}
}
