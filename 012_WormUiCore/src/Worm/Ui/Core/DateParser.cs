/*
 * Period text becomes a DatePeriod in three calls made in order: split, map words to lower-case
 * keys, then build the range. Both bounds are whole, inclusive dates. Word periods count from
 * DateTime.Today, so they shift with the day the code runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Worm.Ui.Core {
	/// <summary>
	/// Reads a period text: "2024-01-01...2024-01-31", a period word ("thismonth", "ten miesiąc"), or a
	/// date or period word with an interval word ("2024-05-01...month": from the date on, a month long).
	/// </summary>
	public static class DateParser {
		/// <summary>
		/// The lookup ignores case, so "Ten Miesiąc" gives "thismonth"; text not listed is only
		/// lower-cased, which the case-sensitive switches below need.
		/// </summary>
		private static readonly Dictionary<string, string> DisplayKeys = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
			{ "dzisiaj", "today" }, { "teraz", "now" }, { "wczoraj", "yesterday" }, { "jutro", "tomorrow" },
			{ "poprzedni tydzień", "lastweek" }, { "ten tydzień", "thisweek" }, { "następny tydzień", "nextweek" },
			{ "poprzedni miesiąc", "lastmonth" }, { "ten miesiąc", "thismonth" }, { "następny miesiąc", "nextmonth" },
			{ "poprzedni rok", "lastyear" }, { "ten rok", "thisyear" }, { "następny rok", "nextyear" },
			{ "dzień", "day" }, { "tydzień", "week" }, { "miesiąc", "month" }, { "kwartał", "quarter" }, { "rok", "year" }
		};

		/// <summary>The parts of the text separated by "..." or commas, trimmed (none for an empty text).</summary>
		public static string[] SplitPeriodDates(string text) =>
			string.IsNullOrWhiteSpace(text) ? new string[0] : text.Split(new[] { "...", "," }, StringSplitOptions.None).Select(p => p.Trim()).ToArray();

		/// <summary>The parts with Polish words replaced by their keys ("ten miesiąc" gives "thismonth").</summary>
		public static string[] DateQuantDisplaysToKeys(string[] parts) =>
			parts.Select(p => DisplayKeys.TryGetValue(p, out var key) ? key : p.ToLowerInvariant()).ToArray();

		/// <summary>The period the parts stand for, or null when they make none.</summary>
		public static DatePeriod GetDatePeriod(string[] parts) {
			// More than two parts make no period; e.g. "a,b,c" splits into three parts and gives
			// null.
			if (parts == null || parts.Length == 0 || parts.Length > 2) return null;
			var first = GetPeriod(parts[0]);
			// An empty second part, as "2024-05-01..." splits into, leaves the first part's period
			// alone.
			if (parts.Length == 1 || string.IsNullOrEmpty(parts[1])) return first;
			var second = GetPeriod(parts[1]);
			if (first != null && second != null) return new DatePeriod(first.DateFrom, second.DateTo);
			// Second part as an interval: the end is one interval on, less a day; e.g. 2024-05-01
			// with "month" gives 2024-05-01 to 2024-05-31.
			if (first != null && AddInterval(first.DateFrom, parts[1], 1) is DateTime end) return new DatePeriod(first.DateFrom, end.AddDays(-1));
			// First part as an interval counts back from the second's end; e.g. "month" with
			// 2024-05-31 gives 2024-04-30, plus a day, so 2024-05-01 to 2024-05-31.
			if (second != null && AddInterval(second.DateTo, parts[0], -1) is DateTime start) return new DatePeriod(start.AddDays(1), second.DateTo);
			return null;
		}

		private static DatePeriod GetPeriod(string part) {
			var today = DateTime.Today;
			// Days since Monday: DayOfWeek counts Sunday as 0, so Sunday gives (0+6)%7 = 6 and
			// Wednesday gives 2, making weeks run Monday to Sunday.
			var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			var month = new DateTime(today.Year, today.Month, 1);
			var year = new DateTime(today.Year, 1, 1);
			switch (part) {
				case "today": case "now": return new DatePeriod(today, today);
				case "yesterday": return new DatePeriod(today.AddDays(-1), today.AddDays(-1));
				case "tomorrow": return new DatePeriod(today.AddDays(1), today.AddDays(1));
				case "lastweek": return new DatePeriod(monday.AddDays(-7), monday.AddDays(-1));
				case "thisweek": return new DatePeriod(monday, monday.AddDays(6));
				case "nextweek": return new DatePeriod(monday.AddDays(7), monday.AddDays(13));
				case "lastmonth": return new DatePeriod(month.AddMonths(-1), month.AddDays(-1));
				case "thismonth": return new DatePeriod(month, month.AddMonths(1).AddDays(-1));
				case "nextmonth": return new DatePeriod(month.AddMonths(1), month.AddMonths(2).AddDays(-1));
				case "lastyear": return new DatePeriod(year.AddYears(-1), year.AddDays(-1));
				case "thisyear": return new DatePeriod(year, year.AddYears(1).AddDays(-1));
				case "nextyear": return new DatePeriod(year.AddYears(1), year.AddYears(2).AddDays(-1));
			}
			// The current culture is tried only when the invariant one fails, so "01/02/2024"
			// reads as 2 January even where day comes first; any time of day is dropped.
			return DateTime.TryParse(part, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) || DateTime.TryParse(part, out date)
				? new DatePeriod(date.Date, date.Date) : null;
		}

		private static DateTime? AddInterval(DateTime date, string interval, int sign) {
			switch (interval) {
				case "day": return date.AddDays(sign);
				case "week": return date.AddDays(7 * sign);
				// AddMonths keeps to the month's last day: 2024-01-31 with "month" gives
				// 2024-02-29, so that period ends 2024-02-28.
				case "month": return date.AddMonths(sign);
				case "quarter": return date.AddMonths(3 * sign);
				case "year": return date.AddYears(sign);
			}
			return null;
		}
	}
}
