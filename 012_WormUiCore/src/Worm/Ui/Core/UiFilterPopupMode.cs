/*
 * Default is the zero member, so an unset property reads Default.
 */
namespace Worm.Ui.Core {
	public enum UiFilterPopupMode {
		Default,
		List,
		CheckedList,
		Custom,
		Date,
		DateAdvanced,
		DateSmart,
		DateCompact,
		Excel,
		ExcelSmart
	}
}
