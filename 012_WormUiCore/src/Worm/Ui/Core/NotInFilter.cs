/*
 * PreFilterParser creates this list filter for NotIn(...) expressions.
 */
namespace Worm.Ui.Core {
	public class NotInFilter : InFilterBase {
		public NotInFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
