/*
 * Computes and stores demand for semi-finished items needed by manufacture orders, as rows of kind
 * 3 in the MRP table. Generation walks each order's bill of materials recursively, adding one row
 * per issue line and flattening phantom lines into their parent. UpdateSubManufacturesLevels then
 * subtracts available stock level by level. SubManufactureParent and AvaliableQty live only in
 * memory and link the rows into a tree, so stock subtraction must run on the same list that
 * generation filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("MRP", "(Type IN (3))", TableFlags.None)]
    public class SubManufacture : MRPUnitItem<SubManufacture>
    {
        public SubManufacture()
        {
            // Type must be 3 for the row to match the table filter on reload.
            Type = 3;

            RequiredDate = StartDate = FinishDate = Factory.DbNow;
        }

        private Manufacture _manufactureParent;

        [DbField(FieldFlags.Nullable | FieldFlags.Int)]
        public int? ManufactureParentId { get; set; }

        [DbField(FieldFlags.Int)]
        public int BomId { get; set; }

        [DbField(Int32.MaxValue, FieldFlags.Nullable)]
        public string Description { get; set; }

        [DbField(22, 6)]
        public decimal PlanQty { get; set; }

        [DbField(22, 6)]
        public decimal RequiredQty { get; set; }

        [DbField(FieldFlags.Nullable | FieldFlags.Int)]
        public DateTime? StartDate { get; set; }

        [DbField(FieldFlags.Nullable | FieldFlags.Int)]
        public DateTime? FinishDate { get; set; }

        [DbField(FieldFlags.Nullable | FieldFlags.Int)]
        public DateTime? RequiredDate { get; set; }

        [DbField]
        public int Level { get; set; }

        [DbField(FieldFlags.Int)]
        public int Type { get; private set; }

        /// <summary>
        /// Not a database field: it is set during generation and read by UpdateSubLevels to find a
        /// row's children.
        /// </summary>
        public SubManufacture SubManufactureParent { get; set; }

        public decimal AvaliableQty { get; set; }

        public Manufacture ManufactureParent
        {
            get { return _manufactureParent ?? (_manufactureParent = DbObject<Manufacture>.GetOrCreate(ManufactureParentId)); }
            set
            {
                _manufactureParent = value;
                ManufactureParentId = _manufactureParent != null ? _manufactureParent.Id : ZeroId;
            }
        }

        private BOM _bom;

        public BOM BOM
        {
            get { return _bom ?? (_bom = DbObject<BOM>.GetOrCreate(BomId)); }
            set
            {
                _bom = value;
                BomId = _bom != null ? _bom.Id : ZeroId;
            }
        }

        public override void Clear()
        {
            base.Clear();
            _bom = null;
            _item = null;
            _manufactureParent = null;
        }

        public static Result CreateSubManufactures(Manufacture manufacture)
        {
            Result result = new Result();
            // Existing demand rows for this order are deleted first, so regenerating replaces them
            // rather than adding to them.
            result.Append(manufacture.SubManufactures.Delete());
            DbSet<SubManufacture> subManufacturesList = new DbSet<SubManufacture>();
            // A closed work order yields no new rows, which leaves the order with none after the
            // delete above.
            if (manufacture.WorkOrder == null || manufacture.WorkOrder.WorkOrderState != WorkOrderState.Closed)
            {
                // An order tied to a work order line uses that line's BOM; otherwise it uses the
                // order's own BOM.
                IBOM bom = manufacture.WorkOrderLineId.HasValue ? manufacture.WorkOrderLine.BOM : manufacture.BOM;
                result.Append(CreateSubManufactureByLevel(subManufacturesList, null, manufacture, bom, manufacture.ToDoQty, 0));
            }
            // Rows are saved once before stock is subtracted and saved again after; only rows with
            // demand left above zero are reported.
            result.Append(subManufacturesList.Save());
            UpdateSubManufacturesLevels(subManufacturesList);
            foreach (SubManufacture subManufacture in subManufacturesList)
            {
                result.Append(subManufacture.Save());
                if (subManufacture.RequiredQty > 0)
                    result.AddInfo("Zapotrzebowanie na półprodukt " + subManufacture.Item.Shortcut + " w ilości " + subManufacture.RequiredQty.ToString("n2"));
            }
            return result;
        }

        public static Result CreateSubManufactures()
        {
            Result result = new Result();
            result.AddInfo(@"Generowanie zapotrzebowania na półprodukty");
            ClearSubManufactures();
            DbSet<SubManufacture> subManufacturesList = new DbSet<SubManufacture>();
            // Only top-level orders not yet fully completed are expanded; nested demand comes from
            // the recursion.
            foreach (Manufacture manufacture in DbObject<Manufacture>.Where(mrp => mrp.CompletedQty < mrp.PlanQty && mrp.Level == 0).Load())
            {
                if (manufacture.WorkOrder == null || manufacture.WorkOrder.WorkOrderState != WorkOrderState.Closed)
                {
                    IBOM bom = manufacture.WorkOrderLineId.HasValue ? manufacture.WorkOrderLine.BOM : manufacture.BOM;
                    result += CreateSubManufactureByLevel(subManufacturesList, null, manufacture, bom, manufacture.ToDoQty, 0);
                }
            }
            // Nothing is saved if any expansion reported an error, such as the depth limit.
            if (result.Succeed && subManufacturesList.Any())
            {
                result.Append(subManufacturesList.Save());
                UpdateSubManufacturesLevels(subManufacturesList);
                foreach (SubManufacture subManufacture in subManufacturesList)
                {
                    result.Append(subManufacture.Save());
                    // Unlike the single-order version, every row is reported, including those
                    // whose demand fell to zero.
                    result.AddInfo("Zapotrzebowanie na półprodukt " + subManufacture.Item.Shortcut + " w ilości " + subManufacture.RequiredQty.ToString("n2"));
                }
            }
            result.AddInfo(@"Koniec generowania zapotrzebowania na półprodukty");
            return result;
        }

        public static void UpdateSubManufacturesLevels(DbSet<SubManufacture> subManufacturesList)
        {
            if (!subManufacturesList.Any()) return;
            Dictionary<int, decimal> dictSubStore = new Dictionary<int, decimal>();
            // The filter is evaluated as the loop runs, so an item on several rows gets one pool
            // entry, from its first row, and all rows of that item share the pool.
            foreach (SubManufacture subManufacture in subManufacturesList.Where(subManufacture => !dictSubStore.ContainsKey(subManufacture.ItemId)))
            {
                // The pool is stock (from all stores or the default store) plus the quantity on
                // work orders, each part counted only when its setting is on; with both settings
                // off the pool is zero and nothing is subtracted.
                decimal subStockQty = ManufactureModule.Settings.UseSubManufactureStockQty ? ManufactureModule.Settings.AllStores ? subManufacture.Item.StockQty : subManufacture.Item.DefaultStockQty : 0;
                decimal subWorkOrderQty = ManufactureModule.Settings.UseSubManufactureWorkOrderQty ? subManufacture.Item.WorkOrderQty : 0;
                dictSubStore.Add(subManufacture.ItemId, subStockQty + subWorkOrderQty);
            }

            int maxLevel = subManufacturesList.Select(sub => sub.Level).Max();
            int level = 0;
            // Levels run from the top down, so a parent consumes stock and rescales its children
            // before those children draw on the pool.
            while (level <= maxLevel)
            {
                foreach (SubManufacture subManufacture in subManufacturesList.FindAll(sub => sub.Level == level))
                {
                    // Takes the smaller of pool and demand. For example, pool 5 and demand 8 give
                    // 5, leaving demand 3 and pool 0; pool 12 and demand 8 give 8 and leave pool
                    // 4.
                    decimal availabeQty = dictSubStore[subManufacture.ItemId] >= subManufacture.RequiredQty ? subManufacture.RequiredQty : dictSubStore[subManufacture.ItemId];
                    if (availabeQty <= 0) continue;
                    decimal oldReqQty = subManufacture.RequiredQty;
                    subManufacture.RequiredQty = subManufacture.RequiredQty - availabeQty;
                    dictSubStore[subManufacture.ItemId] = dictSubStore[subManufacture.ItemId] - availabeQty;
                    // The old demand is passed so that children are scaled by new over old, here
                    // 3/8.
                    UpdateSubLevels(subManufacturesList, subManufacture, oldReqQty);
                }
                level++;
            }
        }

        public static Result CreateSubManufactureByLevel(DbSet<SubManufacture> listSubManufactures, SubManufacture subManufactureParent, Manufacture manufacture, IBOM bom, decimal Qty, int Level)
        {
            Result result = new Result();
            if (bom == null) return result;
            // Depth past 50 is treated as a cycle in the structures, and an error is returned
            // instead of recursing further.
            if (Level > 50)
            {
                result.AddError("Wystąpiło prawdopodobne zapętlenie na Strukturze " + bom.Shortcut);
                return result;
            }

            // Only input lines are expanded; a line naming the BOM's own item is skipped.
            foreach (BOMLine bomLine in bom.Lines.Where(ln => ln.Input && !(ln.ItemId == bom.ItemId)))
            {
                // Issue lines whose item has no BOM, and phantom lines whose item has no phantom
                // BOM, are skipped.
                if (!bomLine.IsIssueLine || bomLine.Item.BOMs.Count != 0)
                {
                    if (!bomLine.IsPhantomLine || bomLine.Item.PhantomBOMs.Count != 0)
                    {
                        // Line quantity is grossed up by its scrap percent: quantity 2 with scrap
                        // 5 gives 2 + 2*5/100 = 2.1.
                        decimal bomLineItemQty = ((bomLine.Quantity + bomLine.Quantity * bomLine.Scrap / 100));
                        switch (bomLine.Type)
                        {
                            case BOMLineType.IssueLine:
                                SubManufacture subManufacture = new SubManufacture
                                {
                                    ItemId = bomLine.ItemId,
                                    Description = "Pochodne od: " + bom.Item.Shortcut,
                                    Um = bomLine.Um,
                                    ManufactureParentId = manufacture.Id,
                                    StartDate = manufacture.StartDate,
                                    FinishDate = manufacture.FinishDate,
                                    BomId = bomLine.Item.DefaultBOM != null ? bomLine.Item.DefaultBOM.Id : ZeroId,
                                    Level = Level,
                                    SubManufactureParent = subManufactureParent
                                };

                                if (bom.BatchSize > 0)
                                {
                                    subManufacture.PlanQty = (Qty * bomLineItemQty) / bom.BatchSize;
                                    subManufacture.RequiredQty = (Qty * bomLineItemQty) / bom.BatchSize;
                                    subManufacture.AvaliableQty = subManufacture.RequiredQty;
                                    listSubManufactures.Add(subManufacture);
                                    // The recursion uses this row as parent and its planned
                                    // quantity, so grandchildren are sized from it.
                                    result += CreateSubManufactureByLevel(listSubManufactures, subManufacture, manufacture, bomLine.Item.DefaultBOM, subManufacture.PlanQty, Level + 1);
                                }
                                break;
                            case BOMLineType.PhantomLine:
                                // Phantom lines of a work order BOM are not expanded at all.
                                if (bom is WorkOrderBOM) break;
                                // The phantom's components attach to the current parent row rather
                                // than a new one, though their Level still rises by one; a batch
                                // size of zero or below passes quantity 0.
                                result += CreateSubManufactureByLevel(listSubManufactures, subManufactureParent, manufacture, bomLine.Item.PhantomBOM, (bom.BatchSize > 0 ? Qty * bomLineItemQty / bom.BatchSize : 0), Level + 1);
                                break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Rescales every descendant of subManufacture after its demand changed, dividing by the
        /// third argument, which is the parent's demand before the change. For example, a parent
        /// going from 8 to 3 turns a child of 16 into 16*3/8 = 6, and the child's old 16 is then
        /// passed down for its own children.
        /// </summary>
        public static void UpdateSubLevels(DbSet<SubManufacture> listSubManufactures, SubManufacture subManufacture, decimal batchSize)
        {
            foreach (SubManufacture sub in listSubManufactures.FindAll(sub => sub.SubManufactureParent == subManufacture))
            {
                decimal currentSubQty = sub.RequiredQty;
                // A zero divisor, or a child already at zero, sets the child to zero without
                // dividing.
                if (batchSize == 0 || currentSubQty == 0)
                {
                    sub.RequiredQty = 0;
                }
                else sub.RequiredQty = sub.RequiredQty * subManufacture.RequiredQty / batchSize;
                UpdateSubLevels(listSubManufactures, sub, currentSubQty);
            }
        }

        public static Result ClearSubManufactures()
        {
            return Where(sub => sub.Type == 3).Load().Delete();
        }
        
        public static DbSet<SubManufacture> Load(Manufacture parent)
        {
            // The OnLoad hook presets the cached parent on each row, so reading ManufactureParent
            // needs no further fetch.
            return Where(p => p.ManufactureParentId == parent.Id)
                .OnLoad(sm => sm._manufactureParent = parent)
                .Load();
        }

        public static DbSet<SubManufacture> Load(Product product)
        {
            return Where(m => m.ItemId == product.Id)
                .OnLoad(m => m._product = product)
                .Load();
        }
    }
}
