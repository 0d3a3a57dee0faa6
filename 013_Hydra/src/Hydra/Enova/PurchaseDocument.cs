using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>A purchase invoice (a trade document).</summary>
	[DbTable("DokHandlowe", Schema = "")]
	public class PurchaseDocument : DbObject<PurchaseDocument>, IDocument {
		[DbField("NumerPelny", 50)]
		public string Shortcut { get; set; }
	}
}
