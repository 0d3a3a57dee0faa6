// Stand-in for DevExpress XtraGrid (commercial, not served): only the members this project uses.
namespace DevExpress.XtraGrid
{
	public enum ColumnGroupInterval { Default, Value, Date, DateMonth, DateYear, DateRange, Alphabetical, DisplayText }
}
