/*
 * Adds nothing to OneArgumentFilter; the constructor passes all three arguments through.
 */
namespace Worm.Ui.Core {
	public class LessThanFilter : OneArgumentFilter {
		public LessThanFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
