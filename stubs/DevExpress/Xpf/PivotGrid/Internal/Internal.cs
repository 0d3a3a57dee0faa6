// Stand-in for DevExpress PivotGrid.Internal (commercial, not served): only the members this project uses.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core.Native;
using DevExpress.XtraPivotGrid.Data;

namespace DevExpress.Xpf.PivotGrid.Internal
{
	public class PivotGridWpfData
	{
		public PivotVisualItems VisualItems { get; } = new PivotVisualItems();
	}

	public class CellsAreaItem
	{
		public CellsAreaItem(PivotGridField field, object value, int columnIndex, int rowIndex, bool isTotalAppearance) { Field = field; Value = value; ColumnIndex = columnIndex; RowIndex = rowIndex; IsTotalAppearance = isTotalAppearance; }
		public PivotGridField Field { get; }
		public object Value { get; }
		public int ColumnIndex { get; }
		public int RowIndex { get; }
		public bool IsTotalAppearance { get; }
	}

	public class FieldHeaders : ItemsControl
	{
		public FieldArea ActualArea { get; set; }
	}

	public class FieldHeaderBase : ContentControl
	{
		public PivotGridField Field => DataContext as PivotGridField;

		public static PivotGridField GetField(DependencyObject d) => LayoutHelper.FindParentObject<FieldHeaderBase>(d)?.Field;
	}
}
