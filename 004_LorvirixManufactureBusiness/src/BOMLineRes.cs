/*
 * Records a reservation of stock or of a resource against one BOM line of a work order, with keys
 * to the BOM, the line, the work order, the work order line, the store and a document. Each
 * reference property resolves its object lazily from the stored Id and caches it. Setting BOMLine
 * cascades into BOM, WorkOrderLine (and so WorkOrder), Item, Quantity and Store, so one assignment
 * fills the whole record. CreateReservation builds and saves one reservation and refuses a
 * warehouse reservation while other lines hold resource-only ones for the same item.
 * IssueReservation uses up a line's reservations by an issued quantity, warehouse ones first,
 * saves the reduced rows, deletes the emptied ones in one batch and then reloads the line. The
 * Select overloads build queries that pre-fill the cached references from the object already in
 * hand.
 */
using System;
using System.Linq;
using Hydra.Enova;
using Worm;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    public class BOMLineRes : MRPUnitItem<BOMLineRes>
    {
        #region Fileds

        private WorkOrderBOM _bom;
        private BOMLine _bomLine;
        private WorkOrder _workOrder;
        private WorkOrderLine _workOrderLine;
        private Store _store;
        private HMDocument _hmDocument;

        #endregion

        #region Properties

        [DbField(FieldFlags.ForeignKey)]
        public Int32 BOMId { get; set; }

        [DbField(FieldFlags.ForeignKey)]
        public Int32 BOMLineId { get; set; }

        [DbField(FieldFlags.ForeignKey)]
        public Int32 WorkOrderId { get; set; }

        [DbField(FieldFlags.ForeignKey)]
        public Int32 WorkOrderLineId { get; set; }

        [DbField(FieldFlags.ForeignKey)]
        public Int32 HMDocumentId { get; set; }

        [DbField(FieldFlags.ForeignKey)]
        public Int32 StoreId { get; set; }

        [DbField]
        public DateTime Date { get; set; }

        [DbField]
        public decimal Quantity { get; set; }

        [DbField]
        public LineResType Type { get; set; }

        #endregion

        #region External Reference Properties

        public WorkOrderBOM BOM
        {
            get { return (_bom ?? (_bom = DbObject<WorkOrderBOM>.GetOrCreate(BOMId))); }
            set
            {
                _bom = value;
                // A null reference is stored as ZeroId rather than as a null key.
                BOMId = _bom != null ? _bom.Id : DbObject.ZeroId;
            }
        }

        public BOMLine BOMLine
        {
            get { return (_bomLine ?? (_bomLine = DbObject<BOMLine>.GetOrCreate(BOMLineId))); }
            set
            {
                _bomLine = value;
                if (_bomLine != null)
                {
                    BOMLineId = _bomLine.Id;
                    // The BOM is looked up by the line's BOMId, not taken from an object held by
                    // the line.
                    BOM = DbObject<WorkOrderBOM>.GetOrCreate(_bomLine.BOMId);
                    // Assigning through the WorkOrderLine setter also fills WorkOrder from that
                    // line.
                    WorkOrderLine = _bomLine.WorkOrderLine;
                    Item = _bomLine.Item;
                    // The planned issue quantity becomes the default reserved amount; callers may
                    // overwrite it afterwards.
                    Quantity = _bomLine.IssuePlanQty;
                    Store = _bomLine.Store;
                }
                else
                    BOMLineId = DbObject.ZeroId;
            }
        }

        public WorkOrder WorkOrder
        {
            get { return (_workOrder ?? (_workOrder = DbObject<WorkOrder>.GetOrCreate(WorkOrderId))); }
            set
            {
                _workOrder = value;
                WorkOrderId = _workOrder != null ? _workOrder.Id : DbObject.ZeroId;
            }
        }

        public WorkOrderLine WorkOrderLine
        {
            get { return (_workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.GetOrCreate(WorkOrderLineId))); }
            set
            {
                _workOrderLine = value;
                if (_workOrderLine != null)
                {
                    WorkOrderLineId = _workOrderLine.Id;
                    // Keeps WorkOrderId in step with the chosen line.
                    WorkOrder = _workOrderLine.WorkOrder;
                }
                else
                    WorkOrderLineId = DbObject.ZeroId;
            }
        }

        public Store Store
        {
            get { return (_store ?? (_store = DbObject<Store>.GetOrCreate(StoreId))); }
            set
            {
                _store = value;
                StoreId = _store != null ? _store.Id : DbObject.ZeroId;
            }
        }

        public HMDocument Document
        {
            get { return (_hmDocument ?? (_hmDocument = DbObject<HMDocument>.GetOrCreate(HMDocumentId))); }
            set
            {
                _hmDocument = value;
                HMDocumentId = _hmDocument != null ? _hmDocument.Id : DbObject.ZeroId;
            }
        }

        #endregion

        #region Constructors

        public BOMLineRes()
        {
            // New reservations default to the database's current time and to the warehouse type.
            Date = Factory.DbNow;
            Type = LineResType.Warehouse;
        }

        public override void Clear()
        {
            base.Clear();
            _bom = null;
            _bomLine = null;
            // The inherited Item cache is dropped too, so every lazy reference reloads after
            // Clear.
            _item = null;
            _workOrder = null;
            _workOrderLine = null;
            _store = null;
            _hmDocument = null;
        }

        public static Result CreateReservation(BOMLine bomLine, decimal qty, LineResType resType)
        {
            Result result = new Result();

            if (resType == LineResType.Warehouse)
            {
                // A warehouse reservation is refused when any resource-only reservation on the
                // same item belongs to a different BOM line; the result then carries only a
                // warning and nothing is saved.
                if (Where(r => r.ItemId == bomLine.ItemId && r.BOMLineId != bomLine.Id && r.Type == LineResType.OnlyResource).Any())
                {
                    result.AddWarning("Nie można zarezerwować indeksu " + bomLine.Item.Shortcut + " do Zlecenia " + bomLine.WorkOrder.Shortcut + ", ponieważ istnieją inne rezerwacje na ten zasób!");

                    return result;
                }
            }

            // Initializer order matters: the BOMLine setter first copies IssuePlanQty into
            // Quantity, and the Quantity = qty that follows replaces it with the requested amount.
            BOMLineRes res = new BOMLineRes()
            {
                BOMLine = bomLine,
                Quantity = qty,
                Type = resType
            };

            var saveResult = res.Save();
            result.Append(saveResult);
            // The messages read res.Item and res.WorkOrder, which the BOMLine setter filled.
            if (saveResult.Succeed)
            {
                switch (resType)
                {
                    case LineResType.Warehouse:
                        result.AddInfo("Zarezerwowano stan indeksu " + res.Item.Shortcut + " w ilości " +
                                       res.Quantity.ToString("n4") + " do Zlecenia " + res.WorkOrder.Shortcut);
                        break;
                    case LineResType.OnlyResource:
                        result.AddInfo("Zarezerwowano indeks " + res.Item.Shortcut + " w ilości " +
                                       res.Quantity.ToString("n4") + " do Zlecenia " + res.WorkOrder.Shortcut);
                        break;
                }
            }
            return result;
        }

        public static Result IssueReservation(BOMLine bomLine, decimal qty)
        {
            Result result = new Result();
            // issueQty is the amount still to take off, and each reservation absorbs as much as it
            // holds. Example: issuing 10 against warehouse reservations of 6 and 8 empties the
            // first (issueQty becomes 4) and cuts the second to 4 (issueQty becomes 0).
            decimal issueQty = qty;
            DbSet<BOMLineRes> toDelete = new DbSet<BOMLineRes>();

            if (bomLine.WarehouseReservations.Any())
            {
                foreach (BOMLineRes blReservation in bomLine.WarehouseReservations.Where(r=>r.Quantity>0))
                {
                    // A fully covered reservation is set to zero and queued for deletion instead
                    // of being saved.
                    if (issueQty - blReservation.Quantity >= 0)
                    {
                        issueQty = issueQty - blReservation.Quantity;
                        blReservation.Quantity = 0;
                    }
                    else
                    {
                        // A partly covered reservation is reduced and saved at once; once issueQty
                        // is 0, later reservations also land here, keep their quantity and are
                        // saved again.
                        blReservation.Quantity = blReservation.Quantity - issueQty;
                        issueQty = 0;
                        result.Append(blReservation.Save());
                    }

                    if (blReservation.Quantity == 0)
                    {
                        toDelete.Add(blReservation);
                        result.AddInfo($"Usunięto rezerwację stanu {blReservation.Quantity:n4} indeksu {bomLine.Item.Shortcut} dla Zlecenia {bomLine.WorkOrder.Shortcut}");
                    }
                }

            }

            // Resource reservations are used only for what the warehouse reservations could not
            // cover.
            if (issueQty > 0 && bomLine.ResourceReservations.Any())
            {
                foreach (BOMLineRes blReservation in bomLine.ResourceReservations.Where(r => r.Quantity > 0))
                {
                    if (issueQty - blReservation.Quantity >= 0)
                    {
                        issueQty = issueQty - blReservation.Quantity;
                        blReservation.Quantity = 0;
                    }
                    else
                    {
                        blReservation.Quantity = blReservation.Quantity - issueQty;
                        issueQty = 0;
                        result.Append(blReservation.Save());
                    }

                    if (blReservation.Quantity == 0)
                    {
                        toDelete.Add(blReservation);
                        result.AddInfo($"Usunięto rezerwację zasobu {blReservation.Quantity:n4} indeksu {bomLine.Item.Shortcut} dla Zlecenia {bomLine.WorkOrder.Shortcut}");
                    }
                }
            }


            // Emptied reservations of both kinds are deleted together after both loops.
            result.Append(toDelete.Delete());

            // Reloading lets the line's reservation collections show the saved and deleted rows.
            bomLine.Reload(true);

            return result;
        }

        #endregion

        #region Statics

        public static IDbObjectCommand<BOMLineRes> Select(WorkOrderBOM bom)
        {
            // The OnLoad callback puts the known BOM, its work order line and its work order into
            // each loaded row, so reading those references does not query again.
            return Where(blr => blr.BOMId == bom.Id).OnLoad(blr =>
            {
                blr._bom = bom;
                blr._workOrderLine = bom.WorkOrderLine;
                blr._workOrder = bom.WorkOrderLine.WorkOrder;
            });
        }

        public static IDbObjectCommand<BOMLineRes> Select(WorkOrder workOrder)
        {
            return Where(blr => blr.WorkOrderId == workOrder.Id).OnLoad(blr => { blr._workOrder = workOrder; });
        }

        public static IDbObjectCommand<BOMLineRes> Select(BOMLine bomLine)
        {
            return Where(blr => blr.BOMLineId == bomLine.Id).OnLoad(blr => { blr._bomLine = bomLine; });
        }

        public static IDbObjectCommand<BOMLineRes> Select(BOMLine bomLine, LineResType lineResType)
        {
            // Adds the type filter on top of the line filter and keeps the line's OnLoad pre-fill.
            return Select(bomLine).Where(blr => blr.Type == lineResType);
        }

        public static DbSet<BOMLineRes> Load(BOMLine bomLine, LineResType lineResType)
        {
            return Select(bomLine, lineResType).Load();
        }

        #endregion
    }
}
