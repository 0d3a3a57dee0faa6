// Stand-in for DevExpress XtraPivotGrid.Data (commercial, not served): only the members this project uses.
// No pivot engine, so no items are laid out.
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.XtraPivotGrid.Data
{
	public class PivotFieldValueItem
	{
		public PivotFieldValueItem(bool isColumn, int index) { IsColumn = isColumn; Index = index; }
		public bool IsColumn { get; }
		public int Index { get; }
	}

	public class PivotCellSizeProvider
	{
		readonly Dictionary<PivotFieldValueItem, Size> _sizes = new Dictionary<PivotFieldValueItem, Size>();
		/// <summary>
		/// An item with no size set gets a fixed 100 by 20 here, matched by reference; DevExpress
		/// measures each item from the laid-out grid.
		/// </summary>
		public Size GetLastLevelItemSize(PivotFieldValueItem item) => _sizes.TryGetValue(item, out var s) ? s : new Size(100, 20);
		public void SetItemSize(PivotFieldValueItem item, Size size) => _sizes[item] = size;
	}

	public class PivotVisualItems
	{
		readonly List<PivotFieldValueItem> _columns = new List<PivotFieldValueItem>(), _rows = new List<PivotFieldValueItem>();
		readonly Dictionary<(int, int), object> _cells = new Dictionary<(int, int), object>();

		public PivotCellSizeProvider CellSizeProvider { get; } = new PivotCellSizeProvider();

		public int GetLastLevelItemCount(bool isColumn) => (isColumn ? _columns : _rows).Count;
		public PivotFieldValueItem GetLastLevelItem(bool isColumn, int index) { var l = isColumn ? _columns : _rows; return index >= 0 && index < l.Count ? l[index] : null; }
		internal object GetCellValue(int columnIndex, int rowIndex) => _cells.TryGetValue((columnIndex, rowIndex), out var v) ? v : null;
		internal void Clear() { _columns.Clear(); _rows.Clear(); _cells.Clear(); }
	}
}
