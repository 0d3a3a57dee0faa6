/*
 * Represents a manufacture line of a master schedule, stored in the shared MasterScheduleLine
 * table and limited to rows whose ScheduleType is 1. It ties an item to a BOM or calculated BOM
 * and derives cost, labor time, completed and to-do quantities from manufactures, work order
 * issues and work order lines selected by the item and the schedule's start and end dates. Related
 * sets and sums load lazily into cache fields; Clear resets all of them, and the MasterSchedule
 * setter resets the cached sums. Lines form a tree through ParentId: children load on demand, and
 * deleting a line deletes the lines whose ParentId points to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Worm;
using Hydra.Core;
using Hydra.Enova;

namespace Lorvirix.Manufacture.Business
{
    [DbTable("MasterScheduleLine", "(ScheduleType = 1)")]
    public class ManufactureScheduleLine : ScheduleLineBase<ManufactureScheduleLine>
    {
        /// <summary>
        /// Internal rather than private, so other types in the assembly can preset or reset the
        /// cached BOM directly.
        /// </summary>
        internal BOM _bom;

        #region private field

        private CalculatedBOM _calculatedBOM;
        private DbSet<Manufacture> _manufactures;
        private DbSet<WorkOrderIssue> _issues;
        private DbSet<WorkOrderLine> _workorderlines;
        /// <summary>
        /// Cached results of database sums; null means not yet computed.
        /// </summary>
        private decimal? _issueQty;
        private decimal? _canceledQty;
        private DbSet<ManufactureScheduleLine> _subManufactureLines;
        private DbSet<PurchaseScheduleLine> _purchaseLines;
        private ManufactureScheduleLine _parent;

        #endregion

        public ManufactureScheduleLine()
        {
            ScheduleType = ScheduleType.ManufactureSchedule;
        }

        public BOM BOM
        {
            get { return _bom ?? (_bom = BOM.GetOrCreate(BomId)); }
            set
            {
                _bom = value;
                BomId = _bom?.Id ?? NullId;
            }
        }

        public MasterSchedule MasterSchedule
        {
            get { return _masterSchedule ?? (_masterSchedule = MasterSchedule.GetOrCreate(MasterScheduleId)); }
            // The value must not be null because it is dereferenced at once. Assigning a schedule
            // copies its start date, unit and default flag into the line and drops the cached
            // sums, which depend on the schedule's period.
            set
            {
                _masterSchedule = value;
                MasterScheduleId = _masterSchedule.Id;
                DateInterval = _masterSchedule.DateFrom;
                UnitId = _masterSchedule.UnitId;
                IsPurchase = _masterSchedule.IsDefault;

                _issueQty = null;
                _canceledQty = null;

                // A temporary line is saved inside the setter; OnBeforeSave skips its validation
                // for such lines.
                if (IsTemp)
                {
                    Save();
                }
            }
        }

        public CalculatedBOM CalculatedBOM
        {
            get { return _calculatedBOM ?? (_calculatedBOM = CalculatedBOM.GetOrCreate(CalculatedBomId)); }
            set
            {
                _calculatedBOM = value;
                CalculatedBomId = _calculatedBOM?.Id;
            }
        }

        /// <summary>
        /// Checks the item's BOM list, not whether this line has a BOM assigned.
        /// </summary>
        public bool ExistsBOM => Item.BOMs.Any();

        /// <summary>
        /// The calculated BOM is used only when the module setting is on and the schedule is not in
        /// Buffer state; otherwise the plain BOM is used.
        /// </summary>
        private bool UseCalculatedBomMasterSchedule => MasterSchedule.ScheduleState != MasterScheduleState.Buffer &&
                                                       ManufactureModule.Settings.UseCalculatedBomInMasterSchedule;

        /// <summary>
        /// A missing BOM yields zero rather than an error.
        /// </summary>
        public decimal EstimatedCost => (UseCalculatedBomMasterSchedule ?
                                            CalculatedBOM?.GetEstimatedCost(PlanQty) :
                                            BOM?.GetEstimatedCost(PlanQty)) ??
                                        decimal.Zero;

        public decimal ToDoEstimatedCost
        {
            get
            {
                // The remaining quantity is clamped at zero: PlanQty 100 with CompletedQty 120
                // gives 0, so an over-completed line adds no to-do cost.
                var todo = PlanQty - CompletedQty > 0 ? PlanQty - CompletedQty : 0;
                return UseCalculatedBomMasterSchedule ?
                    CalculatedBOM?.GetEstimatedCost(todo) ?? decimal.Zero :
                    BOM?.GetEstimatedCost(todo) ?? decimal.Zero;
            }
        }

        public TimeSpan LaborTime => (UseCalculatedBomMasterSchedule ?
                                        CalculatedBOM?.GetLaborTime(PlanQty) :
                                        BOM?.GetLaborTime(PlanQty)) ??
                                     default(TimeSpan);

        public TimeSpan ToDoLaborHours
        {
            get
            {
                var todo = PlanQty - CompletedQty > 0 ? PlanQty - CompletedQty : 0;
                return UseCalculatedBomMasterSchedule ?
                    CalculatedBOM?.GetLaborTime(todo) ?? default(TimeSpan) :
                    BOM?.GetLaborTime(todo) ?? default(TimeSpan);
            }
        }

        public bool IsPlan { get; set; }

        /// <summary>
        /// Manufactures for this item in the schedule period, loaded once and cached until Clear.
        /// </summary>
        public DbSet<Manufacture> Manufactures => _manufactures ?? (_manufactures = ManufacturesInSchedulePeriod.Load());

        public DbSet<WorkOrderIssue> WorkOrderIssues => _issues ?? (_issues = WorkOrderIssue.Load(ItemId, MasterSchedule.StartDate, MasterSchedule.EndDate));

        public DbSet<WorkOrderLine> WorkOrderLines => _workorderlines ?? (_workorderlines = WorkOrderLine.Load(ItemId, MasterSchedule.StartDate, MasterSchedule.EndDate));

        public decimal ManufactureQty => Manufactures.Sum(mrp => mrp.ToDoQty);

        public decimal WorkOrderLineQty => WorkOrderLines.Sum(line => line.PlanQty);

        /// <summary>
        /// Summed in the database over the same manufactures that Manufactures loads; the
        /// provider's null function turns an empty set into 0 instead of null. The value is cached
        /// until Clear or a new MasterSchedule.
        /// </summary>
        public decimal IssueQty => _issueQty ??
                                   (_issueQty = ManufacturesInSchedulePeriod.GetScalar<decimal>(
                                        $"{Provider.IsNullFunction}(SUM(CompletedQty),0)")).Value;

        /// <summary>
        /// Only canceled manufactures contribute, each with the part never completed: PlanQty 50
        /// with CompletedQty 20 adds 30, and rows in any other state add 0. Column names come from
        /// nameof on this class's members, so they must match the manufacture table's columns.
        /// </summary>
        public decimal CanceledQty => _canceledQty ??
                                      (_canceledQty = ManufacturesInSchedulePeriod.GetScalar<decimal>(
                                           $"{Provider.IsNullFunction}(SUM(CASE WHEN {nameof(LineState)} = {(int)LineState.Canceled} THEN {nameof(PlanQty)} - {nameof(CompletedQty)} ELSE 0 END), 0)")).Value;

        /// <summary>
        /// Canceled remainders count as done: 20 issued plus 30 canceled gives 50.
        /// </summary>
        public decimal CompletedQty => IssueQty + CanceledQty;

        /// <summary>
        /// Returns a query that is not run here, unlike SubManufactureLines, which loads the
        /// children and caches them.
        /// </summary>
        public IDbObjectCommand<ManufactureScheduleLine> ChildrenLines => Where(m => m.ParentId == Id);

        public DbSet<ManufactureScheduleLine> SubManufactureLines => _subManufactureLines ?? (_subManufactureLines = LoadChildren());

        public DbSet<PurchaseScheduleLine> PurchaseLines => _purchaseLines ?? (_purchaseLines = PurchaseScheduleLine.Load(this));

        /// <summary>
        /// Hides the base PlanQty while storing into _planQty; when Set reports that nothing
        /// changed, the extra notifications for the values derived from the plan quantity are
        /// skipped.
        /// </summary>
        public new decimal PlanQty
        {
            get { return _planQty; }
            set
            {
                if (!Set(ref _planQty, value, nameof(PlanQty))) return;
                OnPropertyChanged(nameof(EstimatedCost));
                OnPropertyChanged(nameof(LaborTime));
            }
        }

        /// <summary>
        /// Percentage of the plan that is done, or 0 when PlanQty is zero or less: 50 of 200 gives
        /// 25.
        /// </summary>
        public decimal Progress => PlanQty > 0 ? CompletedQty * 100.0M / PlanQty : 0;

        public List<ManufactureScheduleLine> SourceLines { get; set; }

        private IDbObjectCommand<Manufacture> ManufacturesInSchedulePeriod => Manufacture.Select(Item, MasterSchedule.StartDate, MasterSchedule.EndDate);

        public ManufactureScheduleLine Parent
        {
            get { return _parent ?? (_parent = Get(ParentId)); }
            set
            {
                _parent = value;
                ParentId = _parent?.Id;
                OnPropertyChanged(nameof(Parent));
            }
        }

        /// <summary>
        /// A plain backing field with no change notification; SetToDoQty fills it and raises the
        /// notification itself.
        /// </summary>
        public decimal ToDoQty
        {
            get => _toDoQty;
            set => _toDoQty = value;
        }

        /// <summary>
        /// Resets the caches held here and in the base class, notifies the bound reference
        /// properties, and only then calls base.Clear.
        /// </summary>
        public override void Clear()
        {
            _item = null;
            _issues = null;
            _manufactures = null;
            _masterSchedule = null;
            _workorderlines = null;
            _purchaseLines = null;
            _subManufactureLines = null;
            _bom = null;
            _product = null;
            _calculatedBOM = null;
            _issueQty = null;
            _canceledQty = null;

            OnPropertyChanged(nameof(MasterSchedule));
            OnPropertyChanged(nameof(Product));
            OnPropertyChanged(nameof(Item));
            OnPropertyChanged(nameof(BOM));
            OnPropertyChanged(nameof(CalculatedBOM));

            base.Clear();
        }

        protected override void OnBeforeSave(Result result)
        {
            // Temporary lines skip both validation and the to-do recalculation.
            if (IsTemp)
            {
                return;
            }

            if (ItemId == ZeroId)
            {
                result.AddError("Należy wybrać Indeks Produkowany!");
            }

            if (PlanQty <= 0)
            {
                result.AddError($"Ilosć planowana indeksu {Item.Shortcut} musi być większa od 0");
            }

            if (ManufactureModule.Settings.CalculateMasterScheduleToDoQtyOnSave)
            {
                SetToDoQty();
            }
        }

        protected override void OnAfterDelete(Result result)
        {
            // Runs after this line is deleted and deletes the lines whose ParentId points to it.
            ChildrenLines.Delete();
        }

        public Result AddToManufacture()
        {
            var manufacture = new Manufacture
            {
                ItemId = ItemId,
                Um = Um,
                PlanQty = ToDoPlanQty > 0 ? ToDoPlanQty : PlanQty,
                BOM = BOM,
                StartDate = DateInterval,
                FinishDate = DateInterval,
                RequiredDate = DateInterval,
                Description = "Wg harmonogramu " + MasterSchedule.Shortcut,
                CompletedQty = 0
            };

            var result = manufacture.Save();

            if (result.Succeed)
            {
                // Only after a successful save: links the new manufacture to this schedule line
                // and returns its id in result.Data.
                Link.CreateLink(BusinessObject.Manufacture, BusinessObject.MasterScheduleManufacture, manufacture.Id, Id);
                result.AddInfo($"Dodano produkt { Item.Shortcut } do planu produkcji w ilości { manufacture.PlanQty }");
                result.Data = manufacture.Id;
            }

            return result;
        }

        private void SetItemData()
        {
            // Runs after the base class sets the item or product: replaces the BOM with the item's
            // default BOM and notifies the bound views.
            _bom = null;
            BOM = Item.DefaultBOM;
            OnPropertyChanged(nameof(BOM));
        }

        internal override void SetItem()
        {
            base.SetItem();
            SetItemData();
        }

        internal override void SetProduct()
        {
            base.SetProduct();
            SetItemData();
        }

        public void SetToDoQty()
        {
            var completedQty = CompletedQty;

            // For sub-lines (Level above 0) with the setting on, stock already on hand counts as
            // covered, taken from all stores or from the default store only: plan 100, completed
            // 30 and stock 50 leave 20 to do.
            if (Level > 0 && ManufactureModule.Settings.UseSubManufactureStockQty)
            {
                completedQty += ManufactureModule.Settings.AllStores ? Item.StockQty : Item.DefaultStockQty;
            }

            var qty = PlanQty - completedQty;
            ToDoQty = qty > 0 ? qty : 0;
            OnPropertyChanged(nameof(ToDoQty));
        }

        private DbSet<ManufactureScheduleLine> LoadChildren()
        {
            // Loads the direct children and presets each child's cached parent to this line, so
            // reading Parent on a child does not query again.
            return Where(cm => cm.ParentId == Id).OnLoad(cm => cm._parent = this).Load();
        }
    }
}
