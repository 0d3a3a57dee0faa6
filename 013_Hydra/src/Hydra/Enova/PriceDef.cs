using Worm;

namespace Hydra.Enova {
	/// <summary>A price definition, e.g. Podstawowa, Ostatnia zakupu (table DefCen).</summary>
	[DbTable("DefCen", Schema = "")]
	public class PriceDef : NamedEnovaObject<PriceDef> {
	}
}
