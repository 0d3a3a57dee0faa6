using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	/// <summary>An order from a customer (trade documents of category 302).</summary>
	[DbTable("DokHandlowe", "Kategoria=302", Schema = "")]
	public class SalesOrderDocument : LinedDocument<SalesOrderDocument, SalesOrderDocumentLine> {
		public SalesOrderDocument() {
			Category = 302;
		}
	}
}
