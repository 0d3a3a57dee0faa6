using System.Collections;
using System.Collections.Generic;

namespace Worm {
	/// <summary>A query of objects of one type, not yet run.</summary>
	public interface IDbObjectCommand : IEnumerable {
		TableAdapter Adapter { get; }
		int Count();
		IDbSet Load();
		IEnumerable<IDbObject> AsEnumerable();
		/// <summary>Whether the object meets the query's conditions (null when they cannot be tested in memory).</summary>
		bool? IsMatch(object obj);
	}
}
