/*
 * Component handles purchased items: its constructor sets the purchase item type, and the table
 * filter selects only type 2 rows. It works out how much to order and when, either from
 * requirements against stock and open purchases or from a purchase schedule. It also derives stock
 * quantities net of the work-input store. The static methods take components flagged by IsOrder
 * with a positive OrderQty and turn them into saved purchase documents, one per store and supplier
 * group. After a successful save they link each document to the related work orders and sales
 * orders, set its description, save it again and create a follow-up external document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hydra.Core;
using Worm;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Features;
using Worm.Revisions;

namespace Lorvirix.Manufacture.Business
{
    [Serializable]
    [DbTable("Item", "(Type = 2)", TableFlags.None)]
    [Permission(Permission.Components)]
    public class Component : ItemBase<Component>
    {
        /// <summary>
        /// Backing value for OrderQty; IsOrder is recomputed from it on every read and write, so a
        /// value assigned directly to IsOrder survives only until OrderQty is next touched.
        /// </summary>
        private decimal _orderqty;
        /// <summary>
        /// Each new instance starts with the database's current time; SetOrderDate may later shift
        /// it.
        /// </summary>
        private DateTime _orderdate = Worm.Factory.DbNow;
        /// <summary>
        /// Lazily built cache for ManufactureSalesOrderLines; Clear resets it to null so the next
        /// read rebuilds it.
        /// </summary>
        private DbSet<SalesOrderLine> _manufactureSalesOrderLines;

        public Component()
        {
            Type = ItemType.Purchase;
        }

        /// <summary>
        /// Stock held in the work-input store from module settings; the two properties below
        /// subtract it to give stock not already committed to work.
        /// </summary>
        public decimal WorkInputStockQty
        {
            get { return GetStock(ManufactureModule.Settings.DefaultWorkInputStore); }
        }

        public decimal AvailableStockQty
        {
            get { return Convert.ToDecimal(StockQty) - WorkInputStockQty; }
        }

        public decimal AvailableDefaultStockQty
        {
            get { return DefaultStockQty - WorkInputStockQty; }
        }

        public void SetOrderQty()
        {
            // Shortage is RequiredQty minus default stock and open purchase orders, clamped at
            // zero; e.g. 100 required, 30 in stock and 50 on order gives 20.
            OrderQty = RequiredQty - (Convert.ToDecimal(DefaultStockQty) + Convert.ToDecimal(PurchaseOrderQty)) > decimal.Zero ? RequiredQty - (Convert.ToDecimal(DefaultStockQty) + Convert.ToDecimal(PurchaseOrderQty)) : decimal.Zero;
            // Any result below a positive MinOrder is raised to it; with MinOrder 25 the 20 above
            // becomes 25.
            if (OrderQty < MinOrder && MinOrder > decimal.Zero)
            {
                OrderQty = MinOrder;
            }
        }

        public decimal OrderQty
        {
            get
            {
                IsOrder = _orderqty > decimal.Zero;
                return _orderqty;
            }
            set
            {
                _orderqty = value;
                IsOrder = _orderqty > decimal.Zero;
            }
        }

        public decimal WorkOutputQty { get; set; }

        public bool IsOrder { get; set; }

        public void SetOrderQtyFromPurchaseSchedule()
        {
            // Same clamp using the scheduled quantity and without the MinOrder rule; e.g. 120
            // scheduled, 40 on order and 50 in stock gives 30.
            OrderQty = PurchaseScheduleQty - Convert.ToDecimal(PurchaseOrderQty) - Convert.ToDecimal(DefaultStockQty) > decimal.Zero
                           ? PurchaseScheduleQty - Convert.ToDecimal(PurchaseOrderQty) - Convert.ToDecimal(DefaultStockQty)
                           : decimal.Zero;
        }

        public DateTime OrderDate
        {
            get { return _orderdate; }
            set { _orderdate = value; }
        }

        /// <summary>
        /// Uses the earliest purchase RequiredDate, falling back to now when all are null, then
        /// moves back by LeadDays. With no purchases the current OrderDate is shifted instead, so
        /// repeated calls keep moving it earlier.
        /// </summary>
        public void SetOrderDate()
        {
            if (Purchases.Any())
            {
                OrderDate = Purchases.Min(purchase => purchase.RequiredDate) ?? Worm.Factory.DbNow;
            }

            OrderDate = OrderDate.AddDays(-Convert.ToDouble(LeadDays));
        }

        public void SetOrderDateFromPurchaseSchedule()
        {
            // When there are no schedule lines OrderDate is left unchanged, and no lead-time
            // offset is applied here.
            if (PurchaseScheduleLines.Any())
            {
                OrderDate = PurchaseScheduleLines.Min(purchase => purchase.DateInterval);
            }
        }

        public DbSet<SalesOrderLine> ManufactureSalesOrderLines
        {
            get
            {
                if (_manufactureSalesOrderLines == null)
                {
                    _manufactureSalesOrderLines = new DbSet<SalesOrderLine>();

                    var idList = new List<int>();
                    // The Where runs lazily inside the foreach, so ids added to idList during the
                    // loop filter later duplicates; lines with the zero id are recorded but not
                    // added.
                    foreach (var line in Manufactures.SelectMany(mrp => mrp.SalesOrderLines, (mrp, salesOrderLine) => new { mrp, salesOrderLine }).Where(a => !idList.Contains(a.salesOrderLine.Id)).Select(a => a.salesOrderLine))
                    {
                        idList.Add(line.Id);
                        if (line.Id != DbObject.ZeroId)
                            _manufactureSalesOrderLines.Add(line);
                    }
                }
                return _manufactureSalesOrderLines;
            }
        }

        public Result CreatePurchase()
        {
            return Purchase.CreateManufacturePurchase();
        }

        public Result CreateSchedulePurchase()
        {
            return MasterSchedule.CreatePurchases();
        }

        public Result ClearPurchase()
        {
            return Purchase.ClearPurchase();
        }

        protected override void OnAfterSave(Result result)
        {
            NotifyItemChanged();
            base.OnAfterSave(result);
        }

        public override void Clear()
        {
            base.Clear();
            _manufactureSalesOrderLines = null;
        }

        /// <summary>
        /// Only components with IsOrder set and a positive OrderQty become lines; the document date
        /// is their earliest OrderDate, or now if none qualify, in which case a document with no
        /// lines is still saved.
        /// </summary>
        public static Result CreatePurchaseOrder(IEnumerable<Component> components, IDocumentDef documentDef, IDocumentSeriesDef documentSeriesDef, IContractor contractor, IStore store)
        {
            var components2 = components.Where(purchaseList => purchaseList.IsOrder && purchaseList.OrderQty > decimal.Zero).ToArray();
            var minDate = components2.Any() ? components2.Min(c => c.OrderDate) : Worm.Factory.DbNow;

            var document = new HMDocument(HMDocumentKind.ZW, documentDef, documentSeriesDef,
                                          store, contractor, minDate,
                                          "Wygenerowano z systemu Lorvirix Produkcja");

            var lines = from component in components2
                        select component.CreateHmDocumentLine(store, Convert.ToDouble(component.OrderQty));

            foreach (var line in lines)
            {
                document.Lines.Add(line);
            }

            // If this first save fails, the result is returned without links, description or the
            // external document.
            var result = document.Save();

            if (result.Succeed)
            {
                // Create work orders links

                var workOrders = components2.SelectMany(component => component.Purchases.Select(purchase => purchase.WorkOrder)).Where(wo => !IsNullOrNew(wo)).Distinct().ToArray();

                CreatePurchaseOrderLinks(workOrders, document);

                // The description lists the work order shortcuts separated by "; ", so the
                // document is saved a second time and both results are combined.
                document.Description = String.Join("; ", workOrders.Select(wo => wo.Shortcut));
                result.Append(document.Save());

                result.AddInfo("Wygenerowano dokument Zamówienia Własnego!");

                result.Append(HMDocument.CreateEnovaPurchaseOrderDocument(document));
            }

            return result;
        }

        /// <summary>
        /// Links the document to each work order, then once to each distinct, already-saved sales
        /// order behind those work orders.
        /// </summary>
        private static void CreatePurchaseOrderLinks(WorkOrder[] workOrders, HMDocument document)
        {
            foreach (var workOrder in workOrders)
            {
                Link.CreateLink(BusinessObject.HMDocument, BusinessObject.WorkOrder, document.Id, workOrder.Id);
            }

            foreach (var salesOrder in workOrders.Select(wo => wo.SalesOrderDocument).Where(so => !IsNullOrNew(so)).Distinct())
            {
                Link.CreateLink(BusinessObject.HMDocument, BusinessObject.SalesOrder, document.Id, salesOrder.Id);
            }
        }

        public static Result CreatePurchaseOrderBySupplier(IEnumerable<Component> components, string docType, string docSeries)
        {
            var result = new Result();
            // A null input yields an empty result with no documents.
            if (components == null)
            {
                return result;
            }

            Hydra.Enova.DocumentDef documentDef = Hydra.Enova.DocumentDef.GetOrCreate(docType);
            foreach (IGrouping<Hydra.Enova.Store, Component> group in components.GroupBy(c => c.Store))
            {
                Hydra.Enova.Store store = group.Key;

                // Unsaved suppliers are grouped under a null key, so their components end up in
                // one document per store with no contractor.
                IEnumerable<IGrouping<Hydra.Enova.Contractor, Component>> suppliers = group.GroupBy(gbs => { return gbs.Supplier.IsNew ? null : gbs.Supplier; });

                foreach (IGrouping<Hydra.Enova.Contractor, Component> generateBySupplier in suppliers)
                {
                    // No document series is passed; every group uses the same document definition
                    // resolved from docType.
                    result.Append(Component.CreatePurchaseOrder(generateBySupplier, documentDef, null, generateBySupplier.Key, store));
                }
            }
            return result;
        }

    }
}
