// Stand-in for DevExpress Grid views (commercial, not served): only the members this project uses.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid
{
	public class DataViewBase : Control
	{
		public static readonly DependencyProperty ShowTotalSummaryProperty = Dp.Reg<DataViewBase>("ShowTotalSummary", typeof(bool));
		public static readonly DependencyProperty FocusedRowHandleProperty = DependencyProperty.Register("FocusedRowHandle", typeof(int), typeof(DataViewBase), new PropertyMetadata(DataControlBase.InvalidRowHandle));

		public bool ShowTotalSummary { get => (bool)GetValue(ShowTotalSummaryProperty); set => SetValue(ShowTotalSummaryProperty, value); }
		public int FocusedRowHandle { get => (int)GetValue(FocusedRowHandleProperty); set => SetValue(FocusedRowHandleProperty, value); }
		/// <summary>
		/// Row handles in this stub are plain indexes into DataControl.Rows, so FocusedRow reads
		/// and writes by list position. DevExpress row handles follow the sorted and grouped view
		/// and can be negative for group rows.
		/// </summary>
		public object FocusedRow {
			get => DataControl?.GetRow(FocusedRowHandle);
			set => FocusedRowHandle = DataControl?.Rows.IndexOf(value) ?? DataControlBase.InvalidRowHandle;
		}
		public DataControlBase DataControl { get; internal set; }
		public bool AllowEditing { get; set; } = true;
		public BaseEdit ActiveEditor { get; internal set; }
		public EditorShowMode EditorShowMode { get; set; }
		public GridViewNavigationStyle NavigationStyle { get; set; }
		public ObservableCollection<IBarManagerControllerAction> RowCellMenuCustomizations { get; } = new ObservableCollection<IBarManagerControllerAction>();
		public ObservableCollection<IBarManagerControllerAction> ColumnMenuCustomizations { get; } = new ObservableCollection<IBarManagerControllerAction>();

		public event GridMenuEventHandler ShowGridMenu;

		internal virtual void RaiseShownEditor(BaseEdit editor) { }
		internal virtual void RaiseHiddenEditor(BaseEdit editor) { }

		public void MoveFocusedRow(int visibleIndex)
		{
			if (DataControl != null && DataControl.IsValidRowHandle(visibleIndex)) FocusedRowHandle = visibleIndex;
		}

		public void MoveNextRow() => MoveFocusedRow(FocusedRowHandle + 1);
		public void MovePrevRow() => MoveFocusedRow(FocusedRowHandle - 1);

		public void ShowEditor()
		{
			// Only raises ShownEditor for an editor that is already set and creates none.
			// DevExpress opens the focused cell's editor.
			if (ActiveEditor != null) RaiseShownEditor(ActiveEditor);
		}

		public void PostEditor()
		{
			if (ActiveEditor != null && FocusedRow is object row && ActiveEditor.FieldName is string field)
				row.GetType().GetProperty(field)?.SetValue(row, ActiveEditor.EditValue);
		}

		public bool CommitEditing()
		{
			PostEditor();
			var editor = ActiveEditor;
			ActiveEditor = null;
			if (editor != null) RaiseHiddenEditor(editor);
			// Returns true even when nothing was posted. DevExpress returns false when the edit
			// fails validation.
			return true;
		}

		public int GetRowHandleByMouseEventArgs(MouseEventArgs e) => RowHandleOf(e.OriginalSource as DependencyObject);
		public FrameworkElement GetRowElementByMouseEventArgs(MouseEventArgs e) => Core.Native.LayoutHelper.FindParentObject<FrameworkElement>(e.OriginalSource as DependencyObject);

		internal int RowHandleOf(DependencyObject d)
		{
			var row = (Core.Native.LayoutHelper.FindParentObject<FrameworkElement>(d))?.DataContext;
			var rows = DataControl?.Rows;
			return row != null && rows != null && rows.Contains(row) ? rows.IndexOf(row) : DataControlBase.InvalidRowHandle;
		}

		/// <summary>
		/// The hit info built here never reports a column header or column panel hit, since both
		/// flags are passed as false. DevExpress sets them from where the element lies.
		/// </summary>
		public ITableViewHitInfo CalcHitInfo(DependencyObject d) => new GridViewHitInfoBase(RowHandleOf(d), Core.Native.LayoutHelper.FindParentObject<ColumnBase>(d), false, false);

		/// <summary>
		/// Empty body: nothing opens. DevExpress shows its total summary editor dialog for the
		/// column.
		/// </summary>
		public void ShowTotalSummaryEditor(ColumnBase column) { }
		/// <summary>
		/// Always null here. DevExpress returns the cell's element when that cell is realized on
		/// screen.
		/// </summary>
		public FrameworkElement GetCellElementByRowHandleAndColumn(int rowHandle, ColumnBase column) => null;

	}

	public interface ITableView
	{
		ITableViewHitInfo CalcHitInfo(DependencyObject d);
		bool ShowIndicator { get; set; }
		ObservableCollection<Core.ConditionalFormatting.FormatConditionBase> FormatConditions { get; }
	}

	public class GridDataViewBase : DataViewBase
	{
		public bool ShowIndicator { get; set; } = true;
		public bool UseEvenRowBackground { get; set; }
		public bool ShowCriteriaInAutoFilterRow { get; set; }
		public EditorButtonShowMode EditorButtonShowMode { get; set; }
		public NewItemRowPosition NewItemRowPosition { get; set; }
		public ObservableCollection<Core.ConditionalFormatting.FormatConditionBase> FormatConditions { get; } = new ObservableCollection<Core.ConditionalFormatting.FormatConditionBase>();

		public event CustomCellAppearanceEventHandler CustomCellAppearance;
	}

	public class GridViewBase : GridDataViewBase
	{
		public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register("ShowGroupPanel", typeof(bool), typeof(GridViewBase), new PropertyMetadata(true));
		public bool ShowGroupPanel { get => (bool)GetValue(ShowGroupPanelProperty); set => SetValue(ShowGroupPanelProperty, value); }
	}

	public class TableView : GridViewBase, ITableView
	{
		public static readonly DependencyProperty ShowAutoFilterRowProperty = Dp.Reg<TableView>("ShowAutoFilterRow", typeof(bool));
		public static readonly DependencyProperty ShowHorizontalLinesProperty = DependencyProperty.Register("ShowHorizontalLines", typeof(bool), typeof(TableView), new PropertyMetadata(true));
		public static readonly DependencyProperty ShowVerticalLinesProperty = DependencyProperty.Register("ShowVerticalLines", typeof(bool), typeof(TableView), new PropertyMetadata(true));

		public bool ShowAutoFilterRow { get => (bool)GetValue(ShowAutoFilterRowProperty); set => SetValue(ShowAutoFilterRowProperty, value); }
		public bool ShowHorizontalLines { get => (bool)GetValue(ShowHorizontalLinesProperty); set => SetValue(ShowHorizontalLinesProperty, value); }
		public bool ShowVerticalLines { get => (bool)GetValue(ShowVerticalLinesProperty); set => SetValue(ShowVerticalLinesProperty, value); }
		public bool AutoWidth { get; set; }
		public bool AllowBestFit { get; set; }
		public DevExpress.Utils.DefaultBoolean AllowFilterEditor { get; set; }
		public GroupSummaryDisplayMode GroupSummaryDisplayMode { get; set; }
		public bool PrintAllGroups { get; set; } = true;
		public bool PrintAutoWidth { get; set; } = true;
		public bool PrintColumnHeaders { get; set; } = true;
		public bool PrintTotalSummary { get; set; } = true;
		public DataTemplate PrintGroupRowTemplate { get; set; }
		public bool ShowGroupedColumns { get; set; }
		public bool UseAnimationWhenExpanding { get; set; } = true;
		public UseLightweightTemplates UseLightweightTemplates { get; set; }
		public GridControl Grid => DataControl as GridControl;

		public event System.ComponentModel.AddingNewEventHandler AddingNewRow;
		public event EditorEventHandler ShownEditor;
		public event EditorEventHandler HiddenEditor;

		internal override void RaiseShownEditor(BaseEdit editor) => ShownEditor?.Invoke(this, new EditorEventArgs(editor, FocusedRowHandle));
		internal override void RaiseHiddenEditor(BaseEdit editor) => HiddenEditor?.Invoke(this, new EditorEventArgs(editor, FocusedRowHandle));

		protected virtual void OnColumnHeaderClick(ColumnBase column, bool isShift, bool isCtrl)
		{
			// Only flips this column between ascending and descending, ignoring Shift and Ctrl and
			// leaving other columns' sort untouched. In DevExpress a plain click clears other
			// columns' sorting and Ctrl-click removes it.
			column.SortOrder = column.SortOrder == DevExpress.Data.ColumnSortOrder.Ascending ? DevExpress.Data.ColumnSortOrder.Descending : DevExpress.Data.ColumnSortOrder.Ascending;
		}

		protected virtual CriteriaOperator CreateAutoFilterCriteria(string fieldName, AutoFilterCondition condition, object value) =>
			value == null ? null : condition == AutoFilterCondition.Contains
				? new FunctionOperator(FunctionOperatorType.Contains, new OperandProperty(fieldName), value)
				: new BinaryOperator(fieldName, value, BinaryOperatorType.Equal);

		protected virtual void BeforeMoveColumnToChooser(BaseColumn column, HeaderPresenterType sourceType) => column.Visible = false;

	}
}
