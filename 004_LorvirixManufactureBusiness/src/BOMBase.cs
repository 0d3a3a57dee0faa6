/*
 * A bill of materials is held here: a batch size for a produced item, a type, validity dates, and
 * lazily cached line sets read from storage (Lines, ItemLines, RoutingLines). The tree properties
 * flatten nested default and phantom structures into one detached set of cloned lines, with
 * quantities scaled to the batch. They do this through recursive static walkers that append to the
 * very set the property is building. Save validates, recalculates EstimatedCost recursively and
 * LaborTime, may make the structure its item's default, and then saves through the base class.
 * OnAfterSave stores the lines and evicts the Id from the four typed caches. Static helpers copy
 * and merge structures, expand phantoms and check stock, and every cached field has to be reset
 * after lines change underneath it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using Worm;
using Worm.Attachments;
using Worm.Core;
using Worm.Features;
using Lorvirix.Manufacture.Business.Schedules;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// The self-referencing constraint ties the inherited static queries such as Where and Load,
    /// which this class calls unqualified, to the concrete structure type T, so they return sets of
    /// that type.
    /// </summary>
    public abstract class BOMBase<T> : MRPObject<T>, IBOM
        where T : BOMBase<T>, new()
    {
        protected BOMBase()
        {
            // A new structure starts with a batch of 1, so the per-batch divisions in
            // GetBatchesCount, GetEstimatedCost and CloneBomLine have a positive divisor until a
            // caller sets something else.
            BatchSize = 1;
        }

        #region Fields and Properties

        /// <summary>
        /// Backing field of BatchSize. Unlike the auto-properties around it, it is written only
        /// through Set with the property name.
        /// </summary>
        [DbField("BatchSize", 20, 4)]
        private decimal _batchSize;

        [DbField(FieldFlags.NotNull)]
        public int ItemId { get; set; }

        public decimal BatchSize
        {
            get
            {
                return _batchSize;
            }

            set
            {
                Set(ref _batchSize, value, "BatchSize");
            }
        }

        [DbField(FieldFlags.NotNull)]
        public BOMType Type { get; set; }

        [DbField]
        public bool DefaultBOM { get; set; }

        /// <summary>
        /// Derived purely from Type and not stored on its own. Every phantom-specific rule in
        /// AddLineAndRemoveOldLine, ValidateBeforeSave and OnBeforeSave keys off this flag.
        /// </summary>
        public bool IsPhantomBOM
        {
            get
            {
                return Type == BOMType.PhantomBOM;
            }
        }

        [DbField]
        public bool MultiLevelBOM { get; set; }

        [DbField(FieldFlags.Object)]
        protected int? ContractorId { get; set; }

        [DbField(20, 4)]
        public decimal EstimatedCost { get; set; }

        [DbField]
        public TimeSpan LaborTime { get; set; }

        [DbField(FieldFlags.Object)]
        public DateTime? ValidFrom { get; set; }

        [DbField(FieldFlags.Object)]
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Display name of the structure type, taken from the description of the Type enum value.
        /// Subclasses may override it.
        /// </summary>
        protected virtual string TypeName
        {
            get
            {
                return Type.GetDescription();
            }
        }

        /// <summary>
        /// Holds the item Id from before the latest SetItem call, so that AddLineAndRemoveOldLine
        /// can find and drop the output line of the previous item.
        /// </summary>
        protected int OldItemId { get; set; }

        #endregion

        #region References

        /// <summary>
        /// Resolved lazily from ItemId. Because SetItem clears the backing field at its end, the
        /// next read fetches again by the new ItemId rather than returning the object that was
        /// assigned.
        /// </summary>
        public Product Product
        {
            get
            {
                return _product ?? (_product = DbObject<Product>.GetOrCreate(ItemId));
            }

            set
            {
                SetItem<Product>(ref _product, value);
            }
        }

        private Product _product;

        /// <summary>
        /// A second view of the same ItemId as Product, cached in its own field. Assigning either
        /// one changes ItemId for both.
        /// </summary>
        public Item Item
        {
            get
            {
                return _item ?? (_item = DbObject<Item>.GetOrCreate(ItemId));
            }

            set
            {
                SetItem<Item>(ref _item, value);
            }
        }

        private Item _item;

        /// <summary>
        /// Loaded once and then cached until Clear, or until an AddLine overload on a stored
        /// structure drops the cache. Each later Add to the set triggers Orderer.Renumber through
        /// the OnAdd hook.
        /// </summary>
        public DbSet<BOMLine> Lines
        {
            get
            {
                if (_lines == null)
                {
                    _lines = LoadOrEmptyIfNew(LineBase<BOMLine>.Select(this));

                    _lines.OnAdd(li =>
                        {
                            Orderer.Renumber(_lines);
                        });

                    // Only on first load is the output line of the structure's own item given the
                    // current BatchSize. After that, changing BatchSize leaves this line alone
                    // until the cache is reset, and SetBatchSize rescales all lines itself.
                    var line = _lines.FirstOrDefault(l => l.IsIssueLine && l.Output && l.ItemId == ItemId);
                    if (line != null)
                    {
                        line.Quantity = BatchSize;
                    }
                }

                return _lines;
            }
        }

        private DbSet<BOMLine> _lines;

        /// <summary>
        /// For a single-level structure, the tree is built by recursively expanding default and
        /// phantom sub-structures. For a multi-level structure, the lines already hold the nested
        /// components, so the non-routing lines are copied in as the same instances rather than as
        /// clones.
        /// </summary>
        public DbSet<BOMLine> LinesTree
        {
            get
            {
                if (_linestree == null)
                {
                    // The empty set is assigned before the walker runs because InitTreeLine reads
                    // bom.LinesTree to number and add lines. With the field still null, that read
                    // would re-enter this getter and recurse without end.
                    _linestree = new DbSet<BOMLine>();
                    if (!MultiLevelBOM)
                    {
                        // Top-level lines get ParentId ZeroId here, whereas GetLinesTree passes
                        // null. Code that looks for root lines has to allow for whichever of the
                        // two built the cached set.
                        InitTreeLine(this, this, ZeroId, BatchSize, 0, true, true);
                    }
                    else
                    {
                        foreach (var bomLine in Lines.Where(l => !l.IsRoutingLine))
                        {
                            _linestree.Add(bomLine);
                        }
                    }
                }

                return _linestree;
            }
        }

        private DbSet<BOMLine> _linestree;

        /// <summary>
        /// Routing lines and input item lines of this structure and of its expanded sub-structures.
        /// In this tree, ParentId holds the parent's tree LineNr, not a line Id. As with LinesTree,
        /// the field is set before the walker runs so that the walker's reads of RoutingLinesTree
        /// hit the set under construction.
        /// </summary>
        public DbSet<BOMLine> RoutingLinesTree
        {
            get
            {
                if (_routinglinestree == null)
                {
                    _routinglinestree = new DbSet<BOMLine>();
                    InitRoutingTreeLine(this, this, null, BatchSize, 0);
                }

                return _routinglinestree;
            }
        }

        private DbSet<BOMLine> _routinglinestree;

        /// <summary>
        /// Replaces the cached LinesTree with a set filtered by direction. Later reads of
        /// LinesTree, including ComponentCost, see this filtered set until RefreshLinesTree or
        /// Clear resets it.
        /// </summary>
        public DbSet<BOMLine> GetLinesTree(bool input, bool output)
        {
            _linestree = new DbSet<BOMLine>();
            InitTreeLine(this, this, null, BatchSize, 0, input, output);

            return _linestree;
        }

        /// <summary>
        /// Only input lines are included, and only phantom lines are expanded, through the item's
        /// first phantom structure. The walker caps depth at 50 levels instead of the 99 used by
        /// the other trees.
        /// </summary>
        public DbSet<BOMLine> PhantomLinesTree
        {
            get
            {
                if (_phantomlinestree == null)
                {
                    _phantomlinestree = new DbSet<BOMLine>();
                    InitPhantomTreeLine(this, this, null, BatchSize, 0);
                }

                return _phantomlinestree;
            }
        }

        private DbSet<BOMLine> _phantomlinestree;

        /// <summary>
        /// The first line flagged as output, whatever its item. This can differ from the output
        /// line of the structure's own item when several output lines exist.
        /// </summary>
        [UsedImplicitly]
        public BOMLine OutputLine
        {
            get
            {
                return Lines.FirstOrDefault(bl => bl.Output);
            }
        }

        /// <summary>
        /// Keeps the output lines in step after the produced item changes. It adds an output line
        /// for the new item with the batch quantity, removes the old item's output line, and then
        /// persists and reloads when the structure is already stored. Phantom structures skip both
        /// line changes because OnBeforeSave rejects any output line on them.
        /// </summary>
        private void AddLineAndRemoveOldLine(Item item)
        {
            var itemId = item.Id;
            if (!IsPhantomBOM && !Lines.Any(line => line.ItemId == itemId && line.Output))
            {
                AddLine(item, BatchSize, false, true);
            }

            // Runs only when there was a previous item and it differs from the current one. A
            // first assignment, where OldItemId is ZeroId, therefore removes nothing.
            if (!IsPhantomBOM && OldItemId != ZeroId && OldItemId != ItemId)
            {
                var oldLine = Lines.Find(line => line.ItemId == OldItemId && line.Output);
                if (oldLine != null)
                {
                    Lines.Remove(oldLine);
                }
            }

            // New or temporary structures only hold the change in memory; it reaches storage
            // through their own later Save. Stored ones are saved at once and reloaded so that
            // cached sets match the database.
            if (!IsNew && !IsTemp)
            {
                Save();
                Reload(true);
            }

            // Both line views are announced because the change touches output lines, which appear
            // in Lines and in ItemLines.
            OnPropertyChanged("Lines");
            OnPropertyChanged("ItemLines");
        }

        /// <summary>
        /// Shared setter for Product and Item. It records the old Id, switches ItemId (to ZeroId on
        /// null, which then returns with no other changes), copies the item's shortcut and name
        /// when the item really changed, and syncs the output line. Setting the cached field back
        /// to null at the end makes the getter reload by Id.
        /// </summary>
        private void SetItem<TI>(ref TI item, TI value)
            where TI : ItemBase<TI>, new()
        {
            OldItemId = ItemId;
            item = value;
            ItemId = item != null ? item.Id : ZeroId;
            if (item == null)
            {
                return;
            }

            if (OldItemId != ItemId)
            {
                SetUniqueShortcut(item.Shortcut);
                Name = item.Name;
            }

            // The line logic always works with an Item, so a Product assignment is re-fetched as
            // an Item with the same Id.
            AddLineAndRemoveOldLine(DbObject<Item>.GetOrCreate(item.Id));
            item = null;
        }

        /// <summary>
        /// Appends an increasing counter until no stored structure of type T has the shortcut. For
        /// example, if "ABC" and "ABC 1" are taken, the loop tries "ABC 1", then "ABC 2", and keeps
        /// "ABC 2". The counter is appended to the original text each time, not stacked.
        /// </summary>
        private void SetUniqueShortcut(string shortcut)
        {
            string newShortcut = shortcut;
            for (int i = 1; Where((T b) => b.Shortcut == newShortcut).Any(); i++)
            {
                newShortcut = shortcut + " " + i;
            }

            Shortcut = newShortcut;
        }

        /// <summary>
        /// Walks in three passes. It clones the routing lines in line-number order, then the input
        /// item lines, recursing into default structures of manufactured items and into the first
        /// phantom structure of phantom lines, and finally re-points routing lines whose parent is
        /// an item line. Each recursion passes the clone's tree number as parent and its scaled
        /// quantity as the sub-batch. Depth stops after level 99.
        /// </summary>
        private static void InitRoutingTreeLine(IBOM bom, IBOM mainBom, int? parentId, decimal batchSize, int level)
        {
            if (level > 99)
            {
                return;
            }

            if (mainBom == null)
            {
                return;
            }

            // Maps an original routing line Id to its number in the tree, so that children at this
            // level can point at their parent's tree number.
            var routingLinesDic = new Dictionary<int, int>();

            foreach (var routingLine in mainBom.RoutingLines.OrderBy(rl => rl.LineNr))
            {
                int nextLineNr = GetNextLineNr(bom.RoutingLinesTree);
                var treeLine = CloneBomLine(routingLine, mainBom, batchSize, nextLineNr, parentId, level);
                // A parent is remapped only if it has already been seen. Routing lines whose
                // parent is not an earlier routing line keep the parentId passed in from the
                // caller.
                if (routingLine.ParentId != null)
                {
                    if (routingLinesDic.ContainsKey(routingLine.ParentId.Value))
                    {
                        treeLine.ParentId = routingLinesDic[routingLine.ParentId.Value];
                    }
                }

                if (bom.RoutingLinesTree.All(bl => bl.LineNr != nextLineNr))
                {
                    bom.RoutingLinesTree.Add(treeLine);
                    routingLinesDic.Add(routingLine.Id, nextLineNr);
                }
            }

            // Phantom lines of a work order structure are skipped below, because SaveLines expands
            // them into stored child lines of the same structure.
            foreach (var bomLine in mainBom.ItemLines.Where(ln => ln.Input).OrderBy(l => l.LineNr))
            {
                if (bomLine.IsPhantomLine && mainBom.Type == BOMType.WorkOrderBOM)
                {
                    continue;
                }

                int nextLineNr = GetNextLineNr(bom.RoutingLinesTree);
                var treeLine = CloneBomLine(bomLine, mainBom, batchSize, nextLineNr, parentId, level);
                if (bomLine.ParentId != null)
                {
                    if (routingLinesDic.ContainsKey(bomLine.ParentId.Value))
                    {
                        treeLine.ParentId = routingLinesDic[bomLine.ParentId.Value];
                    }
                }

                if (bom.RoutingLinesTree.All(ln => ln.LineNr != treeLine.LineNr))
                {
                    bom.RoutingLinesTree.Add(treeLine);
                }

                // Recursion continues under the clone's tree number with its scaled quantity as
                // the batch. For example, a line needing 5 of an item whose default structure has
                // batch 10 expands that structure's lines at half their quantities.
                if (IsIssueLine(bomLine) && bomLine.Item.DefaultBOM != null)
                {
                    InitRoutingTreeLine(bom, bomLine.Item.DefaultBOM, treeLine.LineNr, treeLine.Quantity, level + 1);
                }
                else if (IsPhantomLine(bomLine))
                {
                    InitRoutingTreeLine(bom, bomLine.Item.PhantomBOMs.FirstOrDefault(), treeLine.LineNr, treeLine.Quantity, level + 1);
                }
            }

            // The last pass handles routing lines whose parent is one of mainBom's item lines,
            // which the dictionary could not map. It finds both clones by their original Id and
            // sets the child's ParentId to the parent clone's tree LineNr.
            foreach (var mainLine in mainBom.RoutingLines.Where(bl => bl.ParentId != null))
            {
                var mainParentLine = mainBom.Lines.FirstOrDefault(bl => bl.Id == mainLine.ParentId);
                var parentLine = bom.RoutingLinesTree.FirstOrDefault(rlt => rlt.Id == mainLine.Id);
                if (mainParentLine != null && parentLine != null)
                {
                    var newParentLine = bom.RoutingLinesTree.FirstOrDefault(rlt => rlt.Id == mainParentLine.Id);
                    if (newParentLine != null)
                    {
                        parentLine.ParentId = newParentLine.LineNr;
                    }
                }
            }
        }

        /// <summary>
        /// Flattens mainBom into bom.LinesTree in line-number order. It honours the input and
        /// output filters, drops routing lines and the phantom lines of work order structures, and
        /// recurses like InitRoutingTreeLine. Here children get the clone's Id, which is the source
        /// line's Id, as ParentId. Depth stops after level 99.
        /// </summary>
        private static void InitTreeLine(IBOM bom, IBOM mainBom, int? parentId, decimal batchSize, int level, bool input, bool output)
        {
            if (level > 99)
            {
                return;
            }

            if (mainBom == null)
            {
                return;
            }

            foreach (var bomLine in mainBom.Lines.OrderBy(l => l.LineNr))
            {
                if (bomLine.Input && !input)
                {
                    continue;
                }

                if (bomLine.Output && !output)
                {
                    continue;
                }

                if (!IsBomLine(bomLine, mainBom))
                {
                    continue;
                }

                int nextLineNr = GetNextLineNr(bom.LinesTree);
                var treeLine = CloneBomLine(bomLine, mainBom, batchSize, nextLineNr, parentId, level);
                // Clones keep the source Id, so a line already in the tree is not added twice. The
                // recursion below still runs whether or not the clone was added.
                if (bom.LinesTree.All(ln => ln.Id != treeLine.Id))
                {
                    bom.LinesTree.Add(treeLine);
                }

                if (IsIssueLine(bomLine) && bomLine.Item.DefaultBOM != null)
                {
                    InitTreeLine(bom, bomLine.Item.DefaultBOM, treeLine.Id, treeLine.Quantity, level + 1, input, output);
                }
                else if (IsPhantomLine(bomLine))
                {
                    InitTreeLine(bom, bomLine.Item.PhantomBOMs.FirstOrDefault(), treeLine.Id, treeLine.Quantity, level + 1, input, output);
                }
            }
        }

        /// <summary>
        /// Expands only input phantom lines whose item has at least one phantom structure, so the
        /// FirstOrDefault used by the callers returns a structure.
        /// </summary>
        private static bool IsPhantomLine(BOMLine line)
        {
            return line.Input && line.IsPhantomLine && line.Item.PhantomBOMs.Any();
        }

        /// <summary>
        /// Expands only input issue lines for manufactured items that have at least one structure.
        /// The callers also require a DefaultBOM before recursing.
        /// </summary>
        private static bool IsIssueLine(BOMLine line)
        {
            return line.Input && line.IsIssueLine && line.Item.Type == ItemType.Manufacture && line.Item.BOMs.Any();
        }

        /// <summary>
        /// Returns one past the highest number, or 1 for an empty set. DefaultIfEmpty yields a
        /// single null, which the null-conditional maps to 0. For example, numbers 1, 2 and 5 give
        /// 6.
        /// </summary>
        private static int GetNextLineNr(IEnumerable<BOMLine> bomLines)
        {
            return bomLines.DefaultIfEmpty().Max(bl => bl?.LineNr ?? 0) + 1;
        }

        /// <summary>
        /// Builds a detached tree line that keeps the source Id, type, names and BOMId but takes a
        /// new tree number, parent and level. Quantities are rescaled to the requested batch as
        /// batchSize × quantity / mainBom.BatchSize, so 5 × 4 / 10 gives 2.
        /// </summary>
        private static BOMLine CloneBomLine<TLine>(TLine line, IBOM mainBom, decimal batchSize, int lineNr, int? parentId, int level) where TLine : LineBase<TLine>, new()
        {
            var bomLine = new BOMLine(line.BaseBom)
            {
                Id = line.Id,
                LineNr = lineNr,
                Type = line.Type,
                Shortcut = line.Shortcut,
                Name = line.Name,
                BOMId = line.BOMId,
                ParentId = parentId,
                Level = level,
            };

            if (line is BOMLine)
            {
                bomLine.Item = line.Item;
                bomLine.Um = line.Um;
                bomLine.Input = line.Input;
                bomLine.Output = line.Output;
                bomLine.Scrap = line.Scrap;
                // Item lines of a structure with a zero batch get quantity 0. Routing lines in the
                // same case keep their original quantity unscaled.
                bomLine.Quantity = mainBom.BatchSize > 0 ? batchSize * line.Quantity / mainBom.BatchSize : 0;
                bomLine.Description = line.Description;
            }
            else if (line is RoutingLine)
            {
                bomLine.ProcessId = line.ProcessId;
                bomLine.Quantity = mainBom.BatchSize > 0 ? batchSize * line.Quantity / mainBom.BatchSize : line.Quantity;
            }

            return bomLine;
        }

        /// <summary>
        /// Routing lines never belong to the item-line trees. Phantom lines are also left out in
        /// work order structures, where SaveLines has expanded their components into child lines.
        /// </summary>
        private static bool IsBomLine(BOMLine line, IBOM mainBom)
        {
            if (line.IsPhantomLine && mainBom.Type == BOMType.WorkOrderBOM)
            {
                return false;
            }

            if (line.IsRoutingLine)
            {
                return false;
            }

            return true;
        }

        private static void InitPhantomTreeLine(IBOM bom, IBOM mainBom, int? parentLineId, decimal batchSize, int level)
        {
            const int MaxLevel = 50;
            if (level > MaxLevel)
            {
                return;
            }

            if (mainBom == null)
            {
                return;
            }

            DbSet<BOMLine> lines = mainBom.Lines;
            // Sorts mainBom's cached Lines set in place, so the source structure's own Lines keep
            // the new order after this call.
            lines.Sort(BOMLine.CompareLineByNr);
            foreach (var line in lines.Where(line => line.Input))
            {
                if (!IsBomLine(line, mainBom))
                {
                    continue;
                }

                int nextLineNr = GetNextLineNr(bom.PhantomLinesTree);
                var depLine = CloneBomLine(line, mainBom, batchSize, nextLineNr, parentLineId, level);
                bom.PhantomLinesTree.Add(depLine);
                // Unlike the other walkers, this one adds every clone without checking Ids and
                // expands only phantom lines, using the first phantom structure with the clone's
                // Id as parent.
                if (line.IsPhantomLine && line.Item.PhantomBOMs.Any())
                {
                    var phantom = line.Item.PhantomBOMs.FirstOrDefault();
                    if (phantom != null)
                    {
                        InitPhantomTreeLine(bom, phantom, depLine.Id, depLine.Quantity, level + 1);
                    }
                }
            }
        }

        /// <summary>
        /// Queried directly, excluding routing-line types, and cached. Unlike Lines, the
        /// output-line quantity is re-synced to BatchSize on every read, not only on the first
        /// load.
        /// </summary>
        public DbSet<BOMLine> ItemLines
        {
            get
            {
                if (_itemLines == null)
                {
                    _itemLines = LoadOrEmptyIfNew(DbObject<BOMLine>.Where(b => b.BOMId == Id && b.Type != BOMLineType.RoutingLine));
                }

                var line = _itemLines.FirstOrDefault(l => l.IsIssueLine && l.ItemId == ItemId && l.Output);
                if (line != null)
                {
                    line.Quantity = BatchSize;
                }

                return _itemLines;
            }
        }

        private DbSet<BOMLine> _itemLines;

        public DbSet<RoutingLine> RoutingLines
        {
            get
            {
                return _routingLines ?? (_routingLines = LoadOrEmptyIfNew(DbObject<RoutingLine>.Where(b => b.BOMId == Id)));
            }
        }

        private DbSet<RoutingLine> _routingLines;

        public IEnumerable<Manufacture> Manufactures
        {
            get
            {
                return _manufactures ?? (_manufactures = LoadOrEmptyIfNew(DbObject<Manufacture>.Where(m => m.BomId == Id)));
            }
        }

        private IEnumerable<Manufacture> _manufactures;

        private Manufacture _manufacture;

        /// <summary>
        /// For a work order structure with a stored work order line, this is the manufacture record
        /// queried by that line's Id. Otherwise it is a new, unsaved Manufacture. Whichever one is
        /// produced stays cached until Clear.
        /// </summary>
        public Manufacture Manufacture
        {
            get
            {
                if (_manufacture == null)
                {
                    if (WorkOrderLine != null)
                    {
                        var lineId = WorkOrderLine.Id;
                        _manufacture = DbObject<Manufacture>.Where(m => m.WorkOrderLineId == lineId).Get();
                    }
                    else
                    {
                        _manufacture = new Manufacture();
                    }
                }

                return _manufacture;
            }
        }

        /// <summary>
        /// Queried only for work order structures. For every other type it stays null and no query
        /// is made.
        /// </summary>
        public WorkOrderLine WorkOrderLine
        {
            get
            {
                if (_workOrderLine == null && Type == BOMType.WorkOrderBOM)
                {
                    _workOrderLine = DbObject<WorkOrderLine>.Where(line => line.BOMId == Id).Get();
                }

                return _workOrderLine;
            }
        }

        private WorkOrderLine _workOrderLine;
        #endregion

        #region Methods
        /// <summary>
        /// Number of batches needed, rounded up. For example, qty 25 with batch 10 gives ⌈2.5⌉ = 3.
        /// A non-positive batch size always gives 1.
        /// </summary>
        public int GetBatchesCount(decimal qty)
        {
            if (BatchSize <= 0)
            {
                return 1;
            }

            return (int)Math.Ceiling(qty / BatchSize);
        }

        /// <summary>
        /// Uncached counterpart of WorkOrderLine, used where a fresh database read is wanted, such
        /// as before deletion.
        /// </summary>
        public WorkOrderLine GetWorkOrderLine()
        {
            if (Type != BOMType.WorkOrderBOM)
            {
                return null;
            }

            return DbObject<WorkOrderLine>.Where(line => line.BOMId == Id).Get();
        }

        /// <summary>
        /// Sums the estimated cost of purchased items across the cached LinesTree, so a tree
        /// narrowed earlier by GetLinesTree narrows this sum as well.
        /// </summary>
        public decimal ComponentCost
        {
            get
            {
                return LinesTree.Where(bl => bl.Item.Type == ItemType.Purchase).Sum(bl => bl.EstimatedCost);
            }
        }

        /// <summary>
        /// For a work order structure with schedules, the result is the span from the earliest
        /// start to the latest finish, whatever planQty is. Schedules from 08:00 to 12:00 and from
        /// 10:00 to 15:00 give 7 hours. If there are no schedules or the span is zero, it sums the
        /// labor time of each routing line's first norm for planQty.
        /// </summary>
        public TimeSpan GetLaborTime(decimal planQty)
        {
            var laborHours = TimeSpan.Zero;
            if (Type == BOMType.WorkOrderBOM && WorkOrderLine != null)
            {
                var schedules = Schedule.Load(WorkOrderLine);
                if (schedules.Any())
                {
                    laborHours = schedules.Max(s => s.FinishDate) - schedules.Min(s => s.StartDate);
                }
            }

            if (laborHours == TimeSpan.Zero)
            {
                RoutingLines.Select(routingLine => routingLine.Norms.FirstOrDefault()).Where(norm => norm != null).Select(norm => norm.GetLaborTime(planQty, true)).ForEach(ts => laborHours = ts + laborHours);
            }

            return laborHours;
        }

        /// <summary>
        /// Scales the per-batch EstimatedCost to the planned quantity. For example, cost 200 for
        /// batch 10 and plan 25 gives 25 × 200 / 10 = 500. A non-positive batch gives 0.
        /// </summary>
        public decimal GetEstimatedCost(decimal planQty)
        {
            if (BatchSize <= 0)
            {
                return 0;
            }

            return planQty * EstimatedCost / BatchSize;
        }

        /// <summary>
        /// Only the item and routing trees are reset here. The phantom tree stays cached until
        /// Clear.
        /// </summary>
        public void RefreshLinesTree()
        {
            _linestree = null;
            _routinglinestree = null;
            OnPropertyChanged("LinesTree");
            OnPropertyChanged("RoutingLinesTree");
        }

        /// <summary>
        /// Save recalculates EstimatedCost before persisting, so the message reports the freshly
        /// computed value.
        /// </summary>
        public Result SetEstimatedCost()
        {
            var res = Save();
            if (res.Succeed)
            {
                res.AddInfo("Koszt szacowany Struktury " + Shortcut + " wynosi: " + EstimatedCost.ToString("n2"));
            }

            return res;
        }

        /// <summary>
        /// Finds every stored input issue line that uses this structure's item and re-saves each
        /// owning structure except work order ones. Each such Save recalculates that parent's
        /// EstimatedCost, which picks up this structure's cost when it is the item's default. All
        /// results are gathered into one.
        /// </summary>
        public Result SetParentEstimatedCost()
        {
            var result = new Result();
            var bomLines = DbObject<BOMLine>.Where(l => l.Type == BOMLineType.IssueLine && l.Input && l.ItemId == ItemId).Load();
            foreach (var bl in bomLines)
            {
                var parentBom = bl.BaseBom;
                if (parentBom.Type == BOMType.WorkOrderBOM)
                {
                    continue;
                }

                var saveResult = parentBom.Save();
                if (saveResult.Succeed)
                {
                    saveResult.AddInfo($"Koszt szacowany Struktury {parentBom.Shortcut} wynosi: {parentBom.EstimatedCost:n2}");
                }

                result.Append(saveResult);
            }

            return result;
        }

        /// <summary>
        /// Recursive cost per batch. Purchased inputs add IssuePlanQty × LinePrice. Manufactured
        /// inputs add their default structure's cost scaled per batch. Routing lines add setup,
        /// labor, fixed and variable cost, and unexpanded phantom lines add their phantom
        /// structure's cost. Past level 99 the result is 0.
        /// </summary>
        private static decimal CalculateEstimatedCost(IBOM bom, int level = 0)
        {
            decimal estimatedCost = 0.0M;
            if (level > 99)
            {
                return estimatedCost;
            }

            foreach (var bomLine in bom.Lines.OrderBy(line => line.LineNr))
            {
                // A line with no Item matches none of the item branches and adds nothing.
                if (bomLine.IsIssueLine && bomLine.Item != null && bomLine.Item.Type != ItemType.Manufacture && bomLine.Input)
                {
                    estimatedCost += bomLine.IssuePlanQty * bomLine.LinePrice;
                }
                else if (bomLine.IsIssueLine && bomLine.Input && bomLine.Item != null && bomLine.Item.Type == ItemType.Manufacture)
                {
                    if (bom.MultiLevelBOM && bomLine.Children.Any())
                    {
                        // The children are lines of this structure that this loop costs one by
                        // one, so the line itself adds nothing; adding their sum would count them
                        // twice.
                    }
                    else
                    {
                        var subBom = bomLine.Item.DefaultBOM;
                        if (subBom != null)
                        {
                            var estimatedCostDefaultBom = CalculateEstimatedCost(subBom, level + 1);
                            // Scales the sub-structure's per-batch cost to this line's quantity.
                            // For example, 6 needed with a sub-cost of 50 for batch 10 gives 30. A
                            // zero sub-batch contributes 0.
                            estimatedCost += subBom.BatchSize > 0 ? bomLine.IssuePlanQty * estimatedCostDefaultBom / subBom.BatchSize : 0;
                        }
                    }
                }
                else if (bomLine.IsRoutingLine && bom.Type == BOMType.BaseBOM && !bomLine.WorkOrderLineId.HasValue)
                {
                    var laborCost = bomLine.LaborCost;
                    laborCost = CalculateLaborCost(bomLine.Norms, laborCost, bom.BatchSize);
                    estimatedCost += bomLine.SetupCost + laborCost + bomLine.FixedCost + bomLine.VariableCost;
                }
                else if (bomLine.IsRoutingLine && bom.Type == BOMType.WorkOrderBOM && bomLine.WorkOrderLineId.HasValue)
                {
                    var laborCost = bomLine.LaborCost;
                    var schedules = DbObject<Schedule>.Where(sch => sch.WorkOrderLineId == bomLine.WorkOrderLineId && sch.RoutingLineId == bomLine.Id).Load();
                    if (schedules.Any())
                    {
                        var schedule = schedules.FirstOrDefault();
                        if (schedule != null)
                        {
                            // The line's labor cost is treated as a rate per hour of the first
                            // schedule's setup plus labor time. For example, a rate of 40 with 0.5
                            // h setup and 2 h labor gives 100.
                            laborCost *= (decimal)(schedule.SetupTime + schedule.LaborTime).TotalHours;
                        }
                    }
                    else if (bomLine.Norms.Any())
                    {
                        laborCost = CalculateLaborCost(bomLine.Norms, laborCost, bom.BatchSize);
                    }

                    estimatedCost += bomLine.SetupCost + laborCost + bomLine.FixedCost + bomLine.VariableCost;
                }
                else if (bomLine.IsPhantomLine && bomLine.Item != null && !bomLine.Children.Any())
                {
                    // Phantom lines not expanded into lines of this structure are costed through
                    // the item's phantom structure with the same per-batch scaling.
                    var phantomBom = bomLine.Item.PhantomBOM;
                    if (phantomBom != null)
                    {
                        var subBomCost = CalculateEstimatedCost(phantomBom, level + 1);
                        estimatedCost += phantomBom.BatchSize > 0 ? bomLine.IssuePlanQty * subBomCost / phantomBom.BatchSize : 0;
                    }
                }
            }

            // Rounds through the culture-dependent "n2" format and parses back with the current
            // culture. For example, 1234.567 becomes 1234.57.
            return Convert.ToDecimal(estimatedCost.ToString("n2"));
        }

        /// <summary>
        /// Appends an empty issue line at the next number (1 for an empty structure) and saves it
        /// without validation. On a stored structure the cached line sets are dropped so the next
        /// read loads the new line. On a new structure the line is added in memory, which triggers
        /// renumbering.
        /// </summary>
        public Result AddLine()
        {
            var line = new BOMLine(this);
            int newLineNr = Lines.Any() ? Lines.Max(line2 => line2.LineNr) : 0;
            newLineNr++;
            line.BOMId = Id;
            line.LineNr = newLineNr;
            line.Type = BOMLineType.IssueLine;
            var result = line.SaveWithoutValidate();
            if (result.Succeed)
            {
                if (!IsNew)
                {
                    _lines = null;
                    _itemLines = null;
                    return result;
                }

                Lines.Add(line);
            }

            return result;
        }

        public BOMLine AddLine(Item item, decimal quantity, bool input, bool output)
        {
            return AddLine(item, null, quantity, 0, input, output);
        }

        /// <summary>
        /// Shorthand for an input component with no scrap and no parent line.
        /// </summary>
        public BOMLine AddLine(Item item, decimal quantity) => AddLine(item, quantity, true, false);

        /// <summary>
        /// The line type follows the item: phantom items get a phantom line and all others an issue
        /// line. The line object is returned whether or not its save succeeded, and cache handling
        /// matches the parameterless AddLine.
        /// </summary>
        public BOMLine AddLine(Item item, int? parentLineId, decimal quantity, decimal scrap, bool input, bool output)
        {
            int newLineNr = Lines.Any() ? Lines.Max(line2 => line2.LineNr) : 0;
            newLineNr++;
            var line = new BOMLine(this)
            {
                BOMId = Id,
                LineNr = newLineNr,
                ParentId = parentLineId,
                Item = item,
                Quantity = quantity,
                Scrap = scrap,
                Input = input,
                Output = output,
                Type = item.Type == ItemType.Phantom ? BOMLineType.PhantomLine : BOMLineType.IssueLine,
            };

            var result = line.SaveWithoutValidate();
            if (result.Succeed)
            {
                if (!IsNew)
                {
                    _lines = null;
                    _itemLines = null;
                }
                else
                {
                    Lines.Add(line);
                }
            }

            return line;
        }

        /// <summary>
        /// Adds an output line for the structure's own item with the batch quantity, saved with
        /// validation, unless such an output line already exists. In that case the result only
        /// carries an info message.
        /// </summary>
        public Result AddOutputLine()
        {
            var res = new Result();
            int newLineNr = Lines.Any() ? Lines.Max(line2 => line2.LineNr) : 0;
            newLineNr++;
            var line = new BOMLine(this)
            {
                BOMId = Id,
                LineNr = newLineNr,
                Type = BOMLineType.IssueLine,
                Item = Item,
                Quantity = BatchSize,
                Input = false,
                Output = true,
            };

            // The duplicate check uses ItemId, while the new line was given the Item property.
            // Both refer to the same id.
            if (!Lines.Any(line2 => line2.Output && line2.ItemId == ItemId))
            {
                res += line.Save();
                if (res.Succeed)
                {
                    _lines = null;
                    _itemLines = null;
                }
            }
            else
            {
                res.AddInfo("Indeks " + line.Item.Shortcut + " jest już składnikiem wyjściowym Struktury!");
            }

            return res;
        }

        /// <summary>
        /// Checks storage, not the cached Lines, for a line with the same item and the same input
        /// and output flags. Lines added in memory but not yet saved do not count.
        /// </summary>
        public static bool ExistsLine(IBOM bom, Item item, bool input, bool output)
        {
            int itemId = item.Id;
            int bomId = bom.Id;
            return DbObject<BOMLine>.Where(line => line.BOMId == bomId && line.ItemId == itemId && line.Input == input && line.Output == output).Any();
        }

        /// <summary>
        /// Copies into bom every line of its item's default structure that bom does not already
        /// hold, with the same item and flags, and rescales it to bom's batch. It then expands
        /// phantom lines, both new ones and existing ones that have no stored children, when bom is
        /// a work order structure.
        /// </summary>
        public static Result Merge(IBOM bom)
        {
            var result = new Result();
            var defaultBom = bom.Item.DefaultBOM;
            if (defaultBom != null)
            {
                // The query is lazy and each line saves as the loop runs, so later ExistsLine
                // checks see lines added earlier. If the default structure lists the same item
                // with the same flags twice, it is copied only once.
                var deps = defaultBom.Lines.Where(line => !ExistsLine(bom, line.Item, line.Input, line.Output));
                foreach (var dependencyLine in deps)
                {
                    // Scales the line's quantity from the default structure's batch to the target
                    // batch. For example, 20 × 3 / 10 = 6.
                    var quantity = dependencyLine.BaseBom.BatchSize > 0 ? bom.BatchSize * dependencyLine.Quantity / dependencyLine.BaseBom.BatchSize : 0;
                    // The new line is created in the target structure.
                    var parentLine = CreateLine(bom, dependencyLine.Item, null, quantity, dependencyLine.Scrap, dependencyLine.Input, dependencyLine.Output);
                    if (parentLine.Succeed && parentLine.Data != null)
                    {
                        var newBomLine = (BOMLine)parentLine.Data;
                        parentLine.AddInfo("Dodano nową pozycję " + newBomLine.Item.Shortcut + " do struktury " + bom.Shortcut);
                        if (newBomLine.IsPhantomLine && bom.Type == BOMType.WorkOrderBOM)
                        {
                            parentLine += AddPhantomLines(bom, newBomLine.Item, newBomLine.Id);
                        }
                    }

                    result += parentLine;
                }

                // Second pass for phantom lines that bom already had. Each one is expanded only
                // when no stored line of bom names it as parent.
                var phantomLines = defaultBom.Lines.Where(line => ExistsLine(bom, line.Item, line.Input, line.Output)).Where(line => line.IsPhantomLine);
                foreach (var itemLine in phantomLines)
                {
                    var itemId = itemLine.ItemId;
                    var bomId = bom.Id;
                    var input = itemLine.Input;
                    var output = itemLine.Output;
                    var originLine = DbObject<BOMLine>.Where(origin => origin.BOMId == bomId && origin.ItemId == itemId && origin.Input == input && origin.Output == output).Get();
                    // Despite the variable name, this is the line's Id, which is what child lines
                    // store in ParentId.
                    int lineNr = originLine.Id;
                    if (DbObject<BOMLine>.Where(phantomLine => phantomLine.BOMId == bomId && phantomLine.ParentId == lineNr).Load().Count == 0)
                    {
                        result += AddPhantomLines(bom, originLine.Item, lineNr);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Drops every cached reference and line set so that the next reads reload from storage.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _lines = null;
            _product = null;
            _routingLines = null;
            _itemLines = null;
            _manufactures = null;
            _item = null;
            _linestree = null;
            _routinglinestree = null;
            _phantomlinestree = null;
            _workOrderLine = null;
            _manufacture = null;
        }

        /// <summary>
        /// Runs the structure's own validation and then each line's, merging all messages, and
        /// closes with a summary info or error based on the combined outcome.
        /// </summary>
        public Result ValidateBOM()
        {
            var res = Validate();
            foreach (var line in Lines)
            {
                res.Append(line.Validate());
            }

            if (res.Succeed)
            {
                res.AddInfo("Struktura " + Shortcut + " jest poprawna");
            }
            else
            {
                res.AddError("Struktura " + Shortcut + " jest błędna");
            }

            return res;
        }

        /// <summary>
        /// Marks this structure as default and, when it is stored and has an item, points the
        /// item's BOMId at it. It clears the item's cached structure and sets the flag on the
        /// freshly resolved default before saving the item. This structure itself is not saved
        /// here.
        /// </summary>
        public Result SetAsDefault()
        {
            var result = new Result();
            DefaultBOM = true;

            if (Item != null && Id != ZeroId)
            {
                Item.BOMId = Id;
                Item._bom = null;
                Item.DefaultBOM.DefaultBOM = true;
                result += Item.Save();
                if (result.Succeed)
                {
                    result.AddInfo("Ustawiono Strukturę " + Shortcut + " jako domyślną dla indeksu " + Item.Shortcut);
                }
            }

            return result;
        }

        /// <summary>
        /// Rescales every line in proportion before changing the batch, then saves. For example,
        /// going from batch 10 to 25 turns a line of 4 into 25 × 4 / 10 = 10. A current batch of
        /// zero or less cannot be scaled from, so an error is returned and nothing changes.
        /// </summary>
        public Result SetBatchSize(decimal batchSize)
        {
            var res = new Result();
            if (BatchSize > 0)
            {
                foreach (BOMLine l in Lines)
                {
                    decimal l_qty = (batchSize * l.Quantity) / BatchSize;
                    l.Quantity = l_qty;
                }

                BatchSize = batchSize;
                var qtyRes = Save();
                res.Append(qtyRes);
                if (res.Succeed)
                {
                    res.AddInfo("Wielkość wsadu dla struktury " + Shortcut + " wynosi " + batchSize.ToString("n2"));
                }
            }
            else
            {
                res.AddError("Wielkość wsadu struktury " + Shortcut + " wynosi 0");
            }

            return res;
        }

        [Obsolete("Użyj Orderer.Renumber")]
        public Result SetLinesNumbers()
        {
            Result res = new Result();
            var sortedLines = Lines.OrderBy(line => line.Type).ThenBy(line => line.LineNr);
            int lineNr = 1;
            foreach (BOMLine line in sortedLines)
            {
                line.LineNr = lineNr;
                Result r = line.SaveWithoutValidate();
                line.IsTemp = false;
                res.Append(r);
                lineNr = lineNr + 1;
            }

            if (!IsTemp)
            {
                res += Reload(true);
            }

            return res;
        }

        /// <summary>
        /// Expands a phantom line of a work order structure into child lines. The source is the
        /// item's phantom structure, or its default one when the phantom structure is new.
        /// Quantities are scaled by the parent line's quantity, so phantom batch 5, component 2 and
        /// parent 10 give 4. It stops when there is no stored source or the line already has
        /// children, and it recurses for nested phantoms.
        /// </summary>
        public static Result AddPhantomLinesToWorkOrderBOM(IBOM bom, BOMLine bomLine)
        {
            Result result = new Result();
            IBOM phantom = bomLine.Item.PhantomBOM;
            if (phantom.IsNew)
            {
                phantom = bomLine.Item.DefaultBOM;
            }

            if (phantom == null || phantom.IsNew || bomLine.Children.Any())
            {
                return result;
            }

            foreach (var l in phantom.Lines)
            {
                decimal dep_qty = phantom.BatchSize > 0 ? (bomLine.Quantity * l.Quantity) / phantom.BatchSize : 0.0M;
                var parentLine = bom.AddLine(l.Item, bomLine.Id, dep_qty, l.Scrap, l.Input, l.Output);
                if (parentLine != null)
                {
                    result.AddInfo("Dodano nową pozycję " + parentLine.Item.Shortcut + " z fantomu " + phantom.Shortcut + " do struktury " + bom.Shortcut);
                    if (parentLine.IsPhantomLine && bom.Type == BOMType.WorkOrderBOM)
                    {
                        result += AddPhantomLinesToWorkOrderBOM(bom, parentLine);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike AddPhantomLinesToWorkOrderBOM, this copies from the item's default structure and
        /// scales by the target structure's batch rather than the parent line's quantity. Each line
        /// is created with a validated save through CreateLine.
        /// </summary>
        public static Result AddPhantomLines(IBOM bom, Item item, int? parentLineId)
        {
            Result result = new Result();
            var bfrom = item.DefaultBOM;
            if (bfrom != null)
            {
                foreach (var l in bfrom.Lines)
                {
                    var dep_qty = l.BaseBom.BatchSize > 0 ? bom.BatchSize * l.Quantity / l.BaseBom.BatchSize : 0;
                    Result parentLine = CreateLine(bom, l.Item, parentLineId, dep_qty, l.Scrap, l.Input, l.Output);
                    if (parentLine.Succeed && parentLine.Data != null)
                    {
                        var newBomLine = (BOMLine)parentLine.Data;
                        parentLine.AddInfo("Dodano nową pozycję " + newBomLine.Item.Shortcut + " z fantomu " + item.Shortcut + " do struktury " + bom.Shortcut);
                        if (newBomLine.IsPhantomLine && bom.Type == BOMType.WorkOrderBOM)
                        {
                            parentLine += AddPhantomLines(bom, newBomLine.Item, newBomLine.Id);
                        }
                    }

                    result += parentLine;
                }
            }

            return result;
        }

        /// <summary>
        /// Numbers the new line from the stored lines, not from the cached Lines, so lines created
        /// in one loop, as in Merge, get increasing numbers. The saved line is returned in Data
        /// only on success.
        /// </summary>
        public static Result CreateLine(IBOM bom, Item item, int? parentLineId, decimal quantity, decimal scrap, bool input, bool output)
        {
            int lineNr = 0;
            var brodLines = LineBase<BOMLine>.Load(bom);
            if (brodLines.Any())
            {
                lineNr = brodLines.Max(line2 => line2.LineNr);
            }

            lineNr++;
            var line = new BOMLine(bom)
            {
                BOMId = bom.Id,
                LineNr = lineNr,
                ParentId = parentLineId,
                Item = item,
                Quantity = quantity,
                Scrap = scrap,
                Input = input,
                Output = output,
                Type = item.Type == ItemType.Phantom ? BOMLineType.PhantomLine : BOMLineType.IssueLine,
            };

            var result = line.Save();
            if (result.Succeed)
            {
                result.Data = line;
            }

            return result;
        }

        /// <summary>
        /// Reports a clash only between different lines of the same structure and the same line
        /// type. An issue line and a routing line may therefore share a number.
        /// </summary>
        public bool ExistsLineNr(BOMLine bomLine)
        {
            return Lines.Any(line => line.Id != bomLine.Id && line.BOMId == bomLine.BOMId && line.Type == bomLine.Type && line.LineNr == bomLine.LineNr);
        }

        /// <summary>
        /// Sets the batch to the sum of the planned issue quantities of all input item lines and
        /// copies that total to the output line of the structure's own item. For example, inputs of
        /// 3 and 2.5 give a batch of 5.5. Nothing is saved.
        /// </summary>
        public void SetBatchSizeFromComponents()
        {
            BatchSize = 0;
            foreach (BOMLine line in Lines.Where(l => !l.IsRoutingLine && l.Input))
            {
                BatchSize += line.IssuePlanQty;
            }

            var line2 = Lines.FirstOrDefault(l => l.IsIssueLine && l.ItemId == ItemId && l.Output);
            if (line2 != null)
            {
                line2.Quantity = BatchSize;
            }
        }

        /// <summary>
        /// Exact shortcut match within one structure type. The same shortcut may exist under
        /// another type.
        /// </summary>
        public static bool ExistsBOM(string shortcut, BOMType type)
        {
            return Where(b => b.Shortcut == shortcut && (int)b.Type == (int)type).Any();
        }

        /// <summary>
        /// Excludes the structure's own Id, so re-saving a stored structure does not collide with
        /// itself.
        /// </summary>
        public static bool ExistsBOM(IBOM bom)
        {
            return Where(b => b.Shortcut == bom.Shortcut && (int)b.Type == (int)bom.Type && b.Id != bom.Id).Any();
        }

        /// <summary>
        /// Creates a new structure of the requested type and copies the header. Work order copies
        /// keep the source shortcut; other types get a unique one. The copy is saved temporarily so
        /// features and lines can be copied onto it, then saved for real and reloaded, and it is
        /// returned in Data. Multi-level is taken from the work order type and is false when there
        /// is no work order line.
        /// </summary>
        public static Result CopyBOM(IBOM sourceBom, decimal destBatchSize, BOMType destBomType, WorkOrderLine workOrderLine = null)
        {
            IBOM destBom;
            switch (destBomType)
            {
                case BOMType.BaseBOM:
                    destBom = new BOM();
                    break;
                case BOMType.PhantomBOM:
                    destBom = new PhantomBOM();
                    break;
                case BOMType.CalculatedBOM:
                    destBom = new CalculatedBOM();
                    break;
                case BOMType.WorkOrderBOM:
                    destBom = new WorkOrderBOM();
                    break;
                default:
                    destBom = new BOM();
                    break;
            }

            destBom.Shortcut = destBomType == BOMType.WorkOrderBOM ? sourceBom.Shortcut : GetUniqueShortcut(destBomType, sourceBom.Shortcut);
            destBom.Name = sourceBom.Name;
            destBom.ItemId = sourceBom.ItemId;
            destBom.Description = sourceBom.Description;
            destBom.BatchSize = destBatchSize;
            destBom.Type = destBomType;
            destBom.MultiLevelBOM = (workOrderLine?.WorkOrder.WorkOrderType.UseMultiLevelBOM).GetValueOrDefault();

            var brodResult = destBom.SaveTemporary();
            if (brodResult.Succeed)
            {
                CopyFeatures(sourceBom, destBom, true);

                brodResult += BOMLine.CopyLines(sourceBom, destBom, workOrderLine, destBatchSize);
                brodResult += destBom.Save();
                brodResult += destBom.Reload(true);
                brodResult.Data = destBom;
            }

            return brodResult;
        }

        /// <summary>
        /// Keeps the shortcut if it is free. Otherwise it tries "Kopia 1: X", "Kopia 2: X" and so
        /// on, each passed through Ellipsis(60), until a free one is found for this type.
        /// </summary>
        private static string GetUniqueShortcut(BOMType bomType, string shortcut)
        {
            var nr = 1;
            var resultShortcut = shortcut;
            while (ExistsBOM(resultShortcut, bomType))
            {
                resultShortcut = ("Kopia " + nr + ": " + shortcut).Ellipsis(60);
                nr++;
            }

            return resultShortcut;
        }

        /// <summary>
        /// Copies at the source batch size and then overwrites the recalculated cost with the
        /// source's EstimatedCost. With a master schedule, the copy is renamed with the schedule's
        /// shortcut as a prefix and linked to that schedule before QuickSave.
        /// </summary>
        public static Result CopyBOMToCalculatedBOM(IBOM source, MasterSchedule masterSchedule = null)
        {
            var result = CopyBOM(source, source.BatchSize, BOMType.CalculatedBOM);
            if (result.Succeed)
            {
                if (result.Data is CalculatedBOM calculatedBOM)
                {
                    calculatedBOM.EstimatedCost = source.EstimatedCost;
                    if (masterSchedule != null)
                    {
                        calculatedBOM.Shortcut = GetUniqueShortcut(BOMType.CalculatedBOM, masterSchedule.Shortcut + " " + source.Shortcut);
                        Link.CreateLink(BusinessObject.MasterScheduleManufacture, BusinessObject.BOM, masterSchedule.Id, calculatedBOM.Id);
                    }

                    calculatedBOM.QuickSave();
                }
            }

            return result;
        }

        public static Result CopyBOMToWorkOrderLineBOM(WorkOrderLine workOrderLine, IBOM sourceBom, decimal destBatchSize)
        {
            return CopyBOM(sourceBom, destBatchSize, BOMType.WorkOrderBOM, workOrderLine);
        }

        /// <summary>
        /// A structure is valid today when each bound is missing or includes today's date, both
        /// inclusive. The date comes from the database clock, not the local one.
        /// </summary>
        public static DbSet<T> LoadValid()
        {
            var today = Factory.DbNow.Date;
            return Where(b => (b.ValidFrom == null || b.ValidFrom <= today) && (b.ValidTo == null || b.ValidTo >= today)).Load();
        }

        public static DbSet<T> Load(IItem item, BOMType bomType)
        {
            return Where(b => b.ItemId == item.Id && (int)b.Type == (int)bomType).Load();
        }

        /// <summary>
        /// Rejects a zero batch, which would otherwise divide by zero in the callers, and a zero
        /// requested quantity. Negative values pass.
        /// </summary>
        private static Result ValidateBomBatchSizeAndQuantity(IBOM bom, decimal quantity)
        {
            Result result = new Result();
            if (bom.BatchSize == 0)
            {
                result.AddError("Wielkość partii struktury " + bom.Shortcut + " wynosi 0!");
                return result;
            }

            if (quantity == 0)
            {
                result.AddError("Podana ilość " + bom.Shortcut + " wynosi 0!");
                return result;
            }

            return result;
        }

        public static Result CheckAvailableLines(IBOM bom, decimal quantity) => CheckAvailableLines(bom, quantity, 0);

        /// <summary>
        /// Compares each input item line's requirement against available stock for purchased items
        /// and recurses into phantom structures with the derived quantity. For example, 4 per batch
        /// of 10 for 25 needs 10, so stock 7 reports a shortfall of 3. Manufactured items are not
        /// checked here, and depth 100 or a null structure yields an empty result.
        /// </summary>
        public static Result CheckAvailableLines(IBOM bom, decimal quantity, int level)
        {
            Result result = new Result();
            if (bom == null || level >= 100)
            {
                return result;
            }

            result += ValidateBomBatchSizeAndQuantity(bom, quantity);
            if (result.Fail)
            {
                return result;
            }

            foreach (var l in bom.Lines.Where(bl => !bl.IsRoutingLine && bl.Input))
            {
                decimal dep_qty = l.Quantity * quantity / bom.BatchSize;
                if (l.Item.Type == ItemType.Purchase)
                {
                    decimal stock_qty = Convert.ToDecimal(l.Item.Article.GetStock().Available);
                    if (dep_qty > stock_qty)
                    {
                        result.AddError("Brakująca ilość dla składnika " + l.Item.Shortcut + ": " + (dep_qty - stock_qty).ToString("n2"));
                    }
                }
                else if (l.Item.Type == ItemType.Phantom && l.Item.PhantomBOMs.Any())
                {
                    result += CheckAvailableLines(l.Item.PhantomBOM, dep_qty, level + 1);
                }
            }

            return result;
        }

        /// <summary>
        /// Checks only manufactured input items one level deep, and reports an error when there are
        /// none. Unlike CheckAvailableLines, a null structure or depth of 10 or more is itself an
        /// error, and nothing recurses.
        /// </summary>
        public static Result CheckAvailableSubLines(IBOM bom, decimal quantity, int level)
        {
            Result result = new Result();
            if (bom == null || level >= 10)
            {
                result.AddError("Brak struktury lub przekroczony poziom zagłębienia!");
                return result;
            }

            result += ValidateBomBatchSizeAndQuantity(bom, quantity);
            if (result.Fail)
            {
                return result;
            }

            var issueLines = bom.Lines.Where(line => line.Input && line.Item.Type == ItemType.Manufacture);
            int count = 0;
            foreach (var l in issueLines)
            {
                count++;
                decimal dep_qty = l.Quantity * quantity / bom.BatchSize;
                decimal stock_qty = Convert.ToDecimal(l.Item.Article.GetStock().Available);
                if (dep_qty > stock_qty)
                {
                    result.AddError("Brakująca ilość dla składnika " + l.Item.Shortcut + ": " + (dep_qty - stock_qty).ToString("n2"));
                }
            }

            if (count == 0)
            {
                result.AddError("Brak półproduktów w strukturze " + bom.Shortcut);
            }

            return result;
        }

        /// <summary>
        /// Replaces src with dst on the stored input item lines of each given structure and saves
        /// each line. Structures without src get a warning. Cast&lt;BOM&gt; throws if an object in
        /// the list is not a BOM.
        /// </summary>
        public Result SwapBomItems(IEnumerable objects, Item src, Item dst)
        {
            var res = new Result();
            if (src == null || dst == null)
            {
                return res;
            }

            foreach (BOM bom in objects.Cast<BOM>())
            {
                var bomLines = DbObject<BOMLine>.Where(line => line.BOMId == bom.Id && !line.IsRoutingLine && line.ItemId == src.Id && line.Input).Load();
                if (!bomLines.Any())
                {
                    res.AddWarning(string.Format("Nie znaleziono indeksu '{0}' w strukturze '{1}'.", src.Shortcut, bom.Shortcut));
                    continue;
                }

                foreach (var bomLine in bomLines)
                {
                    bomLine.Item = dst;
                    res += bomLine.Save();
                    res.AddInfo(string.Format("Zamiana indeksów '{0}' na '{1}' w strukturze '{2}' powiodła się.", src.Shortcut, dst.Shortcut, bom.Shortcut));
                }
            }

            return res;
        }

        public Result MergeBOM()
        {
            return Merge(this);
        }

        /// <summary>
        /// Tworzy kopię struktury z takimi samymi właściwościami.
        /// </summary>
        /// <returns>Wynik operacji ze skopiowaną strukturą</returns>
        public Result CreateBOMCopy()
        {
            // The copy keeps this structure's batch size and type.
            var copiedBomResult = CopyBOM(this, BatchSize, Type);
            if (copiedBomResult.Data is IBOM newBom && copiedBomResult.Succeed)
            {
                copiedBomResult.AddInfo("Skopiowano strukturę do nowej struktury " + newBom.Shortcut);
            }

            return copiedBomResult;
        }

        /// <summary>
        /// Runs first in Save, before anything is changed. It covers phantom self-reference,
        /// duplicate line numbers, an output quantity that differs from the batch, a one-time
        /// warning on the first save of a new structure whose item already has structures, and a
        /// lock on calculated structures used by an accepted or closed master schedule.
        /// </summary>
        private void ValidateBeforeSave(Result result)
        {
            if (IsPhantomBOM)
            {
                Type = BOMType.PhantomBOM;
                if (Lines.Any(line => line.ItemId == ItemId))
                {
                    result.AddError("Fantom struktury nie może występować w swoich składnikach!");
                }
            }

            // Passes ExistsLineNr as a method group, so each line is checked against all other
            // lines of the same type.
            var existLineNr = Lines.Where(ExistsLineNr);
            foreach (var l in existLineNr)
            {
                result.AddError($"{(l.IsRoutingLine ? "Proces" : "Składnik")} o numerze {l.LineNr} już istnieje w strukturze '{Shortcut}'.");
            }

            if (!IsPhantomBOM)
            {
                if (Lines.Any(line => line.Output))
                {
                    var outLine = Lines.Find(line => line.Output && line.IsIssueLine && line.ItemId == ItemId);
                    if (outLine != null && outLine.IssuePlanQty != BatchSize)
                    {
                        result.AddWarning("Niezgodna ilość składnika wyjściowego z wielkością wsadu Struktury!");
                    }
                }
            }

            if (IsTempNew && Type != BOMType.WorkOrderBOM && ItemId != ZeroId)
            {
                if (Item.BOMs.Any())
                {
                    result.AddWarning("Indeks " + Item.Shortcut + " posiada już zdefiniowane Struktury!");
                }

                // Clearing the flag limits the existing-structures warning to the first save after
                // creation.
                IsTempNew = false;
            }

            if (IsTempNew && Type == BOMType.CalculatedBOM && ItemId != ZeroId)
            {
                IsTempNew = false;
            }

            if (Type == BOMType.CalculatedBOM)
            {
                var links = DbObject<Link>.Where(l => l.BusinessObjectParent == BusinessObject.MasterScheduleManufacture && l.BusinessObjectChild == BusinessObject.BOM && l.ChildId == Id).Load();
                if (links.Any())
                {
                    var schedules = links.Select(scheduleLink => DbObject<MasterSchedule>.Get(scheduleLink.ParentId));
                    foreach (var schedule in schedules)
                    {
                        if (schedule != null && schedule.ScheduleState == MasterScheduleState.Accept)
                        {
                            result.AddError("Nie można modyfikować Struktury " + Shortcut + ", ponieważ jest użyta w Zatwierdzonym Harmonogramie Zgrubnym!");
                        }
                        else if (schedule != null && schedule.ScheduleState == MasterScheduleState.Closed)
                        {
                            result.AddError("Nie można modyfikować Struktury " + Shortcut + ", ponieważ jest użyta w Zamkniętym Harmonogramie Zgrubnym!");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Skipped entirely while the structure is temporary. Otherwise it checks the item, name,
        /// shortcut uniqueness (work order structures may repeat shortcuts), a positive batch and
        /// the phantom rules, and it rejects a structure whose output item also appears as an
        /// input.
        /// </summary>
        protected override void OnBeforeSave(Result result)
        {
            if (IsTemp)
            {
                return;
            }

            ValidateItem(result);
            if (string.IsNullOrEmpty(Name))
            {
                result.AddError("Brak nazwy struktury!");
            }

            if (string.IsNullOrEmpty(Shortcut))
            {
                result.AddError("Brak kodu struktury!");
            }
            else if (Type != BOMType.WorkOrderBOM && ExistsBOM(this))
            {
                result.AddError("Struktura o kodzie " + this.Shortcut + " już istnieje!");
            }

            if (BatchSize <= 0)
            {
                result.AddError("Wielkość partii musi być większa od 0!");
            }

            var outLine = Lines.FirstOrDefault(line => line.Output);
            if (IsPhantomBOM)
            {
                if (outLine != null)
                {
                    result.AddError("Struktura typu Fantom nie może zawierać składnika wyjściowego!");
                }

                if (Item.Type != ItemType.Phantom)
                {
                    result.AddError("Struktura typu Fantom powinna posiadać przypisany Indeks typu Fantom!");
                }
            }
            else if (outLine == null)
            {
                result.AddWarning("Brak składnika wyjściowego w strukturze!");
            }
            else
            {
                var itemLine = Lines.FirstOrDefault(ln => ln.Id != outLine.Id && ln.ItemId == outLine.ItemId && ln.Input);
                if (itemLine != null)
                {
                    result.AddError(string.Format("Struktura zawiera zapętlenie. Składnik wejściowy nr {0}, który jest składnikiem wyjściowym.", itemLine.LineNr));
                }
            }

            // Without a licence, a new structure is refused once more than 30 structures of the
            // same type exist. A 31st stored one is enough to block the next.
            if (IsNew && ManufactureModule.Licence == null)
            {
                if (Where(b => (int)b.Type == (int)Type).Count() > 30)
                {
                    result.AddError("Przekroczono dozwoloną ilość Struktur dla wersji demonstracyjnej!");
                }
            }
        }

        /// <summary>
        /// Subclasses can override this to relax or extend the item check. Here only a missing item
        /// is an error.
        /// </summary>
        protected virtual void ValidateItem(Result result)
        {
            if (ItemId == ZeroId)
            {
                result.AddError("Nie wybrano indeksu produkowanego dla struktury!");
            }
        }

        /// <summary>
        /// ValidateBeforeSave errors stop the save before any state changes. IsTemp is then
        /// cleared, because OnBeforeSave skips all checks while it is set. Cost and labor time are
        /// computed before the base save so that they are stored with the structure.
        /// </summary>
        public override Result Save()
        {
            Result result = new Result();
            ValidateBeforeSave(result);
            if (result.Fail)
            {
                return result;
            }

            if (IsTemp)
            {
                IsTempNew = true;
            }

            IsTemp = false;
            EstimatedCost = CalculateEstimatedCost(this);
            LaborTime = GetLaborTime(BatchSize);
            // A base structure becomes its item's default when no stored structure of that item is
            // marked default yet.
            if (Type == BOMType.BaseBOM)
            {
                if (!Where(b => b.ItemId == ItemId && b.DefaultBOM).Load().Any())
                {
                    result.Append(SetAsDefault());
                }
            }

            result.Append(base.Save());
            // If the first real save of a temporary structure fails, it is returned to the
            // temporary state so that a later attempt follows the same path.
            if (result.Fail && IsTempNew)
            {
                IsTemp = true;
            }

            return result;
        }

        /// <summary>
        /// For work order structures, phantom lines without child lines are expanded first and
        /// every line is stamped with the work order line Id. All lines then receive the
        /// structure's current Id and are saved together.
        /// </summary>
        private void SaveLines(Result result)
        {
            if (Lines != null)
            {
                if (Type == BOMType.WorkOrderBOM && WorkOrderLine != null)
                {
                    var baseBomLines = Lines
                        .Where(bl => bl.IsPhantomLine)
                        .Select(bomLine => new
                        {
                            bomLine,
                            subPhantomLines = Lines.Where(bl => bl.ParentId == bomLine.Id)
                        })
                        .Where(a => !a.subPhantomLines.Any());

                    foreach (var line in baseBomLines.Select(a => a.bomLine))
                    {
                        result.Append(BOMBase<BOM>.AddPhantomLinesToWorkOrderBOM(this, line));
                    }

                    var lineId = WorkOrderLine.Id;
                    Lines.ForEach(line => line.WorkOrderLineId = lineId);
                }

                Lines.ForEach(line => line.BOMId = Id);
                result.Append(Lines.Save());
            }
        }

        /// <summary>
        /// Blocks deletion of a work order structure still attached to a stored work order line,
        /// and of a base structure that manufacture plan entries refer to.
        /// </summary>
        protected override void OnBeforeDelete(Result result)
        {
            if (Type == BOMType.WorkOrderBOM)
            {
                var line = GetWorkOrderLine();
                if (line != null && line.Id != ZeroId)
                {
                    result.AddError("Struktura " + this.Shortcut + " występuje w Zleceniu Produkcyjnym " + line.WorkOrderShortcut + "!");
                }
            }

            if (Type == BOMType.BaseBOM)
            {
                if (Manufactures.Any())
                {
                    result.AddError("Struktura " + Shortcut + " występuje w pozycjach planu produkcji!");
                }
            }
        }

        protected override void OnAfterDelete(Result res)
        {
            // Lines are deleted after the structure, through the cached set.
            res.Append(Lines.Delete());
            base.OnAfterDelete(res);
        }

        protected override void OnAfterSave(Result result)
        {
            // Lines are saved after the structure itself, so they can take its Id. Caches are
            // evicted afterwards so that any reload sees the saved state.
            SaveLines(result);
            RemoveFromCaches();
            base.OnAfterSave(result);
        }

        private void RemoveFromCaches()
        {
            // Removes this Id from all four typed caches, whatever the concrete type, so that no
            // typed view keeps a stale copy.
            DbObject<BOM>.Adapter.Cache.Remove(Id);
            DbObject<WorkOrderBOM>.Adapter.Cache.Remove(Id);
            DbObject<CalculatedBOM>.Adapter.Cache.Remove(Id);
            DbObject<PhantomBOM>.Adapter.Cache.Remove(Id);
        }

        #endregion
    }
}
