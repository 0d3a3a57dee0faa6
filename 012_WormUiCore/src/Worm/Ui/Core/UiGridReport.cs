namespace Worm.Ui.Core {
	/// <summary>A report shown as a grid.</summary>
	public class UiGridReport : UiAnalysisReport {
		public UiDataGrid UiDataGrid { get; set; } = new UiDataGrid();
	}
}
