/*
 * Kinds of view container; UiContainer.IsList and IsReport each treat several kinds as one.
 */
namespace Worm.Ui.Core {
	public enum UiContainerType {
		None,
		Workspace,
		Wizard,
		Report,
		ChildViews,
		DomainLogic,
		DynamicTabItem,
		Grid,
		GridView,
		Integrated,
		List,
		Panel,
		Pivot,
		PivotView,
		PrintReport,
		ReportAnalysis,
		Tab,
		TabItem,
		WormReport,
		All
	}
}
