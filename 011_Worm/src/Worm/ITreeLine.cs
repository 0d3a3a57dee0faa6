using System.Collections.Generic;

namespace Worm {
	/// <summary>A line of a tree (BOM lines): its parent and the check of a drop onto it.</summary>
	public interface ITreeLine : IDbObject {
		ITreeLine Parent { get; set; }
		string TreeLineNr { get; }
		Result CanBeParentOf(IEnumerable<ITreeLine> nodes);
	}
}
