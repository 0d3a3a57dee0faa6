using Worm;

namespace Hydra.Enova {
	/// <summary>A definition of relations between trade documents (table DefRelHandlowych).</summary>
	[DbTable("DefRelHandlowych", Schema = "")]
	public class RelationDef : NamedEnovaObject<RelationDef> {
	}
}
