namespace Worm.Ui.Core {
	/// <summary>A date range given by a period name (e.g. ThisMonth) or by two dates.</summary>
	public class PeriodFilter : BetweenFilter {
		public PeriodFilter(string arguments, UiFilter uiFilter) : base(uiFilter, "Period", arguments) {
		}
	}
}
