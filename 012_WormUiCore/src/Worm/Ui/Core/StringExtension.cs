using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Worm.Ui.Core {
	public static class StringExtension {
		private static long _counter = System.DateTime.UtcNow.Ticks / 10000;

		/// <summary>The prefix followed by a number not given before in this process, e.g. "AC638712...".</summary>
		public static string GetUniqueName(this string prefix) {
			return prefix + Interlocked.Increment(ref _counter);
		}

		/// <summary>Whether the text matches the SQL LIKE pattern (% any text, _ one character).</summary>
		public static bool Like(string value, string pattern) => QueryExtensions.Like(value, pattern);

		/// <summary>A permission id that stays the same for the same name in every run (FNV-1a of the text).</summary>
		public static int GetUniquePermitionId(this string name) {
			unchecked {
				var hash = 2166136261;
				foreach (var c in name) hash = (hash ^ c) * 16777619;
				return (int)(hash & 0x7FFFFFFF);
			}
		}

		/// <summary>The printouts of the template's views the logged user sees (a user's or role's view before the default one of its name).</summary>
		public static IEnumerable<UiDbObjectReport> LoadPrints(this string templateName) =>
			UserView.LoadUserViews(templateName).GroupBy(v => v.ViewName).Select(g => g.First().Container)
				.Where(c => c != null).SelectMany(c => c.Items.OfType<UiDbObjectReport>());
	}
}
