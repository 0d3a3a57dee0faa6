using System.Collections;

namespace Worm {
	/// <summary>A query of objects of one type, not yet run.</summary>
	public interface IDbObjectCommand : IEnumerable {
		TableAdapter Adapter { get; }
		int Count();
	}
}
