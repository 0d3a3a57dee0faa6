using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Worm.Ui.Core.Reports {
	/// <summary>A parameter (@Name) an SQL text refers to.</summary>
	public class SqlQueryFilter {
		private static readonly Regex Parameter = new Regex(@"(?<!@)@([A-Za-z_]\w*)");

		public string Name { get; private set; }

		/// <summary>The distinct parameters of the text in their first order.</summary>
		public static IEnumerable<SqlQueryFilter> Parse(string sql) =>
			string.IsNullOrEmpty(sql) ? Enumerable.Empty<SqlQueryFilter>()
				: Parameter.Matches(sql).Cast<Match>().Select(m => m.Groups[1].Value).Distinct().Select(n => new SqlQueryFilter { Name = n }).ToList();
	}
}
