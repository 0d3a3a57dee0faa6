/*
 * UiDataGrid.GroupSummaryDisplayMode values; a grid without the attribute gets Default.
 */
namespace Worm.Ui.Core {
	public enum UiGroupSummaryDisplayMode {
		Default,
		AlignByColumns
	}
}
