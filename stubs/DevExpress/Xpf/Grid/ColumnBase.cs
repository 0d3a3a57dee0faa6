// Stand-in for DevExpress Grid columns (commercial, not served): only the members this project uses.
using System.Collections.Generic;
using System.Windows;
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid
{
	public class BaseColumn : DXFrameworkContentElement
	{
		public static readonly DependencyProperty HeaderProperty = Dp.Reg<BaseColumn>("Header", typeof(object));
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(BaseColumn), new PropertyMetadata(true));
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(BaseColumn), new PropertyMetadata(double.NaN));

		public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
		public object HeaderCaption => Header;
		public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
		public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
		/// <summary>
		/// ActualWidth here only echoes Width and gives 0 while Width is still NaN (unset).
		/// DevExpress reports the width the column actually gets after layout.
		/// </summary>
		public double ActualWidth => double.IsNaN(Width) ? 0 : Width;
		public int VisibleIndex { get; set; }
		public DataTemplate HeaderToolTipTemplate { get; set; }
		public Style PrintCellStyle { get; set; }
	}

	public class ColumnBase : BaseColumn, IDataColumnInfo
	{
		public static readonly DependencyProperty FieldNameProperty = Dp.Reg<ColumnBase>("FieldName", typeof(string));
		public static readonly DependencyProperty ReadOnlyProperty = Dp.Reg<ColumnBase>("ReadOnly", typeof(bool));
		public static readonly DependencyProperty UnboundExpressionProperty = Dp.Reg<ColumnBase>("UnboundExpression", typeof(string));
		public static readonly DependencyProperty EditSettingsProperty = Dp.Reg<ColumnBase>("EditSettings", typeof(BaseEditSettings));
		public static readonly DependencyProperty FilterPopupModeProperty = Dp.Reg<ColumnBase>("FilterPopupMode", typeof(FilterPopupMode));
		public static readonly DependencyProperty CellTemplateProperty = Dp.Reg<ColumnBase>("CellTemplate", typeof(DataTemplate));

		public string FieldName { get => (string)GetValue(FieldNameProperty); set => SetValue(FieldNameProperty, value); }
		public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
		public string UnboundExpression { get => (string)GetValue(UnboundExpressionProperty); set => SetValue(UnboundExpressionProperty, value); }
		public BaseEditSettings EditSettings { get => (BaseEditSettings)GetValue(EditSettingsProperty); set => SetValue(EditSettingsProperty, value); }
		public FilterPopupMode FilterPopupMode { get => (FilterPopupMode)GetValue(FilterPopupModeProperty); set => SetValue(FilterPopupModeProperty, value); }
		public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
		public System.Windows.Controls.DataTemplateSelector CellTemplateSelector { get; set; }
		public DevExpress.Utils.DefaultBoolean AllowEditing { get; set; } = DevExpress.Utils.DefaultBoolean.Default;
		public UnboundColumnType UnboundType { get; set; }
		public bool AllowUnboundExpressionEditor { get; set; }
		public ColumnSortOrder SortOrder { get; set; }
		public int SortIndex { get; set; } = -1;
		public bool IsSorted => SortOrder != ColumnSortOrder.None;
		public int GroupIndex { get; set; } = -1;
		public DevExpress.XtraGrid.ColumnGroupInterval GroupInterval { get; set; }
		public ClauseType? AutoFilterCriteria { get; set; }
		public AutoFilterCondition AutoFilterCondition { get; set; }
		public DataViewBase View { get; internal set; }
		public bool ImmediateUpdateAutoFilter { get; set; } = true;
		public bool IsFiltered { get; set; }
		public object AutoFilterValue { get; set; }
		/// <summary>
		/// FieldType here comes from reflection on the first row: it is the type of that row's
		/// property named FieldName. It is object when there are no rows, no view or no such
		/// property. DevExpress takes the field type from the grid's data source description, not
		/// from a row instance.
		/// </summary>
		System.Type IDataColumnInfo.FieldType
		{
			get {
				var rows = View?.DataControl?.Rows;
				var row = rows != null && rows.Count > 0 ? rows[0] : null;
				return row?.GetType().GetProperty(FieldName ?? "")?.PropertyType ?? typeof(object);
			}
		}
		string IDataColumnInfo.UnboundExpression => UnboundExpression;
		public List<GridTotalSummaryData> TotalSummaries { get; } = new List<GridTotalSummaryData>();

		protected virtual ColumnFilterInfoBase CreateColumnFilterInfo() => new ListColumnFilterInfo(this);
	}

	public class GridColumnBase : ColumnBase { }
	public class GridColumn : GridColumnBase { }

	public abstract class ColumnFilterInfoBase
	{
		protected ColumnFilterInfoBase(ColumnBase column) { Column = column; }
		protected ColumnBase Column { get; }
	}

	public class ListColumnFilterInfo : ColumnFilterInfoBase
	{
		public ListColumnFilterInfo(ColumnBase column) : base(column) { }
		/// <summary>
		/// Returns an empty list whatever addShowAllItem is. DevExpress fills this list with the
		/// filter popup's default entries.
		/// </summary>
		protected virtual List<object> GetDefaultItems(bool addShowAllItem) => new List<object>();
	}

	public class CustomComboBoxItem
	{
		public object DisplayValue { get; set; }
		public object EditValue { get; set; }
		public override string ToString() => DisplayValue?.ToString() ?? "";
	}

	public class CheckedListColumnFilterInfo : ColumnFilterInfoBase { public CheckedListColumnFilterInfo(ColumnBase column) : base(column) { } }
	public class CustomColumnFilterInfo : ColumnFilterInfoBase { public CustomColumnFilterInfo(ColumnBase column) : base(column) { } }
	public class ExcelColumnFilterInfo : ColumnFilterInfoBase { public ExcelColumnFilterInfo(ColumnBase column) : base(column) { } }
	public class ExcelSmartColumnFilterInfo : ColumnFilterInfoBase { public ExcelSmartColumnFilterInfo(ColumnBase column) : base(column) { } }
	public class GridExpandColumn : GridColumn { }
}
