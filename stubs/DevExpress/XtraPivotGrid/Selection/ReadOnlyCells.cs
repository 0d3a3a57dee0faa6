// Stand-in for DevExpress XtraPivotGrid.Selection (commercial, not served): only the members this project uses.
using System.Collections.ObjectModel;
using System.Drawing;

namespace DevExpress.XtraPivotGrid.Selection
{
	public class ReadOnlyCells : Collection<Point> { }
}
