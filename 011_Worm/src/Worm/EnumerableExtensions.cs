using System;
using System.Collections.Generic;

namespace Worm {
	public static class EnumerableExtensions {
		/// <summary>Runs the action on each item, in order.</summary>
		/// <summary>Whether the sequence has no item.</summary>
		public static bool IsEmpty(this System.Collections.IEnumerable items) => !items.GetEnumerator().MoveNext();

		public static void ForEach<T>(this IEnumerable<T> items, Action<T> action) {
			foreach (T item in items)
				action(item);
		}
	}
}
