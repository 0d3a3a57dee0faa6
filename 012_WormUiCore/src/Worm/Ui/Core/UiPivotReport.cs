namespace Worm.Ui.Core {
	/// <summary>A report shown as a pivot table.</summary>
	public class UiPivotReport : UiAnalysisReport {
		public UiPivotGrid UiPivotGrid { get; set; } = new UiPivotGrid();
	}
}
