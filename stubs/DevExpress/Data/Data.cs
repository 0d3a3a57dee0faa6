// Stand-in for DevExpress Data (commercial, not served): only the members this project uses.
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.Data
{
	public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
	public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
	public enum ColumnSortOrder { None, Ascending, Descending }

	public static class UnboundColumnTypeExtensions
	{
		public static Type GetColumnDataType(this UnboundColumnType type) => type switch {
			UnboundColumnType.Integer => typeof(int),
			UnboundColumnType.Decimal => typeof(decimal),
			UnboundColumnType.DateTime => typeof(DateTime),
			UnboundColumnType.String => typeof(string),
			UnboundColumnType.Boolean => typeof(bool),
			_ => typeof(object)
		};
	}

	public interface IDataColumnInfo
	{
		Type FieldType { get; }
		string UnboundExpression { get; }
	}

	public class DataController
	{
		readonly Func<IList> _rows;
		readonly HashSet<int> _collapsed = new HashSet<int>();

		public DataController(Func<IList> rows) { _rows = rows; }

		public int GetListSourceRowIndex(int controllerRow) => controllerRow >= 0 && controllerRow < _rows().Count ? controllerRow : -1;
		/// <summary>
		/// Copies the rows in source order with no filtering or sorting, unlike DevExpress.
		/// </summary>
		public IList GetAllFilteredAndSortedRows() => new ArrayList(_rows());
		public void CollapseRow(int controllerRow) => _collapsed.Add(controllerRow);

		public ExpressionEvaluator CreateExpressionEvaluator(CriteriaOperator criteria, bool throwOnError, out Exception error)
		{
			// Never reports an error and ignores throwOnError; the criteria are not checked here.
			error = null;
			return new ExpressionEvaluator(criteria);
		}
	}
}
