/*
 * Maps purchase orders to the shared trade-document table through its category filter and adds no
 * members beyond the inherited line handling.
 */
using Worm;
using Worm.Attachments;
using Worm.Notification;
using Worm.Revisions;
using Hydra.Core;
using Hydra.Enova;
using System.Linq.Expressions;
using Worm.Authentication;
using Worm.Features;



namespace Lorvirix.Manufacture.Business
{
	[DbTable( "DokHandlowe", "Kategoria=303", TableFlags.IgnoreCompany )]
	public class PurchaseOrder : LinedDocument<PurchaseOrder, PurchaseOrderLine>
	{
		public PurchaseOrder()
		{
		}
	}
}
