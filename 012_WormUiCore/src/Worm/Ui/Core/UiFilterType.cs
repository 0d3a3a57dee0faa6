/*
 * UiFilter.Type values; a filter whose XML lacks Type gets Default.
 */
namespace Worm.Ui.Core {
	public enum UiFilterType {
		Default,
		Standard,
		Filter,
		Optional,
		Query,
		TwoArguments
	}
}
