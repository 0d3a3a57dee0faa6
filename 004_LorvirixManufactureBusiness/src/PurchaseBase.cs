/*
 * The generic base for purchase requirements that are derived from a manufacture's bill of
 * materials. GetPurchase walks the input lines of a BOM. Each non-phantom line becomes one record:
 * SetParent links it, a setting chooses its required date, SetPlanQty sets its quantities net of
 * stock, and the order date is moved back by the lead days. A phantom line is expanded by
 * recursing into its phantom BOM with a scaled quantity, down to at most 100 levels. The Item
 * reference is loaded on first read and copies its unit of measure when it is assigned.
 */
using Hydra.Enova;
using System;
using System.Collections.Generic;
using System.Linq;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public abstract class PurchaseBase<T> : MRPUnitBase<T> where T : PurchaseBase<T>, new()
    {
        protected PurchaseBase()
        {
            // This is only a default; GetPurchase replaces OrderDate on every record it builds.
            OrderDate = Factory.DbNow;
        }

        [DbField()]
        public PurchaseType Type { get; set; }

        [DbField("WorkOrderID", FieldFlags.Optional | FieldFlags.Indexed)]
        public int? WorkOrderId { get; set; }
        [DbField("WorkOrderItemID", FieldFlags.Optional | FieldFlags.Indexed)]
        public int? WorkOrderLineId { get; set; }

        [DbField("IsWorkOrder")]
        public bool IsWorkOrder { get; set; }


        [DbField("ItemID", FieldFlags.Indexed)]
        public int ItemId { get; set; }
        [DbField("ParentID", FieldFlags.Optional | FieldFlags.Indexed)]
        // Parent = MasterPurchase or WorkOrderPurchase
        public int? ParentId { get; set; }


        [DbField(Size = int.MaxValue, Flags = FieldFlags.Optional)]
        public string Description { get; set; }

        private string _um;
        [DbField(10, FieldFlags.Optional)]
        public string Um
        {
            get { return _um; }
            set
            {
                _um = value;
                OnPropertyChanged("Um");
            }
        }
        // Qunatity to purchase
        [DbField("PlanQty", 20, 4)]
        public decimal PlanQty { get; set; }
        // Required quantity in the whole document
        [DbField("RequiredQty", 20, 4)]
        public decimal RequiredQty { get; set; }
        // Required date
        [DbField(Flags = FieldFlags.Optional)]
        public DateTime? RequiredDate { get; set; }
        // Placing an order date
        [DbField("OrderDate")]
        public DateTime OrderDate { get; set; }

        // Lead time in days
        [DbField("LeadDays", 20, 4)]
        public decimal LeadDays { get; set; }

        [DbField(Flags = FieldFlags.Optional | FieldFlags.Indexed)]
        public int? SupplierId { get; set; }

        private Item _item;
        public Item Item
        {
            // GetOrCreate is called with ItemId on first read, and the result is kept until Clear
            // or a new assignment.
            get { return _item ?? (_item = DbObject<Item>.GetOrCreate(ItemId)); }
            set
            {
                _item = value;
                if (_item != null)
                {
                    ItemId = _item.Id;
                    // Assigning an item also copies its unit through Um, which raises a change
                    // notification; assigning null sets ZeroId and leaves Um unchanged.
                    Um = _item.Um;
                }
                else
                {
                    ItemId = DbObject.ZeroId;
                }
            }
        }
        /// <summary>
        /// This and the properties below read through Item, so the first access may load the item.
        /// </summary>
        public ItemType ItemType
        {
            get { return Item.Type; }
        }

        public ItemKind ItemKind
        {
            get { return Item.ItemKind; }
        }

        public string ItemTypeName { get { return Item.ItemTypeName; } }

        public decimal AvailableQty
        {
            get { return Item.DefaultStockQty; }
        }

        public override void Clear()
        {
            base.Clear();
            // Clearing the cache makes the next read of Item load it again from ItemId.
            _item = null;
        }
        protected override void OnBeforeSave(Result result)
        {
            // Temporary records skip the item check entirely.
            if (IsTemp)
            {
                return;
            }

            if (ItemId == DbObject.ZeroId)
            {
                result.AddError("Nie wybrano indeksu kupowanego!");
            }
        }

        // Get parent object
        public virtual void SetParent(DbObject parent) { }

        // Sets PlanQty and RequiredQty
        protected virtual void SetPlanQty<TP>(Manufacture manufacture, decimal lineQty, BOMLine inputLine)
            where TP : PurchaseBase<TP>, new()
        {
            decimal requiredQty;
            if (manufacture.IsWorkOrder 
                && manufacture.WorkOrderLine != null)
            {
                WorkOrderId = manufacture.WorkOrderId;
                WorkOrderLineId = manufacture.WorkOrderLineId;
                if (manufacture.WorkOrderLine.BOM != null
                    && manufacture.WorkOrderLine.BOM.BatchSize > 0)
                {
                    requiredQty = manufacture.ToDoQty * lineQty / manufacture.WorkOrderLine.BOM.BatchSize;
                }
                else
                {
                    requiredQty = 0;
                }
            }
            else if (manufacture.BOM.BatchSize > 0)
            {
                requiredQty = manufacture.ToDoQty * lineQty / manufacture.BOM.BatchSize;
            }
            else
            {
                requiredQty = 0;
            }

            RequiredQty = requiredQty > 0 ? requiredQty : 0;
            // AllStores chooses between the item's stock across all stores and its stock in the
            // default store.
            decimal availableQty = ManufactureModule.Settings.AllStores ? inputLine.Item.StockQty : inputLine.Item.DefaultStockQty;
            // Required 11 with 4 available gives a plan of 7, while 15 available gives 0.
            PlanQty = requiredQty - availableQty > 0 ? requiredQty - availableQty : 0;
        }

        public static DbSet<TP> LoadManufacturePurchase<TP>(Manufacture manufacture) where TP : PurchaseBase<TP>, new()
        {
            // The work-order line's BOM is used when a line id is set, and the walk starts at
            // level 0 with the manufacture's to-do quantity.
            IBOM bom = manufacture.WorkOrderLineId.HasValue ? (IBOM)manufacture.WorkOrderLine.BOM : (IBOM)manufacture.BOM;

            return GetPurchase<TP>(manufacture, bom, manufacture.ToDoQty, 0);
        }

        public static DbSet<TP> GetPurchase<TP>(Manufacture manufacture, IBOM bom, decimal planQty) where TP : PurchaseBase<TP>, new()
            => GetPurchase<TP>(manufacture, bom, planQty, 0);

        public static DbSet<TP> GetPurchase<TP>(Manufacture manufacture, IBOM bom, decimal planQty, int level)
            where TP : PurchaseBase<TP>, new()
        {
            DbSet<TP> purchase = new DbSet<TP>();
            // A missing input returns an empty set, and the level cap ends recursion through
            // phantom BOMs that contain each other.
            if (manufacture == null || bom == null || level >= 100)
            {
                return purchase;
            }

            int bomItemId = bom.ItemId;
            // The query keeps the BOM's input lines, excluding routing lines and lines for the
            // BOM's own item; lines without an item are then dropped in memory.
            var lines = DbObject<BOMLine>.Where(bl => bl.Type != BOMLineType.RoutingLine && bl.BOMId == bom.Id && bl.ItemId != bomItemId && bl.Input)
                .Load().Where(bl => bl.Item != null);

            foreach (BOMLine line in lines)
            {
                // The scrap percentage is added on top: quantity 2 with scrap 10 gives 2.2.
                decimal lineQty = line.Quantity + line.Quantity * line.Scrap / 100; // powinnosc ze scrapem

                if (line.Item.Type != ItemType.Phantom)
                {
                    TP mp = new TP
                    {
                        ItemId = line.ItemId,
                        Description = line.Description,
                        Um = line.Um,
                        LeadDays = line.Item.LeadDays,
                        SupplierId = line.Item.SupplierId
                    };

                    // SetParent is a hook for subclasses and does nothing in this class.
                    mp.SetParent(manufacture);

                    // Any other setting leaves RequiredDate null, and OrderDate then falls back to
                    // the current database time.
                    switch (ManufactureModule.Settings.DefaultPurchaseRequiredDate)
                    {
                        case PurchaseRequiredDate.RequiredDate:
                            mp.RequiredDate = manufacture.RequiredDate;
                            break;
                        case PurchaseRequiredDate.StartDate:
                            mp.RequiredDate = manufacture.StartDate;
                            break;
                        case PurchaseRequiredDate.EndDate:
                            mp.RequiredDate = manufacture.FinishDate;
                            break;
                    }

                    mp.SetPlanQty<TP>(manufacture, lineQty, line);
                    // Inside a phantom this replaces what SetPlanQty just set, including a
                    // subclass override, and it divides by the manufacture's BOM batch, not the
                    // phantom's: planQty 6, lineQty 2 and batch 3 give 4.
                    if (level > 0)
                    {
                        // Below a phantom the passed-down quantity replaces the manufacture's to-do quantity.
                        decimal requiredQty = manufacture.BOM.BatchSize > 0 ? planQty * lineQty / manufacture.BOM.BatchSize : 0;
                        mp.RequiredQty = requiredQty > 0 ? requiredQty : 0;
                        decimal availableQty = ManufactureModule.Settings.AllStores ? line.Item.StockQty : line.Item.DefaultStockQty;
                        mp.PlanQty = requiredQty - availableQty > 0 ? requiredQty - availableQty : 0;
                    }

                    if (mp.RequiredDate.HasValue)
                    {
                        var requiredDate = mp.RequiredDate.Value;
                        // LeadDays is decimal and is converted for AddDays; for example, 3.5 lead
                        // days moves the order date 3.5 days before the required date.
                        mp.OrderDate = mp.LeadDays > 0 ? requiredDate.AddDays(-Convert.ToDouble(mp.LeadDays)) : requiredDate;
                    }
                    else
                    {
                        mp.OrderDate = Factory.DbNow;
                    }

                    purchase.Add(mp);
                }
                else if (!bom.MultiLevelBOM && !manufacture.IsWorkOrder && line.Item.BOMs.Any())
                {
                    var phantomBOM = line.Item.PhantomBOM;
                    // The quantity passed down is scaled by the phantom's batch: planQty 50,
                    // lineQty 2 and batch 10 pass 10 to the next level.
                    decimal phantomQty = phantomBOM.BatchSize > 0 ? planQty * lineQty / phantomBOM.BatchSize : 0;

                    purchase.AddRange(GetPurchase<TP>(manufacture, phantomBOM, phantomQty, level + 1));
                }
            }

            return purchase;
        }
    }
}
