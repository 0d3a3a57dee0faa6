using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A store (table Magazyny).</summary>
	[DbTable("Magazyny", Schema = "")]
	public class Store : NamedEnovaObject<Store>, IStore {
	}
}
