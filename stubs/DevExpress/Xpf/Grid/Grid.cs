// Stand-in for DevExpress Grid (commercial, not served): only the members this project uses.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
	public enum AutoGenerateColumnsMode { None, AddNew, KeepOld, RemoveOld }
	public enum MultiSelectMode { None, Row, Cell, MultipleRow }
	public enum SelectionMode { None, Row, MultipleRow, Cell }
	public enum NewItemRowPosition { None, Top, Bottom }
	public enum FilterPopupMode { Default, List, CheckedList, Custom, Date, DateAdvanced, DateSmart, DateCompact, Excel, ExcelSmart }
	public enum GridViewNavigationStyle { Row, Cell, None }
	public enum EditorShowMode { Default, MouseDown, MouseUp, MouseUpFocused }
	public enum GridSummaryCalculationMode { AllRows, SelectedRows, Mixed }
	public enum AutoFilterCondition { Default, Like, Equals, Contains }
	public enum HeaderPresenterType { Headers, GroupPanel, ColumnChooser }
	public enum DropPosition { Append, Inside, Before, After }
	public enum EditorButtonShowMode { Default, ShowOnlyInEditor, ShowForFocusedCell, ShowForFocusedRow, ShowAlways }
	public enum GroupSummaryDisplayMode { Default, AlignByColumns }
	public enum GridMenuType { Column, TotalSummary, GroupPanel, RowCell, GroupRow, FixedTotalSummary }

	[Flags]
	public enum UseLightweightTemplates { None = 0, Row = 1, GroupRow = 2, NewItemRow = 4, All = 7 }

	public struct RowHandle
	{
		public RowHandle(int value) { Value = value; }
		public int Value { get; }
	}

	public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);
	public delegate void GridSelectionChangedEventHandler(object sender, GridSelectionChangedEventArgs e);
	public delegate void EditorEventHandler(object sender, EditorEventArgs e);
	public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);
	public delegate void GridColumnDataEventHandler(object sender, GridColumnDataEventArgs e);
	public delegate void GridMenuEventHandler(object sender, GridMenuEventArgs e);
	public delegate void CustomCellAppearanceEventHandler(object sender, CustomCellAppearanceEventArgs e);

	public class CurrentItemChangedEventArgs : RoutedEventArgs
	{
		public CurrentItemChangedEventArgs(object oldItem, object newItem) { OldItem = oldItem; NewItem = newItem; }
		public object OldItem { get; }
		public object NewItem { get; }
	}

	public class GridSelectionChangedEventArgs : RoutedEventArgs { }

	public class EditorEventArgs : RoutedEventArgs
	{
		public EditorEventArgs(BaseEdit editor, int rowHandle) { Editor = editor; RowHandle = rowHandle; }
		public BaseEdit Editor { get; }
		public int RowHandle { get; }
	}

	/// <summary>
	/// Carries no data here. DevExpress's version reports the hit info and mouse button of the
	/// double click.
	/// </summary>
	public class RowDoubleClickEventArgs : RoutedEventArgs { }

	public class ColumnDataEventArgsBase : EventArgs
	{
		public ColumnDataEventArgsBase(ColumnBase column, bool isGetData, object value) { Column = column; IsGetData = isGetData; Value = value; }
		public ColumnBase Column { get; }
		public bool IsGetData { get; }
		public bool IsSetData => !IsGetData;
		public object Value { get; set; }
	}

	public class GridColumnDataEventArgs : ColumnDataEventArgsBase
	{
		public GridColumnDataEventArgs(ColumnBase column, int listSourceRowIndex, bool isGetData, object value) : base(column, isGetData, value) { ListSourceRowIndex = listSourceRowIndex; }
		public int ListSourceRowIndex { get; }
	}

	public class GridMenuInfo
	{
		public GridMenuInfo(ColumnBase column) { Column = column; }
		public ColumnBase Column { get; }
	}

	public class GridMenuEventArgs : RoutedEventArgs
	{
		public GridMenuEventArgs(GridMenuType menuType, GridMenuInfo menuInfo, object targetElement) { MenuType = menuType; MenuInfo = menuInfo; TargetElement = targetElement; }
		public GridMenuType MenuType { get; }
		public GridMenuInfo MenuInfo { get; }
		public object TargetElement { get; }
		public ObservableCollection<IBarManagerControllerAction> Customizations { get; } = new ObservableCollection<IBarManagerControllerAction>();
	}

	public class CustomCellAppearanceEventArgs : RoutedEventArgs
	{
		public CustomCellAppearanceEventArgs(object conditionalValue) { ConditionalValue = conditionalValue; }
		public object ConditionalValue { get; }
		public object Result { get; set; }
	}

	public interface ITableViewHitInfo
	{
		int RowHandle { get; }
		ColumnBase Column { get; }
		bool InGroupColumn { get; }
	}

	public class GridViewHitInfoBase : ITableViewHitInfo
	{
		internal GridViewHitInfoBase(int rowHandle, ColumnBase column, bool inColumnHeader, bool inColumnPanel) { RowHandle = rowHandle; Column = column; InColumnHeader = inColumnHeader; InColumnPanel = inColumnPanel; }
		public int RowHandle { get; }
		public ColumnBase Column { get; }
		public bool InColumnHeader { get; }
		public bool InColumnPanel { get; }
		public bool InGroupColumn => Column != null && Column.GroupIndex >= 0;
	}

	public class GridCellMenuInfo
	{
		public GridCellMenuInfo(ColumnBase column, int rowHandle) { Column = column; RowHandle = rowHandle; }
		public ColumnBase Column { get; }
		public int RowHandle { get; }
	}

	public delegate void TreeListAddingNewEventHandler(object sender, TreeListAddingNewEventArgs e);
	public delegate void TreeListNodeEventHandler(object sender, TreeListNodeEventArgs e);

	public class TreeListAddingNewEventArgs : System.ComponentModel.AddingNewEventArgs { }

	public class TreeListNodeEventArgs : RoutedEventArgs
	{
		public TreeListNodeEventArgs(TreeListNode node) { Node = node; }
		public TreeListNode Node { get; }
		public object Row => Node?.Content;
	}

	public class RecordDragDropData
	{
		public RecordDragDropData(object[] records) { Records = records; }
		public object[] Records { get; }
	}

	public class DragRecordOverEventArgs : RoutedEventArgs
	{
		public DragRecordOverEventArgs(IDataObject data, object targetRecord, DropPosition dropPosition) { Data = data; TargetRecord = targetRecord; DropPosition = dropPosition; }
		public IDataObject Data { get; }
		public object TargetRecord { get; }
		public DropPosition DropPosition { get; }
		public DragDropEffects Effects { get; set; }
	}

	public class DropRecordEventArgs : DragRecordOverEventArgs
	{
		public DropRecordEventArgs(IDataObject data, object targetRecord, DropPosition dropPosition) : base(data, targetRecord, dropPosition) { }
	}

	public class RowData : DependencyObject
	{
		public RowData(object row) { Row = row; }
		public object Row { get; }
	}

	public class EditGridCellData : DependencyObject
	{
		public EditGridCellData(RowData rowData, ColumnBase column) { RowData = rowData; Column = column; }
		public RowData RowData { get; }
		public ColumnBase Column { get; }
		public object Value { get; set; }
	}

	public class GridCellData : EditGridCellData
	{
		public GridCellData(RowData rowData, ColumnBase column) : base(rowData, column) { }
	}

	public class GridTotalSummaryData
	{
		public GridTotalSummaryData(GridSummaryItem item) { Item = item; }
		public GridSummaryItem Item { get; }
	}
}
