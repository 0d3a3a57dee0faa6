/*
 * Two named source kinds, Selection and DataContext; nothing more is defined.
 */
namespace Worm.Ui.Core {
	public enum ActionSourceType {
		Selection,
		DataContext
	}
}
