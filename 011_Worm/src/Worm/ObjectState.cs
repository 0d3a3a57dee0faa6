using System.ComponentModel;

namespace Worm {
	/// <summary>The stored Status of an object (1 = active, as the SQL conditions test it).</summary>
	public enum ObjectState {
		[Description("Pusty")]
		Clear = 0,
		[Description("Aktywny")]
		Active = 1,
		[Description("Zablokowany")]
		Inactive = 2
	}
}
