/*
 * PreFilterParser creates this one-value filter for NotLike(...) expressions.
 */
namespace Worm.Ui.Core {
	public class NotLikeFilter : OneArgumentFilter {
		public NotLikeFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
