/*
 * Turns a UiFilter's expression text into a filter object. The word before the first parenthesis
 * picks the filter class. The text between that parenthesis and the last closing one becomes the
 * raw arguments. A filter of Query type always yields a QueryFilter, whatever its expression.
 */
using System;

namespace Worm.Ui.Core {
	/// <summary>Makes the filter an expression such as "Equals(1)", "In(1,2)", "Between(1,5)", "Period(ThisMonth)" or "Query(...)" stands for.</summary>
	public static class PreFilterParser {
		public static FilterBase CreateFilter(UiFilter uiFilter) {
			var expression = uiFilter.Expression ?? "";
			var open = expression.IndexOf('(');
			var name = open < 0 ? expression.Trim() : expression.Substring(0, open).Trim();
			// For "In(1,2)" the name is "In" and the arguments are "1,2". With no closing
			// parenthesis, Math.Max keeps the length at zero, so the arguments are empty.
			var arguments = open < 0 ? "" : expression.Substring(open + 1, Math.Max(0, expression.LastIndexOf(')') - open - 1));
			if (uiFilter.Type == UiFilterType.Query || name == "Query") return new QueryFilter(uiFilter, name, arguments);
			switch (name) {
				case "Period": return new PeriodFilter(arguments, uiFilter);
				case "Between": return new BetweenFilter(uiFilter, name, arguments);
				case "In": return new InFilter(uiFilter, name, arguments);
				case "NotIn": return new NotInFilter(uiFilter, name, arguments);
				case "Equals": return new EqualsFilter(uiFilter, name, arguments);
				case "NotEquals": return new NotEqualsFilter(uiFilter, name, arguments);
				case "Like": return new LikeFilter(uiFilter, name, arguments);
				case "NotLike": return new NotLikeFilter(uiFilter, name, arguments);
				case "LessOrEqual": return new LessOrEqualFilter(uiFilter, name, arguments);
				case "GreaterOrEqual": return new GreaterOrEqualFilter(uiFilter, name, arguments);
				case "Less":
				case "LessThan": return new LessThanFilter(uiFilter, name, arguments);
				case "Greater":
				case "GreaterThan": return new GreaterThanFilter(uiFilter, name, arguments);
				case "Parameter": return new Reports.ParameterFilter(uiFilter, name, arguments);
				// A blank expression gives no filter, and any unknown name falls back to a
				// one-value comparison.
				case "": return null;
				default: return new OneArgumentFilter(uiFilter, name, arguments);
			}
		}
	}
}
