/*
 * Values of UitAction's UitActionContext; None is zero, the default.
 */
namespace Worm.Ui.Core {
	public enum UitActionContext {
		None,
		Object,
		DataRow,
		SelectedRows,
		AllSelectedRows,
		Grid,
		Source
	}
}
