using Worm;
using Worm.Authentication;

namespace Hydra.Enova {
	/// <summary>An Enova operator (table Operators), whose login opens the Enova company.</summary>
	[DbTable("Operators", Schema = "")]
	public class Operator : UserBase<Operator> {
	}
}
