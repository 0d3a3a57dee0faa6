/*
 * Keeps purchase demand records that link a manufacture line to a required item, and optionally a
 * work order, work order line and supplier. Demand is rebuilt per manufacture by clearing the old
 * records, expanding the BOM for the quantity still to do, and saving the lines with a positive
 * requirement. After records are removed or added, each affected item's required quantity is
 * recalculated. Positive demands can be turned into purchase order documents, one for each store
 * and supplier pair. Loaders prefill the lazy reference caches of the records they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClientCenter;
using Hydra.Core;
using Hydra.Enova;
using Hydra.Enova.Kernel;
using Worm;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Features;
using Worm.Revisions;
using Worm.Settings;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
	/// <summary>
	/// Biznesowy obiekt zapotrzebowania na towar, takie jak Zamówień od dostawcy i Zamówienia Wewnętrzne Własne (produkcja).
	/// </summary>
	[DbTable("Purchase", "(Type in (0))")]
	[Permission(1013)]
	public class Purchase: PurchaseBase<Purchase>
	{
		/// <summary>
		/// Tworzy nowy obiekt zapotrzbowania.
		/// </summary>
		public Purchase() { Type = PurchaseType.Manufacture; }
		private Manufacture _parent;
		private WorkOrder _workOrder;
		private WorkOrderLine _workOrderLine;
		private Contractor _supplier;

		#region CalcProperties
		/// <summary>
		/// Zwraca/ustawia bieżącą Produkcję dla zapotrzebowania.
		/// </summary>
		public Manufacture Manufacture
		{
			get { return _parent ?? (_parent = DbObject<Manufacture>.GetOrCreate(ParentId)); }
			set
			{
				// Assigning the same instance does nothing. Assigning null only clears the cache
				// and leaves ParentId and Unit unchanged.
				if (value == _parent) return;
				_parent = value;
				if (_parent == null)
					return;
				ParentId = _parent.Id;
				// The demand takes the unit of its manufacture line.
				Unit = _parent.Unit;
			}
		}

		/// <summary>
		/// Zwraca/ustawia Zlecenie Produkcyjne dla zapotrzebowania.
		/// </summary>
		public WorkOrder WorkOrder
		{
			get
			{
				return _workOrder ?? (_workOrder = DbObject<WorkOrder>.Get(WorkOrderId));
			}
			set
			{
				_workOrder = value;
				// With no work order, the id is set to NullId rather than null.
				WorkOrderId = _workOrder?.Id ?? NullId;
				OnPropertyChanged("WorkOrder");
			}
		}

		/// <summary>
		/// Zwraca/ustawia Operację w Zleceniu Produkcyjnym dla zapotrzebowania.
		/// </summary>
		public WorkOrderLine WorkOrderLine
		{
			get
			{
				return _workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.Get(WorkOrderLineId));
			}
			set
			{
				_workOrderLine = value;
				if (_workOrderLine == null)
					WorkOrderLineId = null;
				else
				{
					WorkOrderLineId = _workOrderLine.Id;
					// Setting a line also sets its work order, so the two stay consistent.
					WorkOrder = _workOrderLine.WorkOrder;
				}
			}
		}

		public string WorkOrderShortcut => WorkOrder == null ? "" : WorkOrder.Shortcut;

		public decimal IssueQty
		{
			get
			{
				return WorkOrderIssue.GetTotalIssue(WorkOrderLine, Item);
			}
		}

		public decimal NewOrderQty
		{
			// This is the shortfall, clamped at zero: required 10 with available 4 gives 6, and
			// with available 12 gives 0.
			get { var value = 0.0000M; if(RequiredQty - AvailableQty > 0.000M) {value = RequiredQty - AvailableQty; } return value; }
		}

		/// <summary>
		/// Zwraca/ustawia dostawcę towaru w MZ.
		/// </summary>
		public Contractor Supplier
		{
			get { return _supplier ?? (_supplier = DbObject<Contractor>.GetOrCreate(SupplierId)); }
			set { _supplier = value; SupplierId = _supplier?.Id ?? NullId; }
		}
		#endregion

		#region CalcMethods
		public static Result ClearManufacturePurchase(Manufacture manufacture)
		{
			var result = new Result();
			var manId = manufacture.Id;
			// Items are collected before each delete so their required quantities can be
			// recalculated after every record is gone.
			var purchases = Where(purchase => purchase.ParentId == manId).Load();
			var needItems = new DbSet<Item>();
			foreach(var purchase in purchases)
			{
				needItems.Add(purchase.Item);
				result += purchase.Delete();
			}

			foreach(var item in needItems)
			{
				result.Append(item.SetRequiredQty());
			}
			return result;
		}

		public static Result CreateManufacturePurchase(Manufacture manufacture)
		{
			var result = new Result();
			// Old demand is always removed first, so running this again does not duplicate
			// records.
			result += ClearManufacturePurchase(manufacture);

			// An inactive line, or one with nothing left to do, ends up with no demand.
			if (manufacture.LineState != LineState.Active
			|| manufacture.ToDoQty <= 0)
				return result;

			// The work order line's BOM is used when the manufacture has one. Otherwise the
			// manufacture's own BOM is used.
			IBOM bom = manufacture.WorkOrderLineId.HasValue
				? manufacture.WorkOrderLine.BOM
				: manufacture.BOM;

			var purchases = GetPurchase<Purchase>(manufacture, bom, manufacture.ToDoQty);
			var needItems = new DbSet<Item>();
			foreach(var purchase in purchases)
			{
				// Lines with zero or negative requirement are never saved.
				if(purchase.RequiredQty <= 0) continue;
				var savePurchase = purchase.Save();
				if (savePurchase.Succeed)
				{
					// Only items whose demand saved successfully are recalculated and reported.
					needItems.Add(purchase.Item);
					savePurchase.AddInfo(
						$"Zapotrzebowanie na indeks {purchase.Item.Shortcut} w ilości {purchase.RequiredQty:n4}");
				}

				result += savePurchase;
			}

			foreach(var item in needItems)
			{
				result.Append(item.SetRequiredQty());
			}
			return result;
		}

		public static Result CreateManufacturePurchase()
		{
			var result = new Result();
			var purchaseStates = ManufactureModule.Settings.UsePurchaseWorkOrderStates;
			// Only lines not yet completed are considered.
			var manufactures = DbObject<Manufacture>.Where(mrp => mrp.CompletedQty < mrp.PlanQty).Load();
			foreach(var manufacture in manufactures)
			{
				if (manufacture.LineState != LineState.Active)
				{
					// The result of clearing is discarded here, so failures there are not reported
					// to the caller.
					ClearManufacturePurchase(manufacture);
					continue;
				}

					if (manufacture.WorkOrder != null)
				{
					// The work order's state, as text, must match one of the configured state
					// shortcuts.
					if (purchaseStates.Select(ps => ps.Shortcut).Contains(manufacture.WorkOrder.WorkOrderState.ToString()))
						result.Append(CreateManufacturePurchase(manufacture));
					else
						ClearManufacturePurchase(manufacture);
				}
				else if (purchaseStates.Any(wos => wos.Shortcut == "None"))
					result.Append(CreateManufacturePurchase(manufacture));
			}
			return result;
		}

		/// <summary>
		/// Metoda tworzy pozycje dla dokumentu HM od dostawcy
		/// </summary>
		private static Result CreateDocumentLines(IEnumerable<Purchase> purchases, HMDocument document, IStore store)
		{
			var result = new Result();
			foreach(var purchase in purchases)
				document.Lines.Add(purchase.Item.CreateHmDocumentLine(store, Convert.ToDouble(purchase.RequiredQty)));
			// Saves the document once its lines are added, before it is returned to the caller.
			result += document.Save();
			return result;
		}

		public static Result CreatePurchaseOrder(Purchase[] purchases, IDocumentDef documentDef, IDocumentSeriesDef documentSeriesDef, IContractor contractor,
			Store store)
		{
			var result = new Result();

			// The order date is the earliest OrderDate among positive demands. An empty array uses
			// the database's current time instead.
			var orderDate = purchases.Any() ? purchases.Where(p => p.RequiredQty > 0).Min(p => p.OrderDate) : Factory.DbNow;
			var document = new HMDocument(HMDocumentKind.ZW, documentDef, documentSeriesDef, store, contractor, orderDate, "Wygenerowano z systemu Lorvirix Produkcja");

			result.Append(CreateDocumentLines(purchases, document, store));
			if (result.Succeed)
			{
				var workOrders = purchases.Where(p => p.WorkOrder != null && !p.WorkOrder.IsNew).Distinct();
				// The description lists the shortcuts of the saved work orders behind these
				// demands, separated by semicolons, and the document is saved again to store it.
				document.Description = string.Join("; ", workOrders.Select(p => p.WorkOrder.Shortcut));
				result.Append(document.Save());
				result.Append(HMDocument.CreateEnovaPurchaseOrderDocument(document));
			}

			if (result.Succeed)
				result.AddInfo("Utworzono dokument Zamówienia Własnego!");
			return result;
		}

		public static Result CreatePurchaseOrderBySupplier(IEnumerable<Purchase> purchases, string docType, string docSeries)
		{
			var result = new Result();
			// Only positive demands go into orders.
			var purchasesArr = purchases.Where(p => p.RequiredQty > 0).ToArray();
			var documentDef = NamedEnovaObject<Hydra.Enova.DocumentDef>.GetOrCreate(docType);

			var itemsGroupedByStore = purchasesArr.GroupBy(rc => rc.Item.Store);
			foreach(var s in itemsGroupedByStore)
			{
				var store = s.Key;
				var itemsGroupBySupplier = s.GroupBy(p => p.Supplier);

				foreach(var supplierGroup in itemsGroupBySupplier)
				{
					var contractor = supplierGroup.Key;
					// One order is created for each store and supplier pair, with no series
					// definition.
					result += CreatePurchaseOrder(supplierGroup.ToArray(), documentDef, null, contractor, store);
				}
			}
			return result;
		}

		public static Result ClearPurchase()
		{
			var result = new Result();
			var purchases = All().Load();
			// Deletes every demand record and then resets to zero the required quantity of each
			// non-service item that still has a positive value.
			result.Append(purchases.Delete());

			var needItems = DbObject<Item>.Where(c => c.Type != (ItemType)Hydra.Enova.Kernel.ItemType.Service && c.RequiredQty > 0M).Load();
			needItems.ForEach(c => c.RequiredQty = 0);
			result.Append(needItems.Save());

			return result;
		}

		public override void Clear()
		{
			base.Clear();
			_supplier = null;
			_parent = null;
			_workOrder = null;
			_workOrderLine = null;
		}

		public override void SetParent(DbObject parent)
		{
			// The parent must be a Manufacture, or the cast throws.
			Manufacture = (Manufacture) parent;
		}
		#endregion

		public static IDbObjectCommand<Purchase> Select(WorkOrderLine workOrderLine)
		{
			// Returns an unexecuted command whose loaded records get the line and its work order
			// as caches.
			return Where(p => p.WorkOrderLineId == workOrderLine.Id)
				.OnLoad(p =>
				{
					p._workOrderLine = workOrderLine;
					p._workOrder = workOrderLine.WorkOrder;
				});
		}

		public static DbSet<Purchase> Load(Manufacture parent)
		{
			return Where(p => p.ParentId == parent.Id)
				.OnLoad(p => p._parent = parent)
				.Load();
		}

		public static DbSet<Purchase> Load(WorkOrder workOrder)
		{
			return Where(p => p.WorkOrderId == workOrder.Id)
				.OnLoad(p => p._workOrder = workOrder)
				.Load();
		}

		public static DbSet<Purchase> Load(IItem item)
		{
			return Where(m => m.ItemId == item.Id).Load();
		}

	}
}
