using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Worm.Queryable {
	/// <summary>A group of elements under a key, made by hand (as IGrouping).</summary>
	public class Grouping<TKey, TElement> : IGrouping<TKey, TElement> {
		private readonly List<TElement> _elements;

		public Grouping(TKey key, IEnumerable<TElement> elements) {
			Key = key;
			_elements = elements.ToList();
		}

		public TKey Key { get; }

		public IEnumerator<TElement> GetEnumerator() => _elements.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
