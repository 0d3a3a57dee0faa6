/*
 * Product handles manufactured items: its constructor sets the manufacture item type, and the
 * table filter selects only type 1 rows. It derives planning figures such as the shortage turned
 * into PlanQty and whether the default BOM's components cover PlanQty. It also counts how many
 * units sub-product availability allows. Two static caches collect BOM lines for manufactured
 * items, scaled to remaining quantities from released work orders and from the default master
 * schedule. Per-instance sets are loaded lazily and dropped in Clear, while action methods hand
 * work to Manufacture, MasterSchedule and SubManufacture.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Hydra.Core;
using Hydra.Enova;
using Worm;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Features;
using Worm.Revisions;

namespace Lorvirix.Manufacture.Business
{
    [Serializable]
    [DbTable("Item", "(Type = 1)", TableFlags.None)]
    [Permission(Permission.Products)]
    public class Product : ItemBase<Product>
    {
        private decimal _planQty;
        /// <summary>
        /// Cached answer for ExistsComponents, valid only while _flagExistsComponents is true;
        /// setting PlanQty clears both.
        /// </summary>
        private bool _existsComponents;
        private bool _flagExistsComponents;
        private DbSet<SubManufacture> _submanufactures;
        private DbSet<BOMLine> _bomline;

        /// <summary>
        /// These caches are static, so every Product shares them; Clear resets only
        /// _manufactureScheduleBomLines, while _subManufactureBomLines stays built for the process.
        /// </summary>
        private static DbSet<BOMLine> _subManufactureBomLines;
        private static DbSet<BOMLine> _manufactureScheduleBomLines;

        public Product()
        {
            Type = ItemType.Manufacture;
        }

        /// <summary>
        /// Ilość brakująca w zatapialnych części
        /// </summary>
        public decimal SubManufactureQty
        {
            // Reading this loads SubManufactures on first use.
            get { return SubManufactures.Sum(sub => sub.RequiredQty); }
        }

        /// <summary>
        /// Ilość z zapotrzebowania zaplanowana
        /// </summary>
        public decimal SubManufacturePlanQty
        {
            get { return SubManufactures.Sum(sub => sub.PlanQty); }
        }

        /// <summary>
        /// Ilość która musi zostać zamówiona na podstawie braków ZW i ZS oraz planowanych zleceń
        /// </summary>
        public decimal NewOrderQty
        {
            // A negative result is a shortage; e.g. stock 10 plus work orders 5 minus sales orders
            // 25 gives -10, which SetPlanQty turns into a PlanQty of 10.
            get { return DefaultStockQty + WorkOrderQty - SalesOrderQty; }
        }

        #region Create manufacture with ko

        /// <summary>
        /// Ilość do zaplanowania wyprodukowania
        /// </summary>
        public decimal PlanQty
        {
            get { return _planQty; }
            set
            {
                _planQty = value;
                _flagExistsComponents = false;
                _existsComponents = false;
            }
        }

        /// <summary>
        /// Przedmiot posiada wystarczającą ilość komponentów w wystarczającej ilości aby wygenerować zlecenie
        /// </summary>
        public bool ExistsComponents
        {
            get
            {
                // Evaluated once per PlanQty value; a non-positive PlanQty marks the flag and
                // returns false while the cached value remains false.
                if (_flagExistsComponents == false)
                {
                    _flagExistsComponents = true;
                    if (PlanQty <= decimal.Zero)
                        return false;

                    var defaultBomId = DefaultBOM?.Id;

                    // Only input, non-routing lines of the default BOM are checked.
                    var bomLines = DbObject<BOMLine>.Where(line => line.Type != BOMLineType.RoutingLine && line.BOMId == defaultBomId && line.Input).Load();

                    // No lines means false; otherwise each item needs default stock of at least
                    // IssuePlanQty × PlanQty, e.g. 2 per unit × 5 planned needs 10.
                    _existsComponents = bomLines.Any() && bomLines.All(line => line.Item.DefaultStockQty >= (line.IssuePlanQty * PlanQty));
                }

                return _existsComponents;
            }
        }
        #endregion

        public decimal IssueQty
        {
            get
            {
                // Summed in the database over this item's issues, including scrap; the provider's
                // null function turns the SUM of no rows into 0.
                return DbObject<WorkOrderIssue>.Where(issue => issue.ItemId == Id).GetScalar<decimal>(Provider.IsNullFunction + "(SUM(IssueQty+IssueScrapQty),0)");
            }
        }

        /// <summary>
        /// Ilość w zleceniach
        /// </summary>
        public decimal ManufactureQty
        {
            get { return Manufactures.Sum(sub => sub.ToDoQty); }
        }

        /// <summary>
        /// podprodukty w tym podprodukcji
        /// </summary>
        public DbSet<SubManufacture> SubManufactures
        {
            get { return _submanufactures ?? (_submanufactures = SubManufacture.Load(this)); }
        }

        /// <summary>
        /// Linie wszystkie rozchodowe nieroutingowe
        /// </summary>
        public DbSet<BOMLine> BomLines
        {
            // Selects BOM lines where this product is the input item, i.e. lines that consume it,
            // not the lines of its own BOM.
            get { return _bomline ?? (_bomline = DbObject<BOMLine>.Where(bl => bl.ItemId == Id && bl.Type != BOMLineType.RoutingLine && bl.Input).Load()); }
        }

        /// <summary>
        /// podprodukty używane w procesnie
        /// </summary>
        public static DbSet<BOMLine> SubManufactureBomLines
        {
            get
            {
                // Built once from released work orders of that kind; each uncompleted line's
                // manufactured-item BOM lines get its id and a quantity scaled to what remains.
                if (_subManufactureBomLines == null)
                {
                    _subManufactureBomLines = new DbSet<BOMLine>();

                    var workOrders = WorkOrder.GetReleasedWorkOrders("Zlecenie Wysyłki");

                    var workOrderLines = WorkOrderLine.GetUncomplitedLines(workOrders).ToList();

                    foreach (var workOrderLine in workOrderLines)
                    {
                        var remainingQty = workOrderLine.PlanQty - workOrderLine.CompletedQty;

                        var lines = workOrderLine.BOM.LinesTree.Where(bomLine => bomLine.Item.Type == ItemType.Manufacture).ToArray();

                        foreach (var line in lines)
                        {
                            line.WorkOrderLineId = workOrderLine.Id;
                            // Per-batch quantity scaled to the remaining output; e.g. 50
                            // remaining, 4 per batch and a batch size of 10 gives 20.
                            line.Quantity = remainingQty * line.Quantity / workOrderLine.BOM.BatchSize;
                            _subManufactureBomLines.Add(line);
                        }
                    }
                }

                return _subManufactureBomLines;
            }
        }

        /// <summary>
        /// podprodukty używane w podprodukcji
        /// </summary>
        public static DbSet<BOMLine> ManufactureScheduleBomLines
        {
            get
            {
                if (_manufactureScheduleBomLines == null)
                {
                    _manufactureScheduleBomLines = new DbSet<BOMLine>();

                    // Only the default master schedule is used; without one the cache stays empty.
                    var masterSchedule = DbObject<MasterSchedule>.Where(mps => mps.IsDefault).Get();

                    if (masterSchedule != null)
                    {
                        foreach (var manufactureScheduleLine in masterSchedule.ManufactureLines)
                        {
                            var placQty = manufactureScheduleLine.PlanQty - manufactureScheduleLine.CompletedQty;

                            // Lines with nothing left to make or without a BOM contribute nothing.
                            if (placQty <= decimal.Zero || !manufactureScheduleLine.ExistsBOM)
                                continue;

                            var bom = manufactureScheduleLine.Item.DefaultBOM;

                            if (bom == null)
                                continue;

                            foreach (var bomLine in bom.LinesTree.Where(bomLine => bomLine.Item.Type == ItemType.Manufacture))
                            {
                                // Scaled by the batch size of the line's own base BOM, e.g. 30
                                // remaining × 2 ÷ 5 = 12.
                                bomLine.Quantity = placQty * bomLine.Quantity / bomLine.BaseBom.BatchSize;
                                _manufactureScheduleBomLines.Add(bomLine);
                            }
                        }
                    }
                }
                return _manufactureScheduleBomLines;
            }
        }

        public Result SetAvailableSubManufactureQty()
        {
            var count = 0;
            var result = new Result();

            // Tries 1, 2, 3, … units until the check fails, keeping the last count that passed; if
            // checks succeed for 3 and fail for 4, count is 3.
            while (result.Succeed)
            {
                var tempCount = count + 1;
                result = BOM.CheckAvailableSubLines(DefaultBOM, tempCount, 0);

                if (result.Succeed)
                    count++;
            }

            AvailableSubManufactureQty = count;

            // The failing check's result is discarded and replaced by the save result.
            result = Save();
            if(result.Succeed)
                result.AddInfo("Ilość możliwa do wyprodukowania produktu " + Shortcut + ": " + count.ToString("n2"));

            return result;
        }


        /// <summary>
        /// Czy produkt jest produktem pośrednim
        /// </summary>
        public bool IsSubProduct
        {
            get
            {
                // True when any BOM line consumes this item as an input.
                return DbObject<BOMLine>.Where(line => line.ItemId == Id && line.Input).Any();
            }
        }

        protected override void OnAfterSave(Result result)
        {
            NotifyItemChanged();
            base.OnAfterSave(result);
        }

        public override void Clear()
        {
            base.Clear();
            _submanufactures = null;
            _bomline = null;
            _manufactureScheduleBomLines = null;
        }

        public override Result Load(int id, bool bypassCache)
        {
            var result = base.Load(id, bypassCache);

            // Empty Shortcut and Name fall back to the linked Article's values after loading.
            if (string.IsNullOrEmpty(Shortcut))
                Shortcut = Article.Shortcut;

            if (string.IsNullOrEmpty(Name))
                Name = Article.Name;

            return result;
        }

        public Result AddToManufacture()
        {
            return Business.Manufacture.CreateManufacture(this);
        }


        public Result AddToMasterSchedule()
        {
            // The true flag here and false in the next method are the only difference between the
            // two schedule calls.
            return MasterSchedule.AddToMasterSchedule(this, true);
        }

        public Result AddToMasterScheduleWithoutSubManufacture()
        {
            return MasterSchedule.AddToMasterSchedule(this, false);
        }

        public void SetPlanQty()
        {
            // Only a negative NewOrderQty yields a positive PlanQty; a surplus gives zero, and the
            // setter invalidates ExistsComponents.
            PlanQty = NewOrderQty < decimal.Zero ? Math.Abs(NewOrderQty) : decimal.Zero;
        }

        public static Result CreateSubManufactures()
        {
            return SubManufacture.CreateSubManufactures();
        }

    }
}
