using System;

namespace Worm {
	/// <summary>An object that records who created it and when.</summary>
	public interface ICreated {
		string CreatedBy { get; }
		DateTime? CreatedDate { get; }
	}
}
