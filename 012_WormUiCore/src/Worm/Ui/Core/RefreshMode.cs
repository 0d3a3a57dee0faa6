/*
 * Names the refresh modes, from None up to FullReload and AloneRecord.
 */
namespace Worm.Ui.Core {
	public enum RefreshMode {
		None,
		SelectedRows,
		AllRows,
		FullRefresh,
		FullReload,
		AloneRecord
	}
}
