using System.Collections.Concurrent;

namespace Worm {
	/// <summary>Objects of one table kept by id; used when the table is cached.</summary>
	public class ObjectCache {
		private readonly ConcurrentDictionary<int, IDbObject> _objects = new ConcurrentDictionary<int, IDbObject>();

		public bool TryGet(int id, out IDbObject obj) => _objects.TryGetValue(id, out obj);
		public void Add(IDbObject obj) => _objects[obj.Id] = obj;
		public bool Remove(int id) => _objects.TryRemove(id, out _);
		public void Clear() => _objects.Clear();
		public System.Collections.Generic.IEnumerable<IDbObject> Objects => _objects.Values;
	}
}
