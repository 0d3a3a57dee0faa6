/*
 * Clause operators: comparisons, ranges, text matches, list membership, and null or empty tests.
 */
namespace Worm.Ui.Core {
	public enum UiClauseType {
		Equals,
		DoesNotEqual,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual,
		Between,
		NotBetween,
		Contains,
		DoesNotContain,
		BeginsWith,
		EndsWith,
		Like,
		NotLike,
		IsNull,
		IsNotNull,
		AnyOf,
		NoneOf,
		IsNullOrEmpty,
		IsNotNullOrEmpty
	}
}
