/*
 * Pairs a custom control with a data grid in one object.
 */
namespace Worm.Ui.Core {
	public class CustomControl2Args {
		public UiCustomControl CustomControl { get; set; }
		public IDataGrid DataGrid { get; set; }
	}
}
