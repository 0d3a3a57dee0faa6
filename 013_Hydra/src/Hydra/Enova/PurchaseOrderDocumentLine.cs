/*
 * A line of a supplier order, with its own date (column Data).
 */
using System;
using Hydra.Core;
using Worm;

namespace Hydra.Enova {
	public class PurchaseOrderDocumentLine : DocumentLine<PurchaseOrderDocument, PurchaseOrderDocumentLine> {
		[DbField("Data")]
		public DateTime Date { get; set; }
	}
}
