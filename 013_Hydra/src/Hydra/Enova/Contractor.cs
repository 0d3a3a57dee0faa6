using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A contractor: customer or supplier (table Kontrahenci).</summary>
	[DbTable("Kontrahenci", Schema = "")]
	public class Contractor : NamedEnovaObject<Contractor>, IContractor {
	}
}
