/*
 * Adds nothing to InFilterBase, whose GetValues converts each argument to FieldType.
 */
namespace Worm.Ui.Core {
	public class InFilter : InFilterBase {
		public InFilter(UiFilter uiFilter, string operatorName, string arguments) : base(uiFilter, operatorName, arguments) {
		}
	}
}
