/*
 * Holds one production-plan entry: rows of the MRP table with Type 1 that record a planned and
 * completed quantity of an item, a BOM, an optional work order and work order line, and a parent
 * entry, so entries form a tree by Level. Static factories build entries from a product,
 * master-schedule lines, sales-order lines or a work order line, save them and write Link rows
 * back to their sources. Save runs a chain: optional rounding to batch size on new entries, the
 * base save, then either rescaling existing children or generating them from BOM input lines, then
 * syncing the work order line quantity and rebuilding purchases. Related objects and collections
 * are loaded lazily into private fields that Clear resets, and state changes flow from the entry
 * to its work order line and that line's schedules.
 */
#region

using Hydra.Core;
using Hydra.Enova;
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Attachments;
using Worm.Authentication;
using Worm.Core;
using Worm.Features;
using Worm.Revisions;
using Worm.Ui.Core;

#endregion

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Rows are read from MRP only where Type = 1; the constructor sets Type to 1, so new rows fall
    /// inside the same filter.
    /// </summary>
    [Permission(1012)]
    [DbTable("MRP", "(Type = 1)")]
    public class Manufacture : MRPUnitItem<Manufacture>, IAttachable, IRelatable
    {
        #region Fields

        /// <summary>
        /// Cached answer of ExistsComponents; it is only meaningful while _flagExistsComponents is
        /// true.
        /// </summary>
        private bool _existsComponents;
        /// <summary>
        /// Marks the ExistsComponents cache as computed; the quantity setters and the BOM setter
        /// clear it so the next read recomputes it.
        /// </summary>
        private bool _flagExistsComponents;
        private string _description;
        private decimal _planQty;
        private decimal _completedQty;

        /// <summary>
        /// Lazily resolved from WorkOrderId on first read; the WorkOrder setter keeps WorkOrderId
        /// and IsWorkOrder in step with it.
        /// </summary>
        private WorkOrder _workOrder;
        private WorkOrderLine _workOrderLine;

        /// <summary>
        /// Lazily resolved from ManufactureParentId; LoadChildren fills it directly on loaded
        /// children so they skip that lookup.
        /// </summary>
        private Manufacture _manufactureParent;

        private BOM _bom;

        /// <summary>
        /// Each DbSet field from here on caches a collection loaded on first read; null means not
        /// loaded yet, and Clear sets them back to null so the next read queries again.
        /// </summary>
        private DbSet<BOMLine> _bomLines;

        private DbSet<Purchase> _purchases;

        private DbSet<SubManufacture> _subManufactures;

        private DbSet<Purchase> _components;
        private DbSet<WorkOrderLabor> _workOrderLabors;

        private DbSet<WorkOrderIssue> _workOrderIssues;
        private DbSet<RoutingLine> _routingLines;
        private DbSet<SalesOrderLine> _salesorderlines;

        private SalesOrderLine _salesOrderLine;

        private DbSet<WorkOrderIssue> _issues;
        private DbSet<WorkOrderLabor> _labors;
        private DbSet<EmployeeLabor> _employeelabors;
        private Contractor _contractor;
        private SalesOrder _salesOrderDocument;
        private DbSet<ManufactureScheduleLine> _sourceManufactureScheduleLines;
        private DbSet<ManufactureScheduleLine> _manufactureScheduleLines;
        private DbSet<Attachment> _attachments;
        /// <summary>
        /// Null means the attachment query has not run yet; HasAttachments fills it once.
        /// </summary>
        private bool? _hasAttachments;

        #endregion

        /// <summary>
        /// Type 1 matches the table filter above; PlanQty starts at 1 so a fresh entry is positive
        /// before any source quantity is applied.
        /// </summary>
        public Manufacture()
        {
            Type = 1;
            PlanQty = 1;
        }

        #region Properties
        #region New Database Fields

        /// <summary>
        /// Top-level entries built by the factories get ZeroId here; LoadChildren and
        /// CreateChildManufacture query other entries by this column.
        /// </summary>
        [DbField(FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public int? ManufactureParentId { get; set; }

        [DbField]
        public bool IsWorkOrder { get; set; }

        /// <summary>
        /// The column name differs from the property name, so queries on WorkOrderId map to the
        /// WorkOrderID column.
        /// </summary>
        [DbField("WorkOrderID", FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public int? WorkOrderId { get; set; }

        /// <summary>
        /// Maps to the WorkOrderItemID column; its presence decides whether GetBom, Issues and
        /// Labors use the work order line.
        /// </summary>
        [DbField("WorkOrderItemID", FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public int? WorkOrderLineId { get; set; }
        #endregion

        [DbField(int.MaxValue, FieldFlags.AllowNull)]
        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        /// <summary>
        /// When Set reports a change, the setter drops the component-availability cache and raises
        /// change notifications for EstimatedCost and LaborTime, which are computed from PlanQty.
        /// </summary>
        [DbField(22, 6)]
        public decimal PlanQty
        {
            get => _planQty;
            set
            {
                if (Set(ref _planQty, value))
                {
                    _existsComponents = false;
                    _flagExistsComponents = false;
                    OnPropertyChanged(nameof(EstimatedCost));
                    OnPropertyChanged(nameof(LaborTime));

                }
            }
        }


        [DbField(22, 6)]
        public decimal CompletedQty
        {
            get => _completedQty;
            set
            {
                if (Set(ref _completedQty, value))
                {
                    _existsComponents = false;
                    _flagExistsComponents = false;
                    OnPropertyChanged(nameof(ToDoEstimatedCost));
                }
            }
        }

        [DbField(20, 4)]

        public decimal RequiredQty { get; set; }

        [DbField(FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public DateTime? StartDate { get; set; }

        [DbField(FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public DateTime? FinishDate { get; set; }

        [DbField(FieldFlags.ClientSetOnly | FieldFlags.AllowNull)]
        public DateTime? RequiredDate { get; set; }

        [DbField]
        public int Level { get; set; }

        /// <summary>
        /// Only the constructor assigns Type, keeping every instance inside the table's Type = 1
        /// filter.
        /// </summary>
        [DbField(FieldFlags.ClientSetOnly)]
        public int Type { get; private set; }

        /// <summary>
        /// ZeroId means no BOM chosen, which OnBeforeSave rejects; the BOM setter writes this id.
        /// </summary>
        [DbField(FieldFlags.ClientSetOnly)]
        public int BomId { get; set; }

        /// <summary>
        /// Not a database field; only ExistsSubLevels reads it, as the stock level each
        /// manufactured input item must reach.
        /// </summary>
        public decimal ToIssueQty { get; set; }

        /// <summary>
        /// Remaining quantity, clamped at zero and forced to zero for canceled entries. Example:
        /// PlanQty 10 and CompletedQty 4 give 6; CompletedQty 12 gives 0.
        /// </summary>
        public decimal ToDoQty => PlanQty - CompletedQty > 0 && !IsCanceled
            ? PlanQty - CompletedQty
            : 0;

        public string WorkOrderShortcut => WorkOrder != null ? WorkOrder.Shortcut : "";

        public string BOMShortcut => BOM != null ? BOM.Shortcut : "";

        /// <summary>
        /// An entry without a work order reports Accept, so callers see it as if its order were in
        /// the accepted state.
        /// </summary>
        public WorkOrderState WorkOrderState
        {
            get
            {
                var workOrderState = WorkOrderState.Accept;
                if (WorkOrder != null)
                    workOrderState = WorkOrder.WorkOrderState;
                return workOrderState;
            }
        }

        public WorkOrder WorkOrder
        {
            // Resolved only when WorkOrderId has a value; otherwise the getter returns null and
            // leaves the cache empty, so a later id assignment is picked up on the next read.
            get => _workOrder ?? (_workOrder = WorkOrderId.HasValue ? DbObject<WorkOrder>.GetOrCreate(WorkOrderId) : null);
            // Assigning null clears both WorkOrderId and IsWorkOrder, turning the entry back into
            // a plain plan entry.
            set
            {
                _workOrder = value;
                if (_workOrder != null)
                {
                    WorkOrderId = _workOrder.Id;
                    IsWorkOrder = true;
                }
                else
                {
                    WorkOrderId = null;
                    IsWorkOrder = false;
                }
            }
        }

        public WorkOrderLine WorkOrderLine
        {
            get => _workOrderLine ?? (_workOrderLine = WorkOrderLineId.HasValue ? DbObject<WorkOrderLine>.GetOrCreate(WorkOrderLineId) : null);
            // Assigning a line also assigns its WorkOrder, so WorkOrderId follows the line;
            // assigning null clears only WorkOrderLineId and leaves WorkOrder and IsWorkOrder as
            // they were.
            set
            {
                _workOrderLine = value;
                if (_workOrderLine != null)
                {
                    WorkOrderLineId = _workOrderLine.Id;
                    WorkOrder = _workOrderLine.WorkOrder;
                    IsWorkOrder = true;
                }
                else
                    WorkOrderLineId = null;
            }
        }

        /// <summary>
        /// Keeps a description that is already filled in and copies the item name only into an
        /// empty one, but always replaces the BOM with the item's default, which through the BOM
        /// setter also resets BomId and the line caches.
        /// </summary>
        private void SetItemData()
        {
            if (string.IsNullOrEmpty(Description))
                Description = Item.Name;
            BOM = Item.DefaultBOM;
        }

        /// <summary>
        /// Runs the base item handling first so Item is current before its name and default BOM are
        /// copied.
        /// </summary>
        internal override void SetItem()
        {
            base.SetItem();
            SetItemData();
        }

        /// <summary>
        /// Same follow-up as SetItem, for the product path of the base class.
        /// </summary>
        internal override void SetProduct()
        {
            base.SetProduct();
            SetItemData();
        }

        public decimal EstimatedCost => GetBom()?.GetEstimatedCost(PlanQty) ?? 0;
        public decimal ToDoEstimatedCost => GetBom()?.GetEstimatedCost(ToDoQty) ?? 0;

        /// <summary>
        /// Labor time uses the same BOM choice and returns a zero TimeSpan when there is no BOM.
        /// </summary>
        public TimeSpan LaborTime => GetBom()?.GetLaborTime(PlanQty) ?? default(TimeSpan);
        public TimeSpan ToDoLaborTime => GetBom()?.GetLaborTime(ToDoQty) ?? default(TimeSpan);

        /// <summary>
        /// The work order line's BOM wins only when the entry is a work order entry and has a line
        /// id; otherwise the entry's own BOM is used. Example: IsWorkOrder true with
        /// WorkOrderLineId null still uses the own BOM.
        /// </summary>
        private IBOM GetBom() => IsWorkOrder && WorkOrderLineId.HasValue ? WorkOrderLine.BOM : (IBOM)BOM;



        public Manufacture ManufactureParent => _manufactureParent ?? (_manufactureParent = ManufactureParentId.HasValue ? GetOrCreate(ManufactureParentId) : null);

        public BOM BOM
        {
            // Unlike WorkOrder, the id is not checked first: whatever BomId holds, including
            // ZeroId, is passed to GetOrCreate.
            get => this._bom ?? (this._bom = DbObject<BOM>.GetOrCreate(BomId));
            // Setting null stores ZeroId, which OnBeforeSave reports as a missing BOM; the cleared
            // _bomLines makes BomLines reload from the new BOM on its next read.
            set
            {
                this._bom = value;
                this.BomId = this._bom?.Id ?? DbObject.ZeroId;
                this._flagExistsComponents = false;
                this._bomLines = null;
                OnPropertyChanged(nameof(BOM));
            }
        }

        /// <summary>
        /// Follows GetBom, so for work order entries the lines come from the work order line's BOM;
        /// BomTreeLines below always reads the entry's own BOM.
        /// </summary>
        public DbSet<BOMLine> BomLines => _bomLines ?? (_bomLines = LineBase<BOMLine>.Select(GetBom()).Load());
        public DbSet<BOMLine> BomTreeLines => BOM.LinesTree;

        /// <summary>
        /// Returns an empty string when there is no parent or the parent has no item.
        /// </summary>
        public string ParentItemShortcut
        {
            get
            {
                var parentItemShortcut = "";
                if (ManufactureParent?.Item != null)
                    parentItemShortcut = ManufactureParent.Item.Article.Shortcut;
                return parentItemShortcut;
            }
        }

        public string ParentItemName
        {
            get
            {
                var parentItemShortcut = "";
                if (ManufactureParent == null)
                    return parentItemShortcut;
                if (ManufactureParent.Item != null)
                    parentItemShortcut = ManufactureParent.Item.Article.Name;
                return parentItemShortcut;
            }
        }

        /// <summary>
        /// Reading this loads the whole Purchases collection into its cache if it is not loaded
        /// yet.
        /// </summary>
        public bool HasPurchases => Purchases.Any();

         public bool ExistsComponents
         {
             get
             {
                if (!_flagExistsComponents)
                {
                    _flagExistsComponents = true;
                    if (ToDoQty <= 0)
                        return false;
                    var bomLines =
                        DbObject<BOMLine>.Where(bl =>
                            bl.Type != BOMLineType.RoutingLine &&
                            bl.BOMId == BomId && bl.Input).Load();
                    _existsComponents = bomLines.Any()
                                        && bomLines.All(inputBomLine => inputBomLine.Item.DefaultStockQty >=
                                                                        inputBomLine.IssuePlanQty * ToDoQty);
                }
                return _existsComponents;
            }
        }

        /// <summary>
        /// Checks only input lines whose item is manufactured, comparing each item's StockQty with
        /// ToIssueQty without scaling by quantity; with no such lines All returns true. Nothing is
        /// cached, so every read queries again.
        /// </summary>
        public bool ExistsSubLevels
        {
            get
            {
                var bomLines =
                    DbObject<BOMLine>.Where(bl =>
                        bl.Type != BOMLineType.RoutingLine &&
                         bl.BOMId == BomId && bl.Input).Load()
                        .Where(inputBomLine => inputBomLine.Item.Type == ItemType.Manufacture);
                return bomLines.All(inputBomLine => inputBomLine.Item.StockQty >= ToIssueQty);
            }
        }


         public DbSet<Purchase> Purchases => _purchases ?? (_purchases = Purchase.Load(this));

         public DbSet<SubManufacture> SubManufactures => _subManufactures ?? (_subManufactures = SubManufacture.Load(this));


        /// <summary>
        /// Loaded through the purchase base helper for this entry and cached separately from
        /// Purchases; ClearPurchase and CreatePurchase reset only _purchases.
        /// </summary>
        public DbSet<Purchase> Components => _components ?? (_components = PurchaseBase<Purchase>.LoadManufacturePurchase<Purchase>(this));

        /// <summary>
        /// Not cached: each read runs LoadChildren and queries the database again, so counts taken
        /// from it reflect children saved so far.
        /// </summary>
        public DbSet<Manufacture> ChildManufactures => LoadChildren();

        /// <summary>
        /// These two load by WorkOrderLine unconditionally, whereas Issues and Labors below load
        /// only when WorkOrderLineId has a value.
        /// </summary>
        public DbSet<WorkOrderLabor> WorkOrderLabors => _workOrderLabors ?? (_workOrderLabors = WorkOrderLabor.Load(WorkOrderLine));
        public DbSet<WorkOrderIssue> WorkOrderIssues => _workOrderIssues ?? (_workOrderIssues = WorkOrderIssue.Load(WorkOrderLine));

        public DbSet<RoutingLine> RoutingLines => _routingLines ?? (_routingLines = LineBase<RoutingLine>.Select(GetBom()).Load());


        /// <summary>
        /// An unsaved entry gets an empty set; a saved one reads Link rows whose parent is this
        /// entry and whose child is a sales order line, then loads those lines by child id. The
        /// factories preset this field before saving, and CreateLink adds to it.
        /// </summary>
        public DbSet<SalesOrderLine> SalesOrderLines
        {
            get
            {
                if (_salesorderlines == null)
                {
                    if (Id == ZeroId)
                        _salesorderlines = new DbSet<SalesOrderLine>();
                    else
                    {
                        var linkIds = DbObject<Link>.Where(link => link.BusinessObjectChild == BusinessObject.SalesOrderLine
                                                                   && link.BusinessObjectParent == BusinessObject.Manufacture
                                                                   && link.ParentId == Id).GetVector(l => l.ChildId);

                        _salesorderlines = DbObject<SalesOrderLine>.WhereIn(sol => sol.Id, linkIds).Load();
                    }
                    
                }
                return _salesorderlines;
            }
        }

        /// <summary>
        /// Falls back to a new, unsaved SalesOrderLine when nothing is linked, so callers always
        /// get an object rather than null.
        /// </summary>
        public SalesOrderLine SalesOrderLine => _salesOrderLine ?? (_salesOrderLine = SalesOrderLines.Any() ? SalesOrderLines.FirstOrDefault() : new SalesOrderLine());

        /// <summary>
        /// Stays null when there is no work order line id, and in that case is retried on every
        /// read.
        /// </summary>
        public DbSet<WorkOrderIssue> Issues
        {
            get
            {
                if (_issues==null)
                {
                    if (WorkOrderLineId.HasValue)
                        _issues = WorkOrderIssue.Load(WorkOrderLine);
                }
                
                return _issues;
            }
        }

        

        public DbSet<WorkOrderLabor> Labors
        {
            get
            {
                if (_labors == null)
                {
                    if (WorkOrderLineId.HasValue)
                        _labors = WorkOrderLabor.Load(WorkOrderLine);
                }

                return _labors;
            }
        }

        /// <summary>
        /// Depends on Labors, so it stays null for entries without a work order line.
        /// </summary>
        public DbSet<EmployeeLabor> EmployeeLabors
        {
            get
            {
                if (_employeelabors == null && Labors != null)
                {
                    _employeelabors = EmployeeLabor.Load(Labors);
                }

                return _employeelabors;
            }
        }

        /// <summary>
        /// Uses the first linked sales order line's contractor, or a new empty Contractor when no
        /// line is linked.
        /// </summary>
        public Contractor Contractor => _contractor ??
                                        (_contractor = SalesOrderLines != null && SalesOrderLines.Any() ? SalesOrderLines[0]?.Contractor : new Contractor());

        public SalesOrder SalesOrderDocument => _salesOrderDocument ?? (_salesOrderDocument = SalesOrderLines != null && SalesOrderLines.Any() ? SalesOrderLines.FirstOrDefault()?.MainDocument : new SalesOrder());



        /// <summary>
        /// Collects the master-schedule lines this entry was created from, found through Link rows
        /// written by CreateManufactures; an unsaved entry gets an empty set.
        /// </summary>
        public DbSet<ManufactureScheduleLine> SourceManufactureScheduleLines
        {
            get
            {
                if (_sourceManufactureScheduleLines == null)
                {
                    _sourceManufactureScheduleLines = new DbSet<ManufactureScheduleLine>();
                    if (Id != ZeroId)
                    {
                        var links = DbObject<Link>.Where(link => link.ParentId == Id && link.BusinessObjectParent == BusinessObject.Manufacture && link.BusinessObjectChild == BusinessObject.MasterScheduleManufacture).Load();

                        foreach (var manufactureSchedule in links.Select(link => ManufactureScheduleLine.GetOrCreate(link.ChildId)))
                        {
                            _sourceManufactureScheduleLines.Add(manufactureSchedule);
                        }
                    }
                }
                return _sourceManufactureScheduleLines;
            }
        }

        /// <summary>
        /// Sums remaining quantity over source lines before clamping, so an over-completed line
        /// reduces the total. Example: lines (plan 10, done 4) and (plan 5, done 8) give 6 - 3 = 3.
        /// </summary>
        public decimal SourceManufactureScheduleQty
        {
            get
            {
                var qty = SourceManufactureScheduleLines.Sum(manufactureSchedule => manufactureSchedule.PlanQty - manufactureSchedule.CompletedQty);
                return qty > 0 ? qty : 0;
            }
        }

        public decimal SourceManufactureSchedulePlanQty
        {
            get
            {
                if (!SourceManufactureScheduleLines.Any())
                    return 0;
                return SourceManufactureScheduleLines.Sum(manufactureSchedule => manufactureSchedule.PlanQty);
            }
        }

        /// <summary>
        /// Not based on links: takes every manufacture line of the default master schedule with the
        /// same ItemId, and stays empty when no default schedule exists.
        /// </summary>
        public DbSet<ManufactureScheduleLine> ManufactureScheduleLines
        {
            get
            {
                if (_manufactureScheduleLines == null)
                {
                    _manufactureScheduleLines = new DbSet<ManufactureScheduleLine>();
                    var masterSchedule = DbObject<MasterSchedule>.Where(mps => mps.IsDefault == true).Get();
                    if (masterSchedule != null)
                    {
                        var scheduleLinesForManufacture = masterSchedule.ManufactureLines.Where(mrp => mrp.ItemId == ItemId);
                        foreach (var scheduleLine in scheduleLinesForManufacture)
                        {
                            _manufactureScheduleLines.Add(scheduleLine);
                        }
                    }
                }
                return _manufactureScheduleLines;
            }
        }

        /// <summary>
        /// Same clamped sum as SourceManufactureScheduleQty, over the item-matched schedule lines.
        /// </summary>
        public decimal ManufactureScheduleQty
        {
            get
            {
                var qty = ManufactureScheduleLines.Sum(manufactureSchedule => manufactureSchedule.PlanQty - manufactureSchedule.CompletedQty);
                return qty > 0 ? qty : 0;
            }
        }

        public DbSet<Attachment> Attachments => _attachments ?? (_attachments = Attachment.Load(this));

        /// <summary>
        /// Runs an existence query instead of loading attachments, and keeps the answer until Clear
        /// resets it.
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                if (!_hasAttachments.HasValue)
                    _hasAttachments = Attachment.Select(this).Any();
                return _hasAttachments.Value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Written only through SetState, so every state change goes through its work order checks.
        /// </summary>
        [DbField]
        public LineState LineState { get; private set; }
        public bool IsCanceled => LineState == LineState.Canceled;

        public Result SetCanceled()
        {
            return SetState(LineState.Canceled);
        }

        public Result SetSuspended()
        {
            return SetState(LineState.Suspended);
        }

        public Result SetActive()
        {
            return SetState(LineState.Active);
        }

        /// <summary>
        /// Canceling is refused while a saved work order is in a state other than Canceled, Closed
        /// or Finished; activating or suspending is refused unless it is Accept, Released or
        /// Buffer. Other target states skip the check. After the check the state is copied to the
        /// work order line and each of its schedules, and each is saved; results are appended, so
        /// later saves still run after an earlier one fails. The entry itself is saved last.
        /// </summary>
        private Result SetState(LineState lineState)
        {
            var result = new Result();
            switch (lineState)
            {
                case LineState.Canceled:
                    if (WorkOrder != null && !WorkOrder.IsNew && !new[] { WorkOrderState.Canceled, WorkOrderState.Closed, WorkOrderState.Finished }.Contains(WorkOrder.WorkOrderState))
                        return result.AddError(
                            "Anulować można pozycję planu bez wygenerowanego zlecenia lub z zleceniem o statusie: Anulowane, Zamknięte, Zakończone.");
                    break;
                case LineState.Active:
                case LineState.Suspended:
                    if (WorkOrder != null && !WorkOrder.IsNew && !new[] { WorkOrderState.Accept, WorkOrderState.Released, WorkOrderState.Buffer }.Contains(WorkOrder.WorkOrderState))
                        return result.AddError(
                            "Aktywować/Wstrzymać można pozycję planu bez wygenerowanego zlecenia lub z zleceniem o statusie: Bufor, Zatwierdzone, Uruchomione.");
                    break;
            }

            LineState = lineState;
            var workOrderLine = WorkOrderLine;
            if (workOrderLine != null)
            {
                workOrderLine.LineState = lineState;
                result.Append(workOrderLine.Save());
                foreach (var schedule in workOrderLine.Schedules)
                {
                    schedule.LineState = lineState;
                    result.Append(schedule.Save());
                }
            }
            result.Append(Save());
            return result;
        }



        // dopisałem dla zaokrąglania wg nowych współczynników z BOM
        public void RoundManufactureToBatchSize()
        {
            // Goes through the PlanQty setter, so caches reset as on any edit. Example: if
            // GetBatchesCount returns 3 and BatchSize is 50, PlanQty becomes 150.
            PlanQty = BOM.BatchSize * BOM.GetBatchesCount(PlanQty);
        }

        /// <summary>
        /// For each child, finds the input line in this entry's BOM (the work order line's BOM for
        /// work order entries) that consumes the child's item and sets the child quantity to
        /// PlanQty times line quantity divided by batch size, plus the scrap percent. Example:
        /// PlanQty 20, quantity 3, batch 10 give 6, and scrap 5 gives 6.3. If several lines match,
        /// the last one wins; if none match, the child keeps its quantity. A batch size of 0 or
        /// less zeroes the child, and children with zero are not saved.
        /// </summary>
        public Result ChildManufacturesValueChanged()
        {
            var result = new Result();
            var batchSize = IsWorkOrder && WorkOrderLine != null ? WorkOrderLine.BOM.BatchSize : BOM.BatchSize;
            var bomId = IsWorkOrder && WorkOrderLine != null ? WorkOrderLine.BOMId : BomId;
            foreach (var postProduction in ChildManufactures)
            {
                var itemId = postProduction.ItemId;
                if (batchSize > 0)
                {
                    foreach (var bomLine in DbObject<BOMLine>.Where(line => line.Type != BOMLineType.RoutingLine && line.BOMId == bomId && line.Input && line.ItemId == itemId).Load())
                    {
                        postProduction.PlanQty = PlanQty * bomLine.Quantity / batchSize;
                        if (bomLine.Scrap > 0)
                        {
                            var qtyScrapPlan = postProduction.PlanQty * bomLine.Scrap / 100;
                            postProduction.PlanQty += qtyScrapPlan;
                        }
                    }
                }
                else
                {
                    postProduction.PlanQty = 0;
                }
                if (postProduction.PlanQty > 0)
                {
                    // Saving the child runs its own Save chain, so the rescaling cascades down the
                    // tree level by level.
                    var resultSaveManufacture = postProduction.Save();
                    if (resultSaveManufacture.Succeed)
                    {
                        resultSaveManufacture.AddInfo("Zmiana ilości w pozycji planu " + postProduction.Item.Shortcut + " na: " + postProduction.PlanQty.ToString("n2"));
                        // The work order line is reloaded bypassing the cache before its quantity
                        // is set, so the change is applied to current data.
                        if (postProduction.IsWorkOrder && postProduction.WorkOrderLineId != NullId && postProduction.WorkOrderLine.Id > ZeroId)
                        {
                            var workOrderLine = postProduction.WorkOrderLine;
                            workOrderLine.Reload(true);
                            resultSaveManufacture += workOrderLine.SetLineQuantity(postProduction.PlanQty);
                        }
                    }
                    result += resultSaveManufacture;
                }
            }
            return result;
        }

        /// <summary>
        /// The purchase cache is dropped even if clearing failed, so the next read of Purchases
        /// reflects the database.
        /// </summary>
        public Result ClearPurchase()
        {
            var result = new Result();
            result += Purchase.ClearManufacturePurchase(this);
            if (result.Succeed)
                result.AddInfo("Pomyślnie usunięto zapotrzebowanie dla " + Item.Shortcut + " w ilości " + ToDoQty.ToString("n2"));
            _purchases = null;
            return result;
        }

        public Result CreatePurchase()
        {
            var result = new Result();
            result.AddInfo("Generowanie zapotrzebowania materiałowego dla " + Item.Shortcut + " w ilości " + ToDoQty.ToString("n2"));
            var resultClear = result + Purchase.CreateManufacturePurchase(this);
            resultClear.AddInfo("Koniec generowania dla " + Item.Shortcut + " w ilości " + ToDoQty.ToString("n2"));
            _purchases = null;
            return resultClear;
        }

        public Result CreateSubManufactures()
        {
            return SubManufacture.CreateSubManufactures(this);
        }

        /// <summary>
        /// On success result.Data holds the new entry's id. Save already generates children when
        /// AutoAddSubManufactureToPlan is on, so the ChildManufactures check keeps this call from
        /// adding a second set.
        /// </summary>
        public static Result CreateManufacture(Product product)
        {
            var result = new Result();
            var manufacture = new Manufacture
            {
                ItemId = product.Id,
                Um = product.Um,
                PlanQty = product.PlanQty,
                BomId = product.DefaultBOM?.Id ?? ZeroId,
                Description = product.Name,
                CompletedQty = 0
            };

            result += manufacture.Save();
            if (result.Succeed)
            {
                result.Data = manufacture.Id;
                result.AddInfo("Dodano produkt " + product.Shortcut + " do planu produkcji w ilości " + product.PlanQty);
                if (ManufactureModule.Settings.AutoAddSubManufactureToPlan && !manufacture.ChildManufactures.Any())
                {
                    result += CreateChildManufactures(manufacture, manufacture.BOM, manufacture.PlanQty, manufacture.Level + 1);
                }
            }
            return result;
        }



        // Tworzenie dokumentów Plan dla MasterSchedule
        public static Result CreateManufactures(List<ManufactureScheduleLine> scheduleLines)
        {
            var result = new Result();
            foreach (var plan in scheduleLines.FindAll(s => s.IsPlan))
            {
                var manufacture = new Manufacture
                {
                    Level = 0,
                    ManufactureParentId = ZeroId,
                    IsWorkOrder = false,
                    ItemId = plan.ItemId,
                    Description = plan.MasterSchedule.Shortcut,
                    PlanQty = plan.ToDoQty,
                    CompletedQty = 0,
                    Um = plan.Um,
                    RequiredDate = plan.DateInterval,
                    StartDate = plan.DateInterval,
                    FinishDate = plan.DateInterval,
                    BOM = plan.Item.DefaultBOM,
                };
                var resultLink =  manufacture.Save();

                if (resultLink.Succeed)
                {
                    var link = new Link
                    {
                        BusinessObjectParent = BusinessObject.Manufacture,
                        ParentId = manufacture.Id,
                        BusinessObjectChild = BusinessObject.MasterScheduleManufacture,
                        ChildId = plan.Id
                    };
                    result += link.Save();
                }
                else
                {
                    result = resultLink;
                }
            }
            return result;
        }

        public static Result CreateManufactureFromArticle(int articleId, List<SalesOrderLine> salesOrderLines, bool toDoQtyIfNotSet = true)
        {
            var result = new Result();
            var item = DbObject<Item>.Where(i => i.ArticleId == articleId).Get();
            if (item == null)
            {
                result.AddError("Brak indeksu produkcyjnego!");
                return result;
            }
            if (!salesOrderLines.Any())
            {
                result.AddError("Brak kolekcji Zamówień Obcych dla Indeksu!");
                return result;
            }
            var planQty = salesOrderLines.Sum(line => line.PlanQty) != 0 || !toDoQtyIfNotSet
                ? salesOrderLines.Sum(line => line.PlanQty)
                : Convert.ToDecimal(salesOrderLines.Sum(line => line.ToDoQty));
            // _salesorderlines is preset before saving so the child generation inside Save can
            // link children to the same sales order lines through parent.SalesOrderLines.
            var manufacture = new Manufacture
            {
                Level = 0,
                ManufactureParentId = ZeroId,
                IsWorkOrder = false,
                ItemId = item.Id,
                PlanQty = planQty,
                CompletedQty = 0,
                Um = item.Um,
                RequiredDate = salesOrderLines.Min(line => line.Term),
                StartDate = salesOrderLines.Min(line => line.MainDocument.Date),
                FinishDate = salesOrderLines.Min(line => line.Term),
                BOM = item.DefaultBOM,
                _salesorderlines = new DbSet<SalesOrderLine>(salesOrderLines)
            };

            // The description is built by appending each order shortcut followed by a space, so it
            // ends with a trailing space.
            foreach (var line in salesOrderLines)
            {
                manufacture.Description += line.MainDocument.Shortcut + " ";
            }
            var resultLink = manufacture.Save();

            if (resultLink.Succeed)
            {
                result += resultLink;
                result.AddInfo($"Dodano do planu produkcji indeks {item.Shortcut} w ilości {manufacture.PlanQty:n2} wg zamówień {manufacture.Description}");
                CreateLinks(manufacture, salesOrderLines, result);
                result.Data = manufacture.Id;
            }
            else
            {
                result = resultLink;
            }
            return result;
        }

        /// <summary>
        /// Appends every link result to the caller's result instead of returning a new one.
        /// </summary>
        static void CreateLinks(Manufacture manufacture, IEnumerable<SalesOrderLine> salesOrderLines, Result result)
        {
            foreach (var line in salesOrderLines)
            {
                CreateLink(manufacture, line, result);
            }
        }

        /// <summary>
        /// Writes the Link row and also adds the line to the in-memory SalesOrderLines, so the
        /// collection stays current without a reload.
        /// </summary>
        static void CreateLink(Manufacture manufacture, SalesOrderLine salesOrderLine, Result result)
        {
            result.Append(Link.CreateLink(BusinessObject.Manufacture, BusinessObject.SalesOrderLine, manufacture.Id, salesOrderLine.Id));
            manufacture.SalesOrderLines.Add(salesOrderLine);
        }

        /// <summary>
        /// Copies quantities, completion and unit from the work order line, and dates from its work
        /// order; the BOM comes from the line's SourceBOM.
        /// </summary>
        public static Result CreateManufacture(WorkOrderLine workOrderLine)
        {
            var result = new Result();
            var manufacture = new Manufacture
            {
                Level = 0,
                ManufactureParentId = ZeroId,
                IsWorkOrder = true,
                WorkOrderLineId = workOrderLine.Id,
                WorkOrderId = workOrderLine.WorkOrderId,
                ItemId = workOrderLine.ItemId,
                Description = workOrderLine.Description,
                PlanQty = workOrderLine.PlanQty,
                CompletedQty = workOrderLine.CompletedQty,
                Um = workOrderLine.Um,
                RequiredDate = workOrderLine.WorkOrder.RequiredDate,
                StartDate = workOrderLine.WorkOrder.StartDate,
                FinishDate = workOrderLine.WorkOrder.EndDate,
                BOM = workOrderLine.SourceBOM
            };
            var resultLink = manufacture.Save();

            if (resultLink.Succeed)
            {
                result += resultLink;
                result.AddInfo("Dodano do planu produkcji indeks " + workOrderLine.Item.Shortcut + " w ilości " + workOrderLine.PlanQty.ToString("n2") + " wg Zlecenie " + workOrderLine.WorkOrder.Shortcut);
                result.Data = manufacture.Id;
            }
            else
            {
                // The work order line is kept; the plan entry's errors reach it as warnings.
                foreach (var message in resultLink.Messages)
                    result.AddWarning(message.PropertyName, message.Text);
            }
            return result;
        }

        /// <summary>
        /// On failure an error naming the order is placed ahead of the save messages; the order
        /// shortcut falls back to an empty string when MainDocument is null.
        /// </summary>
        public static Result CreateManufacture(SalesOrderLine salesOrderLine)
        {
            var result = new Result();
            var manufacture = new Manufacture
            {
                Level = 0,
                ManufactureParentId = ZeroId,
                IsWorkOrder = false,
                ItemId = salesOrderLine.Item.Id,
                Description = salesOrderLine.Document.Shortcut,
                PlanQty = salesOrderLine.PlanQty,
                CompletedQty = 0,
                Um = salesOrderLine.BaseUm,
                RequiredDate = salesOrderLine.Term,
                StartDate = salesOrderLine.MainDocument.Date,
                FinishDate = salesOrderLine.MainDocument.Date,
                BOM = salesOrderLine.Item.DefaultBOM,
                _salesorderlines = new DbSet<SalesOrderLine> {salesOrderLine}
            };
            var resultLink = manufacture.Save();

            if (resultLink.Succeed)
            {
                result += resultLink;
                result.AddInfo($"Dodano do planu produkcji indeks {salesOrderLine.Article.Shortcut} w ilości {salesOrderLine.PlanQty:n2} wg zamówienia {salesOrderLine.Document.Shortcut}");
                CreateLink(manufacture, salesOrderLine, result);
                result.Data = manufacture.Id;
            }
            else
            {
                var orderShortcut = salesOrderLine.MainDocument != null ? salesOrderLine.MainDocument.Shortcut : "";
                result.AddError("Wystąpiły błędy podczas dodawania pozycji Zamówienia " + orderShortcut + " do Planu Produkcji!");
                result.Append(resultLink);
                
            }
            
            return result;
        }
        
        /// <summary>
        /// Stops with an info message when any entry already has this one as its parent; the ZeroId
        /// condition keeps an unsaved entry from matching top-level entries whose parent id is
        /// ZeroId.
        /// </summary>
        public Result CreateChildManufacture()
        {
            var result = new Result();
            if (DbObject<Manufacture>.Where(mrp => mrp.ManufactureParentId == Id &&
                                                   mrp.ManufactureParentId != ZeroId).Any())
            {
                result.AddInfo("Istnieją już półprodukty w Planie powiązane z tą pozycją Planu!");
                return result;
            }
            result += CreateChildManufactures(this, BOM, PlanQty, Level + 1);
            return result;
        }

        /// <summary>
        /// Walks the non-routing input lines of the BOM, skipping lines that consume the BOM's own
        /// item. Each line quantity is raised by its scrap percent: quantity 4 with scrap 25 gives
        /// 5, and with qty 20 and batch size 10 the child plans 20 * 5 / 10 = 10. Manufactured
        /// items that have BOMs become child entries; phantom items are flattened by recursing into
        /// their default BOM with the same parent, so their components attach to it one level
        /// lower. With batch size 0 or less a child keeps the constructor's PlanQty of 1 and a
        /// phantom gets 0.
        /// </summary>
        public static Result CreateChildManufactures(Manufacture parent, BOM bom, decimal qty, int level)
        {
            var result = new Result();
            if (bom == null ||
                parent == null) return result;
            var bomId = bom.Id;

            //generujemy dziecięce półprodukty z listy materiałów
            var itemId = bom.ItemId;
            foreach (
                var bomLine in
                    DbObject<BOMLine>.Where(line => line.Type != BOMLineType.RoutingLine && line.BOMId == bomId && line.Input == true && line.ItemId != itemId).Load())
            {

                if (bomLine.Item == null) continue;
                var qtyBom = bomLine.Quantity + bomLine.Quantity * bomLine.Scrap / 100;

                //jeżeli indeks jest typu Manufacturing i przypisano mu BOM
                if (bomLine.Item.Type == ItemType.Manufacture && bomLine.Item.BOMs.Any())
                {
                    var postProduction = new Manufacture
                    {

                        Level = level,
                        IsWorkOrder = false,
                        ItemId = bomLine.ItemId,
                        Description = $"{parent.Description} ({parent.ChildManufactures.Count + 1})",
                        Um = bomLine.Um,
                        ManufactureParentId = parent.Id,
                        StartDate = parent.RequiredDate,
                        FinishDate = parent.RequiredDate,
                        RequiredDate = parent.RequiredDate
                    };
                    //poprzez iloraz batch size oraz quantity na bom line
                    //obliczamy jaka cześć batch size musimy wyprodukować mrp-a
                    if (bom.BatchSize > 0)
                        postProduction.PlanQty = qty * qtyBom / bom.BatchSize;
                    postProduction.BOM = bomLine.Item.DefaultBOM;

                    MRPBase<Manufacture>.CopyFeatures(parent, postProduction, false);
                    // The result accumulates across iterations, so after one failure the remaining
                    // children are still built and validated but are no longer saved.
                    result += postProduction.Validate();
                    if (result.Succeed)
                        result += postProduction.QuickSave();
                    if (result.Succeed)
                    {
                        CreateLinks(postProduction, parent.SalesOrderLines, result);
                        result += postProduction.Save();
                    }
                    if (result.Succeed)
                        result.AddInfo($"Dodano do planu produkcji pochodny indeks {bomLine.Item.Shortcut} w ilości {postProduction.PlanQty:n2}");
                    //rekurencyjne generowanie półproduktów niżej,
                    if (!ManufactureModule.Settings.AutoAddSubManufactureToPlan)
                        result += CreateChildManufactures(postProduction, postProduction.BOM, postProduction.PlanQty,
                            level + 1);
                }
                else if (bomLine.Item.Type == ItemType.Phantom)
                {
                    decimal phantomPlanQty = 0;
                    if (bom.BatchSize > 0)
                        phantomPlanQty = qty * qtyBom / bom.BatchSize;
                    result += CreateChildManufactures(parent, bomLine.Item.DefaultBOM, phantomPlanQty, level + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the Link rows where this entry is the child and those where it is the parent,
        /// which include its sales order and master-schedule links.
        /// </summary>
        public Result ClearLinks()
        {
            var result = new Result();
            var issueProductionLinks = DbObject<Link>.Where(link => link.BusinessObjectChild == BusinessObject.Manufacture && link.ChildId == Id).Load();
            result += issueProductionLinks.Delete();

            var purchaseOrderLinks = DbObject<Link>.Where(link => link.BusinessObjectParent == BusinessObject.Manufacture && link.ParentId == Id).Load();
            result += purchaseOrderLinks.Delete();

            return result;
        }
        /// <summary>
        /// Temporary entries skip validation. Errors cover a missing item, phantom or purchased
        /// items, a missing BOM and a non-positive quantity; a closed work order only adds a
        /// warning. When no licence is loaded, a new entry is rejected once more than 30 entries
        /// exist.
        /// </summary>
        protected override void OnBeforeSave(Result result)
        {
            if (IsTemp) return;

            if (ItemId == ZeroId)
                result.AddError("Nie wybrano indeksu produkowanego!");
            else if (Item.Type == ItemType.Phantom)
                result.AddError("Nie można wyprodukować indeksu typu Fantom!");
            else if (Item.Type == ItemType.Purchase)
                result.AddError("Nie można wyprodukować indeksu kupowanego!");

            if (BomId == ZeroId)
                result.AddError("Nie wybrano Struktury dla indeksu produkowanego " + Item.Shortcut + "!");

            if (PlanQty <= 0)
                result.AddError("Nie podano planowanej ilości do produkcji indeksu " + Item.Shortcut + "!");
            if (WorkOrderId != NullId && WorkOrder.WorkOrderState == WorkOrderState.Closed)
                result.AddWarning("Nastąpiła zmiana pozycji planu z powiązanym Zleceniem o statusie Zamknięte!");
            if (IsNew && ManufactureModule.Licence == null && DbObject<Manufacture>.All().Count() > 30)
                result.AddError("Przekroczono dozwoloną ilość pozycji Planu Produkcji dla wersji demonstracyjnej!");
        }

        /// <summary>
        /// A temporary entry is flagged IsTempNew and IsTemp is cleared before the base save, so
        /// OnBeforeSave validates it and rounding treats it as new. Rounding to batch size applies
        /// only to new entries. After a successful save, existing children are rescaled or, when
        /// there are none and the setting is on, generated; then a linked work order line is
        /// reloaded and, if its quantity differs, updated, and existing purchases are cleared and
        /// rebuilt for the new quantity.
        /// </summary>
        public override Result Save()
        {
            if (IsTemp)
                IsTempNew = true;

            IsTemp = false;
            if (IsTempNew || IsNew)
            {
                if (ManufactureModule.Settings.RoundManufactureToBatchSize)
                {
                    RoundManufactureToBatchSize();
                }
            }

            SetDefaultUnit();
            var result = base.Save();

            if (result.Succeed)
            {
                if (ChildManufactures.Any())
                {
                    result += ChildManufacturesValueChanged();
                }
                else if (ManufactureModule.Settings.AutoAddSubManufactureToPlan)
                    result += CreateChildManufactures(this, BOM, PlanQty, Level + 1);
                if (result.Succeed)
                {
                    if (WorkOrderLineId != NullId && WorkOrderLine.Id > ZeroId)
                    {
                        var workOrderLine = WorkOrderLine;
                        workOrderLine.Reload(true);
                        if (workOrderLine.PlanQty != PlanQty)
                        {
                            result += workOrderLine.SetLineQuantity(PlanQty);
                            if (result.Succeed && HasPurchases)
                            {
                                result.Append(ClearPurchase());
                                result.Append(CreatePurchase());
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Children are deleted first, then this entry's purchases and links, and every result is
        /// appended to the delete result.
        /// </summary>
        protected override void OnBeforeDelete(Result result)
        {
            //Usunięcie dzieci
            result.Append(ChildManufactures.Delete());
            //Usunięcie powiązań z innymi obiektami
            result.Append(Purchase.ClearManufacturePurchase(this));
            result.Append(ClearLinks());
        }

        /// <summary>
        /// Drops every lazily loaded reference and collection, including the base class's _item and
        /// _product, so the next reads reload them from the database.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _attachments = null;
            _hasAttachments = null;
            _components = null;
            _routingLines = null;
            _purchases = null;
            _workOrder = null;
            _workOrderLine = null;
            _manufactureParent = null;
            _item = null;
            _bom = null;
            _bomLines = null;
            _issues = null;
            _labors = null;
            _employeelabors = null;
            _salesorderlines = null;
            _contractor = null;
            _manufactureScheduleLines = null;
            _product = null;
            _salesOrderDocument = null;
            _salesorderlines = null;
            _workOrderLabors = null;
            _workOrderIssues = null;
            _subManufactures = null;
            _salesOrderLine = null;
        }

        /// <summary>
        /// Clears both temporary flags first, so a reloaded entry is saved and validated as a
        /// normal one.
        /// </summary>
        public override Result Reload(bool bypassCache)
        {
            IsTemp = IsTempNew = false;
            return base.Reload(bypassCache);
        }

        /// <summary>
        /// Yields the work order followed by each of its lines, and nothing when there is no work
        /// order.
        /// </summary>
        public IEnumerable<IDbObject> GetRelated()
        {
            if (WorkOrder != null)
            {
                yield return WorkOrder;
                foreach (var line in WorkOrder.Lines)
                {
                    yield return line;
                }
            }
        }
        #endregion

        #region Static

        /// <summary>
        ///     Pobieramy dokument Planu za pomocą identyfikatora rozchodu wg Schedule
        /// </summary>
        public static IDbObjectCommand<Manufacture> Select(WorkOrderLine workOrderLine)
        {
            // The OnLoad hook fills the line and order caches on each loaded entry, so reading
            // them later needs no extra lookup.
            return DbObject<Manufacture>.Where(m => m.WorkOrderLineId == workOrderLine.Id).OnLoad(m =>
            {
                m._workOrderLine = workOrderLine;
                m._workOrder = workOrderLine.WorkOrder;
            });
        }

        public static IDbObjectCommand<Manufacture> Select(Item item, DateTime startDate, DateTime endDate)
        {
            // Both ends of the StartDate range are inclusive, and the item cache is preset on each
            // loaded entry.
            return DbObject<Manufacture>.Where(mrp => mrp.ItemId == item.Id && mrp.StartDate >= startDate && mrp.StartDate <= endDate).OnLoad(m => m._item = item);
        }

        public static DbSet<Manufacture> Load(WorkOrder workOrder)
        {
            return DbObject<Manufacture>.Where(m => m.WorkOrderId == workOrder.Id).OnLoad(m => m._workOrder = workOrder).Load();
        }

        public static DbSet<Manufacture> Load(IItem item)
        {
            return DbObject<Manufacture>.Where(m => m.ItemId == item.Id).Load();
        }

        DbSet<Manufacture> LoadChildren()
        {
            // Each loaded child gets this entry as its cached parent, so ManufactureParent on a
            // child needs no extra query.
            return DbObject<Manufacture>.Where(m => m.ManufactureParentId == Id).OnLoad(mc => mc._manufactureParent = this).Load();
        }

        public override string ToString()
        {
            // Reads Item.Shortcut, so the entry needs an item to be rendered.
            return "Plan produkcji " + Description + " indeks:" + Item.Shortcut;
        }
        #endregion
    }
}
