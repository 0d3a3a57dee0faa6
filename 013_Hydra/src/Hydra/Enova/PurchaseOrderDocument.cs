using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>An order to a supplier (trade documents of category 303).</summary>
	[DbTable("DokHandlowe", "Kategoria=303", Schema = "")]
	public class PurchaseOrderDocument : LinedDocument<PurchaseOrderDocument, PurchaseOrderDocumentLine> {
		public PurchaseOrderDocument() {
			Category = 303;
		}
	}
}
