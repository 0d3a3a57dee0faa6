using System.Collections.Generic;

namespace Worm {
	/// <summary>An object whose related objects change with it (a form snapshots them to undo).</summary>
	public interface IRelatable {
		IEnumerable<IDbObject> GetRelated();
	}
}
