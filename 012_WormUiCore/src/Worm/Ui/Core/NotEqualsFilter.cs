/*
 * PreFilterParser creates this one-value filter for NotEquals(...) expressions.
 */
namespace Worm.Ui.Core {
	public class NotEqualsFilter : OneArgumentFilter {
		public NotEqualsFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
