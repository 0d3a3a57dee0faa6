// Stand-in for DevExpress XtraPivotGrid (commercial, not served): only the members this project uses.
using System.Collections.Generic;

namespace DevExpress.XtraPivotGrid
{
	public class PivotDrillDownDataSource
	{
		readonly IList<object> _rows;
		public PivotDrillDownDataSource(IList<object> rows) { _rows = rows; }
		public int RowCount => _rows.Count;
		public PivotDrillDownDataRow this[int index] => new PivotDrillDownDataRow(_rows[index]);
	}

	public class PivotDrillDownDataRow
	{
		readonly object _row;
		public PivotDrillDownDataRow(object row) { _row = row; }

		public object this[Xpf.PivotGrid.PivotGridField field]
		{
			get => _row.GetType().GetProperty(field.FieldName)?.GetValue(_row);
			set => _row.GetType().GetProperty(field.FieldName)?.SetValue(_row, value);
		}
	}

	public class PivotGridFieldBase : DevExpress.Data.IDataColumnInfo
	{
		readonly Xpf.PivotGrid.PivotGridField _owner;
		public PivotGridFieldBase(Xpf.PivotGrid.PivotGridField owner) { _owner = owner; }
		/// <summary>
		/// FieldType is always object in this stub, whereas DevExpress reports the field's data
		/// type.
		/// </summary>
		public System.Type FieldType => typeof(object);
		public string UnboundExpression => _owner.UnboundExpression;
	}
}
