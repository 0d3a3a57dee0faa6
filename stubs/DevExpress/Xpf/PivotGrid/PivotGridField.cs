// Stand-in for DevExpress PivotGrid fields (commercial, not served): only the members this project uses.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Data;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Xpf.PivotGrid
{
	public enum FieldArea { RowArea, ColumnArea, FilterArea, DataArea }
	[Flags] public enum FieldAllowedAreas { None = 0, RowArea = 1, ColumnArea = 2, FilterArea = 4, DataArea = 8, All = 15 }
	public enum FieldRowTotalsLocation { Near, Far, Tree }
	public enum FieldColumnTotalsLocation { Near, Far }
	public enum FieldGroupInterval { Default, Date, DateDay, DateDayOfWeek, DateDayOfYear, DateWeekOfMonth, DateWeekOfYear, DateMonth, DateQuarter, DateYear }
	public enum FieldSummaryType { Count, Sum, Min, Max, Average, StdDev, StdDevp, Var, Varp, Custom }
	public enum FieldSummaryDisplayType { Default, AbsoluteVariation, PercentVariation, PercentOfColumn, PercentOfRow, PercentOfColumnGrandTotal, PercentOfRowGrandTotal, PercentOfGrandTotal, RankInColumnSmallestToLargest, RankInRowSmallestToLargest, RankInColumnLargestToSmallest, RankInRowLargestToSmallest, Index }
	public enum FieldUnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
	public enum FieldFilterType { Excluded, Included }
	public enum FieldSortOrder { Ascending, Descending }
	public enum UnboundExpressionMode { Default, DataSource, UseSummaryValues, UseAggregateFunctions }
	public enum AllowHideFieldsType { Never, Always, WhenCustomizationFormVisible }

	public class PivotGridField : Core.DXFrameworkContentElement
	{
		public static readonly DependencyProperty AreaProperty = Dp.Reg<PivotGridField>("Area", typeof(FieldArea));
		public static readonly DependencyProperty CaptionProperty = Dp.Reg<PivotGridField>("Caption", typeof(string));
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(PivotGridField), new PropertyMetadata(true));
		public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(PivotGridField), new PropertyMetadata(100.0));
		public static readonly DependencyProperty SummaryTypeProperty = Dp.Reg<PivotGridField>("SummaryType", typeof(FieldSummaryType));
		public static readonly DependencyProperty SummaryDisplayTypeProperty = Dp.Reg<PivotGridField>("SummaryDisplayType", typeof(FieldSummaryDisplayType));
		public static readonly DependencyProperty GroupIntervalProperty = Dp.Reg<PivotGridField>("GroupInterval", typeof(FieldGroupInterval));
		public static readonly DependencyProperty CellFormatProperty = Dp.Reg<PivotGridField>("CellFormat", typeof(string));

		readonly PivotGridFieldBase _internal;

		public PivotGridField() { _internal = new PivotGridFieldBase(this); }

		public FieldArea Area { get => (FieldArea)GetValue(AreaProperty); set => SetValue(AreaProperty, value); }
		public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
		public bool Visible { get => (bool)GetValue(VisibleProperty); set => SetValue(VisibleProperty, value); }
		public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
		public FieldSummaryType SummaryType { get => (FieldSummaryType)GetValue(SummaryTypeProperty); set => SetValue(SummaryTypeProperty, value); }
		public FieldSummaryDisplayType SummaryDisplayType { get => (FieldSummaryDisplayType)GetValue(SummaryDisplayTypeProperty); set => SetValue(SummaryDisplayTypeProperty, value); }
		public FieldGroupInterval GroupInterval { get => (FieldGroupInterval)GetValue(GroupIntervalProperty); set => SetValue(GroupIntervalProperty, value); }
		public string CellFormat { get => (string)GetValue(CellFormatProperty); set => SetValue(CellFormatProperty, value); }
		public string FieldName { get; set; }
		public PivotGridControl PivotGrid { get; internal set; }
		public int AreaIndex { get; set; } = -1;
		public FieldAllowedAreas AllowedAreas { get; set; } = FieldAllowedAreas.All;
		public FieldUnboundColumnType UnboundType { get; set; }
		public string UnboundExpression { get; set; }
		public bool AllowUnboundExpressionEditor { get; set; }
		public FieldSortOrder SortOrder { get; set; }
		public PivotGridField SortByField { get; set; }
		public bool ShowTotals { get; set; } = true;
		public bool ExpandedInFieldsGroup { get; set; } = true;
		public double Height { get; set; }
		public string ValueFormat { get; set; }
		public DataTemplate CellTemplate { get; set; }
		public DataTemplate ValueTemplate { get; set; }
		public PivotGridFieldFilterValues FilterValues { get; } = new PivotGridFieldFilterValues();
		public bool IsFiltered => FilterValues.HasFilter;

		public PivotGridFieldBase GetInternalField() => _internal;
	}

	public class PivotGridFieldFilterValues
	{
		public FieldFilterType FilterType { get; set; }
		public ObservableCollection<object> Values { get; } = new ObservableCollection<object>();
		public object[] ValuesIncluded => FilterType == FieldFilterType.Included ? new System.Collections.Generic.List<object>(Values).ToArray() : new object[0];
		public object[] ValuesExcluded => FilterType == FieldFilterType.Excluded ? new System.Collections.Generic.List<object>(Values).ToArray() : new object[0];
		public bool HasFilter => Values.Count > 0 || FilterType == FieldFilterType.Included;

		public void Add(object value) => Values.Add(value);
	}
}
