using System;

namespace Worm {
	/// <summary>Caching of a type's objects: mode, the most objects kept, seconds an object stays.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DbCacheAttribute : Attribute {
		public CacheMode Mode { get; }
		public int Size { get; }
		public int Timeout { get; }

		public DbCacheAttribute(CacheMode mode, int size, int timeout) {
			Mode = mode;
			Size = size;
			Timeout = timeout;
		}
	}
}
