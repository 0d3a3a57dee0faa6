/*
 * Tells whether a pivot filter's listed values are excluded or included.
 */
namespace Worm.Ui.Core {
	public enum PivotFilterType {
		Excluded,
		Included
	}
}
