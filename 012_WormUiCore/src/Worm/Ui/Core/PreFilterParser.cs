using System;

namespace Worm.Ui.Core {
	/// <summary>Makes the filter an expression such as "Equals(1)", "In(1,2)", "Between(1,5)", "Period(ThisMonth)" or "Query(...)" stands for.</summary>
	public static class PreFilterParser {
		public static FilterBase CreateFilter(UiFilter uiFilter) {
			var expression = uiFilter.Expression ?? "";
			var open = expression.IndexOf('(');
			var name = open < 0 ? expression.Trim() : expression.Substring(0, open).Trim();
			var arguments = open < 0 ? "" : expression.Substring(open + 1, Math.Max(0, expression.LastIndexOf(')') - open - 1));
			if (uiFilter.Type == UiFilterType.Query || name == "Query") return new QueryFilter(uiFilter, name, arguments);
			switch (name) {
				case "Period": return new PeriodFilter(arguments, uiFilter);
				case "Between": return new BetweenFilter(uiFilter, name, arguments);
				case "In":
				case "NotIn": return new InFilterBase(uiFilter, name, arguments);
				case "Parameter": return new Reports.ParameterFilter(uiFilter, name, arguments);
				case "": return null;
				default: return new OneArgumentFilter(uiFilter, name, arguments);
			}
		}
	}
}
