/*
 * Column grouping intervals: value, date variants, alphabetical or display text.
 */
namespace Worm.Ui.Core {
	public enum UiColumnGroupInterval {
		Default,
		Value,
		Date,
		DateMonth,
		DateYear,
		DateRange,
		Alphabetical,
		DisplayText
	}
}
