/*
 * Default, then date parts; Default is the zero member used when unset.
 */
namespace Worm.Ui.Core {
	public enum UiGroupInterval {
		Default,
		Date,
		DateDay,
		DateDayOfWeek,
		DateDayOfYear,
		DateWeekOfMonth,
		DateWeekOfYear,
		DateMonth,
		DateQuarter,
		DateYear
	}
}
