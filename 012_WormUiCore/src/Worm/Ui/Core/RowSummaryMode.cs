namespace Worm.Ui.Core {
	/// <summary>The rows a grid's total summaries count: all rows, the selected ones, or the selection when more than one row is selected.</summary>
	public enum RowSummaryMode {
		AllRows,
		Selection,
		Mixed
	}
}
