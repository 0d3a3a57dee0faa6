/*
 * A print report adding no members to UiBasePrintReport.
 */
namespace Worm.Ui.Core {
	public class UiPrintReport : UiBasePrintReport {
	}
}
