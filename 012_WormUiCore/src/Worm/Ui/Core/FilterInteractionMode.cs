/*
 * Two ways of working with filters: simple or advanced.
 */
namespace Worm.Ui.Core {
	public enum FilterInteractionMode {
		Simple,
		Advanced
	}
}
