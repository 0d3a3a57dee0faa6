using System.Text.RegularExpressions;

namespace Worm {
	public static class QueryExtensions {
		/// <summary>SQL LIKE: % any text, _ one character (case-insensitive); in queries it becomes LIKE.</summary>
		public static bool Like(this string value, string pattern) {
			if (value == null || pattern == null)
				return false;
			string regex = "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$";
			return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}
	}
}
