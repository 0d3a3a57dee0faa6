/*
 * A customer order line with no fields beyond DocumentLine's.
 */
using Hydra.Core;

namespace Hydra.Enova {
	public class SalesOrderDocumentLine : DocumentLine<SalesOrderDocument, SalesOrderDocumentLine> {
	}
}
