/*
 * Sort directions; Ascending and Descending share the values of Asc and Desc.
 */
namespace Worm.Ui.Core {
	public enum UiSortOrder {
		Asc,
		Desc,
		Ascending = Asc,
		Descending = Desc
	}
}
