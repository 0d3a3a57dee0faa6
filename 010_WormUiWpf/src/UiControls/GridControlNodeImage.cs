/*
 * Picks tree-list node images: the first cell's column, a GridColumnEx, names a row member whose
 * value is looked up as a PNG file image, then as a resource image; null when anything is missing.
 */
using System.Linq;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Worm.Ui.Core;
using Worm.Ui.Wpf.Helpers;

namespace Worm.Ui.Wpf.UiControls
{
	public class GridControlNodeImage : TreeListNodeImageSelector
	{
		public override ImageSource Select(TreeListRowData rowData)
		{
			object rawData = rowData.Row;
			var data = rowData.CellData?.FirstOrDefault();
			if (data == null)
			{
				return null;
			}
			
			string path = ((GridColumnEx)data.Column).Icon;
			if (path==null)return null;
			var icon = rawData.GetMemberValue(path);
			return icon==null ? null : (WpfProvider.GetFileImage(icon + ".png") ?? WpfProvider.GetResImage(icon.ToString()));
		}
	}
}
