using System.Collections.Generic;

namespace Worm.Cache {
	/// <summary>Values kept by key.</summary>
	public interface ICache<TKey, TValue> {
		IReadOnlyDictionary<TKey, TValue> Items { get; }
		/// <summary>The value of the key; default when the cache has none.</summary>
		TValue Get(TKey key);
	}
}
