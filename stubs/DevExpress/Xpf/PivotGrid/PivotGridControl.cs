// Stand-in for DevExpress PivotGrid (commercial, not served): only the members this project uses.
// No pivot engine, so the grid holds no computed cells.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.PivotGrid.Internal;
using DevExpress.XtraPivotGrid;
using DevExpress.XtraPivotGrid.Selection;

namespace DevExpress.Xpf.PivotGrid
{
	public class PivotGridControl : Control
	{
		public static bool AllowInfiniteGridSize { get; set; }

		public static readonly DependencyProperty PivotGridProperty = Dp.Att<PivotGridControl>("PivotGrid", typeof(PivotGridControl));
		public static readonly DependencyProperty ShowRowTotalsProperty = DependencyProperty.Register("ShowRowTotals", typeof(bool), typeof(PivotGridControl), new PropertyMetadata(true));
		public static readonly DependencyProperty ShowRowGrandTotalsProperty = DependencyProperty.Register("ShowRowGrandTotals", typeof(bool), typeof(PivotGridControl), new PropertyMetadata(true));
		public static readonly DependencyProperty ShowColumnTotalsProperty = DependencyProperty.Register("ShowColumnTotals", typeof(bool), typeof(PivotGridControl), new PropertyMetadata(true));
		public static readonly DependencyProperty ShowColumnGrandTotalsProperty = DependencyProperty.Register("ShowColumnGrandTotals", typeof(bool), typeof(PivotGridControl), new PropertyMetadata(true));
		public static readonly DependencyProperty RowTotalsLocationProperty = Dp.Reg<PivotGridControl>("RowTotalsLocation", typeof(FieldRowTotalsLocation));
		public static readonly DependencyProperty ColumnTotalsLocationProperty = Dp.Reg<PivotGridControl>("ColumnTotalsLocation", typeof(FieldColumnTotalsLocation));
		public static readonly DependencyProperty DataFieldUnboundExpressionModeProperty = Dp.Reg<PivotGridControl>("DataFieldUnboundExpressionMode", typeof(UnboundExpressionMode));

		readonly PivotGridWpfData _data = new PivotGridWpfData();
		int _updateLevel;

		public PivotGridControl() { Fields = new PivotGridFieldCollection(this); SetValue(PivotGridProperty, this); }

		public bool ShowRowTotals { get => (bool)GetValue(ShowRowTotalsProperty); set => SetValue(ShowRowTotalsProperty, value); }
		public bool ShowRowGrandTotals { get => (bool)GetValue(ShowRowGrandTotalsProperty); set => SetValue(ShowRowGrandTotalsProperty, value); }
		public bool ShowColumnTotals { get => (bool)GetValue(ShowColumnTotalsProperty); set => SetValue(ShowColumnTotalsProperty, value); }
		public bool ShowColumnGrandTotals { get => (bool)GetValue(ShowColumnGrandTotalsProperty); set => SetValue(ShowColumnGrandTotalsProperty, value); }
		public FieldRowTotalsLocation RowTotalsLocation { get => (FieldRowTotalsLocation)GetValue(RowTotalsLocationProperty); set => SetValue(RowTotalsLocationProperty, value); }
		public FieldColumnTotalsLocation ColumnTotalsLocation { get => (FieldColumnTotalsLocation)GetValue(ColumnTotalsLocationProperty); set => SetValue(ColumnTotalsLocationProperty, value); }
		public UnboundExpressionMode DataFieldUnboundExpressionMode { get => (UnboundExpressionMode)GetValue(DataFieldUnboundExpressionModeProperty); set => SetValue(DataFieldUnboundExpressionModeProperty, value); }

		public PivotGridFieldCollection Fields { get; }
		public ObservableCollection<PivotGridField> HiddenFields { get; } = new ObservableCollection<PivotGridField>();
		public ObservableCollection<IBarManagerControllerAction> HeaderMenuCustomizations { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public ObservableCollection<IBarManagerControllerAction> HeaderAreaMenuCustomizations { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public ObservableCollection<IBarManagerControllerAction> FieldValueMenuCustomizations { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public PivotGridSelection MultiSelection { get; } = new PivotGridSelection();
		public object DataSource { get; set; }
		public string PrefilterString { get; set; }
		public bool AllowPrefilter { get; set; } = true;
		public AllowHideFieldsType AllowHideFields { get; set; }
		public bool ShowOnlyAvailableFilterItems { get; set; }
		public bool ShowBorder { get; set; } = true;
		public bool FixedRowHeaders { get; set; }
		public bool CopyToClipboardWithFieldValues { get; set; }
		public double RowTreeWidth { get; set; } = 100;
		public double RowTreeOffset { get; set; } = 21;
		public double RowTreeHeight { get; set; }
		public bool ChartSelectionOnly { get; set; } = true;
		public bool ChartProvideRowGrandTotals { get; set; }
		public bool ChartProvideColumnGrandTotals { get; set; }
		public bool ChartProvideDataByColumns { get; set; } = true;
		public bool PrintVertLines { get; set; } = true;
		public bool PrintHorzLines { get; set; } = true;
		public bool PrintUnusedFilterFields { get; set; } = true;
		public bool PrintRowHeaders { get; set; } = true;
		public bool PrintColumnHeaders { get; set; } = true;
		public bool PrintDataHeaders { get; set; } = true;
		public bool PrintFilterHeaders { get; set; } = true;
		public bool PrintHeadersOnEveryPage { get; set; }

		/// <summary>
		/// CellSelectionChanged is never raised in this stub, unlike DevExpress, which raises it
		/// when the selected cells change.
		/// </summary>
		public event RoutedEventHandler CellSelectionChanged;

		public static PivotGridWpfData GetData(PivotGridControl pivotGrid) => pivotGrid._data;

		/// <summary>
		/// BeginUpdate and EndUpdate only keep a nesting count here, and the last EndUpdate
		/// triggers no relayout or recalculation, unlike DevExpress, which applies the held-back
		/// changes at that point.
		/// </summary>
		public void BeginUpdate() => _updateLevel++;
		public void EndUpdate() { if (_updateLevel > 0) _updateLevel--; }
		/// <summary>
		/// ReloadData only clears the visual items and reads nothing from DataSource, whereas
		/// DevExpress reloads the data source and recomputes the grid.
		/// </summary>
		public void ReloadData() => _data.VisualItems.Clear();
		public void RefreshData() => ReloadData();
		/// <summary>
		/// This stub returns an empty drill-down source whatever the indexes, whereas DevExpress
		/// gives the underlying records behind that cell.
		/// </summary>
		public PivotDrillDownDataSource CreateDrillDownDataSource(int columnIndex, int rowIndex) => new PivotDrillDownDataSource(new object[0]);
		public void ExpandAllRows() { foreach (var f in Fields.Where(f => f.Area == FieldArea.RowArea)) f.ExpandedInFieldsGroup = true; }
		public void CollapseAllRows() { foreach (var f in Fields.Where(f => f.Area == FieldArea.RowArea)) f.ExpandedInFieldsGroup = false; }
		public object GetCellValue(int columnIndex, int rowIndex) => _data.VisualItems.GetCellValue(columnIndex, rowIndex);
	}

	public class PivotGridSelection
	{
		public ReadOnlyCells SelectedCells { get; } = new ReadOnlyCells();
	}

	public class PivotGridFieldCollection : ObservableCollection<PivotGridField>
	{
		readonly PivotGridControl _owner;
		public PivotGridFieldCollection(PivotGridControl owner) { _owner = owner; }
		protected override void InsertItem(int index, PivotGridField item) { item.PivotGrid = _owner; base.InsertItem(index, item); }
		protected override void RemoveItem(int index) { this[index].PivotGrid = null; base.RemoveItem(index); }
		protected override void ClearItems() { foreach (var f in this) f.PivotGrid = null; base.ClearItems(); }
		public void ForEach(System.Action<PivotGridField> action) { foreach (var f in this.ToList()) action(f); }
	}
}
