using System;

namespace Worm {
	/// <summary>An object identified also by a Guid.</summary>
	public interface IGuidObject {
		Guid Guid { get; set; }
	}
}
