/*
 * Four modes; the zero member Default applies when nothing is set.
 */
namespace Worm.Ui.Core {
	public enum UiFieldUnboundExpressionMode {
		Default,
		DataSource,
		UseSummaryValues,
		UseAggregateFunctions
	}
}
