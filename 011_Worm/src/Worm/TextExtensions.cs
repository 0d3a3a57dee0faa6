using System;
using System.Linq;

namespace Worm {
	public static class TextExtensions {
		public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

		/// <summary>Cuts the string to at most maxLength characters, ending it with "..." when cut.</summary>
		public static string Ellipsis(this string value, int maxLength) {
			return value == null || value.Length <= maxLength ? value : value.Substring(0, Math.Max(0, maxLength - 3)) + "...";
		}

		/// <summary>The letters, digits and underscores of the string (safe in an SQL object name).</summary>
		public static string RemoveUnsafeChars(this string value) {
			return value == null ? null : new string(value.Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
		}
	}
}
