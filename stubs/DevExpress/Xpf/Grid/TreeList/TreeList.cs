// Stand-in for DevExpress Grid.TreeList (commercial, not served): only the members this project uses.
using System.Collections.Generic;

namespace DevExpress.Xpf.Grid.TreeList
{
	public class TreeListRowData : RowData
	{
		public TreeListRowData(object row, IList<GridCellData> cellData) : base(row) { CellData = cellData; }
		public IList<GridCellData> CellData { get; }
	}

	public class TreeListDataProvider
	{
		public TreeListDataProvider(TreeListView view) { View = view; }
		public TreeListView View { get; }
		public TreeListNode GetNodeByRowHandle(int rowHandle) => View.GetNodeByRowHandle(rowHandle);
	}
}
