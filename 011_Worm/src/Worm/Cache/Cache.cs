using System;
using System.Collections.Generic;

namespace Worm.Cache {
	/// <summary>Values kept by key (compared by the given comparer), filled once by the preload function at first use.</summary>
	public class Cache<TKey, TValue> : ICache<TKey, TValue> {
		private readonly Dictionary<TKey, TValue> _items;
		private Lazy<bool> _preload;

		public Cache(IEqualityComparer<TKey> comparer) {
			_items = new Dictionary<TKey, TValue>(comparer);
		}

		/// <summary>Sets what fills the cache; it runs once, when the cache is first read.</summary>
		public Cache<TKey, TValue> Preload(Func<IDictionary<TKey, TValue>> load) {
			_preload = new Lazy<bool>(() => {
				foreach (var pair in load() ?? new Dictionary<TKey, TValue>())
					_items[pair.Key] = pair.Value;
				return true;
			});
			return this;
		}

		public IReadOnlyDictionary<TKey, TValue> Items {
			get {
				_ = _preload?.Value;
				return _items;
			}
		}

		public TValue Get(TKey key) => Items.TryGetValue(key, out var value) ? value : default;
	}
}
