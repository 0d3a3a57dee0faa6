/*
 * Represents one production work order line as a persisted entity: the item to make, planned and
 * completed quantity, its own work-order BOM copied from a source BOM, and lazily loaded related
 * sets such as issues, labors, services, reservations, manufacture plans, purchases and schedules.
 * Related objects are cached in private fields on first read and most are dropped again by Clear.
 * Save validates, quick-saves, copies the source BOM when the line has none, and then saves the
 * line, its services and its reservations. OnAfterSave then rescales or links BOM lines and stamps
 * issues and labors with the line's ids. SetLineQuantity rescales BOM and routing lines and saves
 * back through Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;
using Worm.Ui.Core;
using Worm.Attachments;
using System.Xml.Serialization;

namespace Lorvirix.Manufacture.Business

{
    #region WorkOrderLine
    /// <summary>
    /// Linia zlecenia produkcyjnego
    /// </summary>
    [DbTable("WorkOrderItem"), Permission(Permission.WorkOrderLines)]
    [XmlInclude(typeof(Item))]
    [XmlInclude(typeof(BOM))]
    [XmlInclude(typeof(WorkOrderIssue))]
    [XmlInclude(typeof(WorkOrderLabor))]
    [Serializable]
    public class WorkOrderLine : MRPUnitBase<WorkOrderLine>, IAttachable, ILabor, IRelatable
    {
        #region private fields
        /// <summary>
        /// Set only while Save runs QuickSave, so that OnAfterSave returns at once for that
        /// intermediate write. This skips BOM rescaling, issue and labor stamping, the item
        /// quantity update and manufacture plan creation.
        /// </summary>
        private bool _isTempSave;
        private string _description;
        private string _um;
        private DateTime? _requiredDate;
        private WorkOrder _workOrder;
        private WorkOrderLine _parentLine;
        private Item _item;
        private Product _product;
        /// <summary>
        /// The line's own work-order BOM, created by Save as a copy of _sourceBom sized to PlanQty.
        /// </summary>
        private WorkOrderBOM _bom;
        private BOM _sourceBom;
        private DbSet<RoutingLine> _routingLines;
        private DbSet<WorkOrderIssue> _issues;
        private DbSet<WorkOrderLabor> _labors;
        private DbSet<WorkOrderService> _services;
        private DbSet<BOMLineRes> _reservations;
        private DbSet<Manufacture> _manufactures;
        private Manufacture _manufacture;
        private DbSet<EmployeeLabor> _employeeLabors;
        private DbSet<Purchase> _purchases;
        private DbSet<BOMLine> _bomLines;
        /// <summary>
        /// Full multi-level BOM tree with issue quantities filled in by TreeBomLines. _bomLines
        /// holds only the issue-type lines of the BOM.
        /// </summary>
        private DbSet<BOMLine> _treeBomLines;
        private SalesOrderLine _salesOrderLine;
        private DbSet<SalesOrderLine> _salesorderLines;
        private DbSet<Lorvirix.Manufacture.Business.Schedules.Schedule> _schedules;
        private DbSet<Worm.Attachments.Attachment> _attachments;
        /// <summary>
        /// Null means not yet checked, so the existence query in HasAttachments runs at most once
        /// per cache lifetime.
        /// </summary>
        private bool? _hasAttachments;
        /// <summary>
        /// The four worker factories are built on first access from this line and cached until
        /// Clear.
        /// </summary>
        private ProcessLaborWorkerFactory _processLaborWorker;
        private MachineLaborWorkerFactory _machineLaborWorker;
        private WorkCenterLaborWorkerFactory _workCenterLaborWorker;
        private ScheduleWorkerFactory _scheduleWorker;
        private DbSet<Package> _packages;
        private DbSet<Serial> _serials;
        #endregion

        #region public properties

        /// <summary>
        /// Id roota
        /// </summary>
        [DbField(FieldFlags.Required)]
        public int WorkOrderId
        {
            get;
            set;
        }

        [DbField(FieldFlags.Required)]
        public int ItemId
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the line's own WorkOrderBOM. It stays ZeroId until Save copies the source BOM, and
        /// Save and UpdateItemProduct test for that zero.
        /// </summary>
        [DbField(FieldFlags.Required)]
        public int BOMId
        {
            get;
            set;
        }

        /// <summary>
        /// Id struktury źródłowej
        /// </summary>
        [DbField(FieldFlags.Required)]
        public int SourceBOMId
        {
            get;
            set;
        }

        /// <summary>
        /// Priorytet (do kalkulatora zleceń)
        /// </summary>
        [DbField()]
        public int Priority
        {
            get;
            set;
        }
        /// <summary>
        /// Opis
        /// </summary>
        #region string Description
        [DbField(int.MaxValue, FieldFlags.AllowNull)]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                Set(ref _description, value);
            }
        }
        #endregion

        /// <summary>
        /// Ilość planowana w SJM
        /// </summary>
        [DbField(22, 6)]
        public decimal PlanQty
        {
            // OnBeforeSave rejects zero or negative values. OnAfterSave compares this value with
            // the BOM batch size to decide whether the BOM lines must be rescaled.
            get;
            set;
        }
        /// <summary>
        /// Ilość RM (Roboczej) ukończona na SJM
        /// </summary>

        [DbField(22, 6)]
        public decimal CompletedQty
        {
            // GetUncomplitedLines treats a line as unfinished while this is below PlanQty.
            get;
            set;
        }
        /// <summary>
        /// SJm
        /// </summary>
        #region string Um
        [DbField(10, FieldFlags.AllowNull)]
        public string Um
        {
            get
            {
                return _um;
            }
            set
            {
                Set(ref _um, value);
            }
        }
        #endregion

        /// <summary>
        /// Filled by SetParentId from the manufacture plan's parent plan, or with the line's own id
        /// when there is no plan.
        /// </summary>
        [DbField(FieldFlags.Required | FieldFlags.AllowNull)]
        public int? ParentId
        {
            get;
            set;
        }

        /// <summary>
        /// Status Zlecenia
        /// </summary>
        [DbField()]
        public WorkOrderState WorkOrderState
        {
            // Copied from the work order when WorkOrder is assigned and again in OnBeforeSave.
            // Because of that copy, Load(IItem, state) can filter on it without joining the order.
            get;
            set;
        }
        /// <summary>
        /// Status pozycji Zlecenia
        /// </summary>
        [DbField()]
        public LineState LineState
        {
            get;
            internal set;
        }

        /// <summary>
        /// Data realizacji
        /// </summary>
        #region System.Nullable`1[System.DateTime] RequiredDate
        [DbField(FieldFlags.AllowNull)]
        public DateTime? RequiredDate
        {
            get
            {
                return _requiredDate;
            }
            set
            {
                Set(ref _requiredDate, value);
            }
        }
        #endregion

        public decimal ToDoQty
        {
            get
            {
                // Clamped at zero so over-completion never gives a negative remainder. For
                // example, PlanQty 10 and CompletedQty 12 give 0.
                return Math.Max(0, PlanQty - CompletedQty);
            }
        }

        /// <summary>
        /// Zlecenie produkcyjne
        /// </summary>
        #region Lorvirix.Manufacture.Business.WorkOrder WorkOrder
        [DbForeignKey("WorkOrderId"), XmlIgnore()]
        public WorkOrder WorkOrder
        {
            get
            {
                // Fetched by WorkOrderId on first read and cached until Clear or until a new order
                // is assigned.
                return _workOrder ?? (_workOrder = DbObject<WorkOrder>.GetOrCreate(this.WorkOrderId));
            }
            set
            {
                // When Set reports a change, the id is synced. For a non-null order, the state and
                // required date are also copied from it. A null order resets the id to ZeroId and
                // leaves the state and date unchanged.
                if (Set(ref _workOrder, value, null))
                {
                    this.WorkOrderId = _workOrder == null ? DbObject<WorkOrder>.ZeroId : _workOrder.Id;
                    if (_workOrder != null)
                    {
                        this.WorkOrderState = _workOrder.WorkOrderState;
                        RequiredDate = _workOrder.RequiredDate;
                    }
                    OnPropertyChanged("WorkOrder");
                }
            }
        }
        #endregion

        /// <summary>
        /// Operacja nadrzędna
        /// </summary>
        #region Lorvirix.Manufacture.Business.WorkOrderLine Parent
        public WorkOrderLine Parent
        {
            get
            {
                return _parentLine ?? (_parentLine = DbObject<WorkOrderLine>.GetOrCreate(this.ParentId));
            }
            set
            {
                if (Set(ref _parentLine, value, "Parent"))
                {
                    // Clearing the parent stores DbObject.NullId, whereas the other references
                    // reset to ZeroId. This matches the nullable ParentId.
                    this.ParentId = _parentLine == null ? DbObject.NullId : _parentLine.Id;
                }
            }
        }
        #endregion

        /// <summary>
        /// Produkt do wytworzenia
        /// </summary>
        #region Lorvirix.Manufacture.Business.Item Item
        public Item Item
        {
            get
            {
                return this._item ?? (this._item = DbObject<Item>.GetOrCreate(this.ItemId));
            }
            set
            {
                // Assigning an item also copies its name and unit through UpdateItemProduct, which
                // may replace SourceBOM with the product's default BOM.
                if (Set(ref _item, value))
                {
                    this.ItemId = _item == null ? DbObject.ZeroId : _item.Id;
                    if (_item != null)
                        UpdateItemProduct(this.Item.Name, this.Item.Um);
                }
            }
        }
        #endregion

        /// <summary>
        /// Produkt do wytworzenia
        /// </summary>
        #region Lorvirix.Manufacture.Business.Product Product
        public Product Product
        {
            get
            {
                // Read through the same ItemId as Item, so Item and Product refer to one record id
                // and setting either one overwrites ItemId. The two keep separate caches.
                return this._product ?? (this._product = Worm.DbObject<Product>.GetOrCreate(this.ItemId));
            }
            set
            {
                if (this.Set(ref this._product, value))
                {
                    this.ItemId = _product == null ? DbObject.ZeroId : _product.Id;
                    if (_product != null)
                        UpdateItemProduct(_product.Name, _product.Um);
                }
            }
        }
        #endregion

        /// <summary>
        /// Copies the name and unit. SourceBOM is replaced by the product's default BOM only while
        /// the line has no own BOM yet (BOM id zero) or its BOM is of type WorkOrderBOM.
        /// </summary>
        private void UpdateItemProduct(string description, string um)
        {
            this.Description = description;
            this.Um = um;            
            if (this.BOM.Id == ZeroId || this.BOM.Type == BOMType.WorkOrderBOM)
                this.SourceBOM = this.Product.DefaultBOM;
        }

        /// <summary>
        /// Bom
        /// </summary>
        #region Lorvirix.Manufacture.Business.WorkOrderBOM BOM
        public WorkOrderBOM BOM
        {
            get
            {
                // Loaded by BOMId and cached. OnAfterSave clears this cache so the BOM assigned
                // during Save is read again.
                return this._bom ?? (this._bom = DbObject<WorkOrderBOM>.GetOrCreate(this.BOMId));
            }
            set
            {
                if (this.Set(ref this._bom, value))
                {
                    this.BOMId = this._bom == null ? DbObject.ZeroId : this._bom.Id;
                }
            }
        }
        #endregion

        /// <summary>
        /// Struktura produktu (źródło)
        /// </summary>
        #region Lorvirix.Manufacture.Business.BOM SourceBOM
        public BOM SourceBOM
        {
            get
            {
                // Loaded by SourceBOMId and cached. Load(BOM) presets this cache for the lines it
                // returns.
                return this._sourceBom ?? (this._sourceBom = DbObject<BOM>.GetOrCreate(this.SourceBOMId));
            }
            set
            {
                if (this.Set(ref this._sourceBom, value))
                {
                    this.SourceBOMId = this._sourceBom == null ? DbObject.ZeroId : this._sourceBom.Id;
                }
            }
        }
        #endregion

        public decimal EstimatedCost
        {
            // Costs only the remaining quantity, clamped at zero. For example, PlanQty 8 with
            // CompletedQty 3 asks the line's BOM for the cost of 5, and over-completion asks for
            // 0.
            get  {return BOM.GetEstimatedCost((PlanQty - CompletedQty) > 0? (PlanQty - CompletedQty) : 0);}
        }
        public decimal SourceEstimatedCost
        {
            // Uses the same remaining-quantity rule as EstimatedCost, but prices it on the source
            // BOM instead of the line's copy.
            get { return SourceBOM.GetEstimatedCost((PlanQty - CompletedQty) > 0 ? (PlanQty - CompletedQty) : 0); }
        }
        /// <summary>
        /// Returns a fresh unexecuted command on each read. Labors loads its own cached set
        /// separately.
        /// </summary>
        public IDbObjectCommand<WorkOrderLabor> LaborsCommand
        {
            get
            {
                return WorkOrderLabor.Select(this);
            }
        }

        public IDbObjectCommand<RoutingLine> RoutingLinesCommand
        {
            get
            {
                return RoutingLine.Select(this);
            }
        }
        /// <summary>
        /// Operacje marszruty
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.RoutingLine] RoutingLines
        public DbSet<RoutingLine> RoutingLines
        {
            get
            {
                // Executed once through RoutingLinesCommand and cached. SetLineQuantity rescales
                // these lines together with the BOM lines.
                return this._routingLines ?? (this._routingLines = this.RoutingLinesCommand.Load());
            }
        }
        #endregion

        public bool IsPlaned
        {
            get
            {
                // A line counts as planned as soon as it has at least one schedule entry.
                return Schedules.Any();
            }
        }
        public DateTime? StartDate
        {
            get
            {
                // Earliest start over all schedule entries, or null when the line has none.
                return IsPlaned == true ? Schedules.Min(s => s.StartDate) : default(DateTime?);
            }
        }
        public DateTime? FinishDate
        {
            get
            {
                // Latest finish over all schedule entries, or null when the line has none.
                return IsPlaned == true ? Schedules.Max(s => s.FinishDate) : default(DateTime?);
            }
        }

        public string WorkOrderShortcut
        {
            get
            {
                // Reading this loads the work order through the WorkOrder property if it is not
                // cached yet.
                return WorkOrder.Shortcut;
            }
        }

        public string WorkOrderName
        {
            get
            {
                return WorkOrder.Name;
            }
        }

        /// <summary>
        /// Rozliczenia składników i produktów
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.WorkOrderIssue] Issues
        [XmlIgnore()]
        public DbSet<WorkOrderIssue> Issues
        {
            get
            {
                // Loaded through LoadOrEmptyIfNew and cached. OnAfterSave stamps unlinked issues
                // with this line's ids, and their presence blocks deletion.
                return this._issues ?? (this._issues = this.LoadOrEmptyIfNew<WorkOrderIssue>(WorkOrderIssue.Select(this)));
            }
        }
        #endregion

        /// <summary>
        /// Operacje płacowe
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.WorkOrderLabor] Labors
        [XmlIgnore()]
        public DbSet<WorkOrderLabor> Labors
        {
            get
            {
                // OnAfterSave stamps every labor with the work order and line ids and saves the
                // set.
                return this._labors ?? (this._labors = this.LoadOrEmptyIfNew<WorkOrderLabor>(WorkOrderLabor.Select(this)));
            }
        }
        #endregion

        #region DbSet`1[Lorvirix.Manufacture.Business.WorkOrderService] Services
        public DbSet<WorkOrderService> Services
        {
            get
            {
                // Save writes this line's id into every service after the base save, so services
                // added to a new line are linked once it has an id.
                return this._services ?? (this._services = this.LoadOrEmptyIfNew<WorkOrderService>(WorkOrderService.Select(this)));
            }
        }
        #endregion

        public DbSet<BOMLineRes> Reservations
        {
            get
            {
                // Selected by the line's BOM, not by the line itself. Save assigns each
                // reservation to this line, then deletes them for closed or canceled orders and
                // saves them otherwise.
                return this._reservations ?? (this._reservations = this.LoadOrEmptyIfNew<BOMLineRes>(BOMLineRes.Select(this.BOM)));
            }
        }

        /// <summary>
        /// Plan produkcji
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.Manufacture] Manufactures
        [XmlIgnore()]
        public DbSet<Manufacture> Manufactures
        {
            get
            {
                return _manufactures ?? (_manufactures = LoadOrEmptyIfNew(Lorvirix.Manufacture.Business.Manufacture.Select(this)));
            }
        }
        #endregion

        /// <summary>
        /// Pierwszy wpis Planu Produkcji
        /// </summary>
        #region Lorvirix.Manufacture.Business.Manufacture Manufacture
        public Manufacture Manufacture
        {
            get
            {
                // The first manufacture plan entry, or a new unsaved Manufacture when there is
                // none, so this never returns null.
                return _manufacture ?? (_manufacture = Manufactures.Any() ? Manufactures.FirstOrDefault() : new Manufacture());
            }
        }
        #endregion

        public DbSet<EmployeeLabor> EmployeeLabors
        {
            get
            {
                // Derived from Labors and cached once built. If Labors were null it would stay
                // null and be retried on the next read.
                if (_employeeLabors == null && Labors != null)
                {
                    _employeeLabors = EmployeeLabor.Load(Labors);
                }
                return _employeeLabors;
            }
        }
        /// <summary>
        /// Zamówienia składników i produktów
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.Purchase] Purchases
        [XmlIgnore()]
        public DbSet<Purchase> Purchases
        {
            get
            {
                return _purchases ?? (_purchases = LoadOrEmptyIfNew(Lorvirix.Manufacture.Business.Purchase.Select(this)));
            }
        }
        #endregion

        /// <summary>
        /// Linie zestawienia materiałów
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.BOMLine] BomLines
        [XmlIgnore()]
        public DbSet<BOMLine> BomLines
        {
            get
            {
                // Built once from the BOM's issue-type lines. Each line gets its store and
                // document type set before it is added, and SetLineQuantity rescales this set.
                if (this._bomLines == null)
                {
                    _bomLines = new DbSet<BOMLine>();
                    foreach (var bomLine in BOMLine.Load(this.BOM, BOMLineType.IssueLine))
                    {
                        bomLine.SetStore();
                        bomLine.SetDocumentType();
                        _bomLines.Add(bomLine);
                    }
                }
                return _bomLines;
            }
        }
        #endregion

        /// <summary>
        /// Drzewo (wszystkie) pozycji zestawienia materiałów
        /// </summary>
        public DbSet<BOMLine> TreeBomLines
        {
            get
            {
                if (_treeBomLines == null)
                {
                    _treeBomLines = new DbSet<BOMLine>();
                    _treeBomLines = BOM.GetLinesTree(true, true);
                    // The work order type is found by matching its WorkOrderName to this line's
                    // work order name. It supplies the stores for the issue lines below.
                    var workOrderType = DbObject<WorkOrderType>.GetOrCreate(wot => wot.WorkOrderName == WorkOrderName);
                    foreach (var bl in _treeBomLines.Where(bl => bl.IsIssueLine))
                    {
                        // Lines marked Input take the type's OutputStore; other issue lines take
                        // its InputStore.
                        bl.Store = bl.Input ? workOrderType.OutputStore : workOrderType.InputStore;
                        bl.IssueQty = WorkOrderIssue.GetTotalIssue(this.Id, bl.Id, bl.ItemId);
                        // Remaining quantity is clamped at zero. Quantity 10 with 4 issued gives
                        // 6; with 12 issued it gives 0.
                        bl.ToIssueQty = bl.Quantity - bl.IssueQty > 0 ? bl.Quantity - bl.IssueQty : 0;
                        bl.WorkOrderLineId = this.Id;
                        if (bl.Input)
                        {
                            // An input line pushes its remaining quantity down to its child input
                            // lines in proportion, recursively.
                            UpdateSubLevels(_treeBomLines, bl);
                        }
                    }
                }
                return _treeBomLines;
            }
        }
        /// <summary>
        /// Children are lines whose ParentId equals the parent's LineNr, only Input lines,
        /// excluding the parent itself. Each child's ToIssueQty is the parent's remaining fraction
        /// times the child quantity. Example: parent Quantity 10, ToIssueQty 6, child Quantity 20
        /// gives 6*20/10 = 12, which then feeds that child's own children. A parent quantity of
        /// zero gives 0.
        /// </summary>
        private void UpdateSubLevels(IList<BOMLine> treeLines, BOMLine bomLine)
        {
            foreach (var tl in treeLines.Where(tl => tl.ParentId == bomLine.LineNr && tl.Input && tl.Id != bomLine.Id))
            {
                tl.ToIssueQty = bomLine.Quantity > 0 ? bomLine.ToIssueQty * tl.Quantity / bomLine.Quantity : 0;
                UpdateSubLevels(treeLines, tl);
            }
        }
        /// <summary>
        /// Linia zamówienia sprzedaży
        /// </summary>
        #region Lorvirix.Manufacture.Business.SalesOrderLine SalesOrderLine
        public SalesOrderLine SalesOrderLine
        {
            get
            {
                // Falls back to a new SalesOrderLine when no link exists, so callers get an object
                // rather than null.
                return this._salesOrderLine ?? (this._salesOrderLine = SalesOrderLink.GetSalesOrderLineByWorkOrderLineId(this.Id) ?? new SalesOrderLine());
            }
        }
        #endregion

        /// <summary>
        /// Linia zamówienia sprzedaży
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.SalesOrderLine] SalesOrderLines
        public DbSet<SalesOrderLine> SalesOrderLines
        {
            get
            {
                return this._salesorderLines ?? (this._salesorderLines = SalesOrderLink.GetSalesOrderLinesByWorkOrderLineId(this.Id));
            }
        }
        #endregion

        /// <summary>
        /// Pozycje harmonogramu produkcji
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.Schedules.Schedule] Schedules
        [XmlIgnore()]
        public DbSet<Lorvirix.Manufacture.Business.Schedules.Schedule> Schedules
        {
            get
            {
                // Loaded once and cached. IsPlaned, StartDate and FinishDate all read from this
                // set, and entries here block deletion.
                return this._schedules ?? (this._schedules = this.LoadOrEmptyIfNew<Lorvirix.Manufacture.Business.Schedules.Schedule>(Lorvirix.Manufacture.Business.Schedules.Schedule.Select(this)));
            }
        }
        #endregion

        public decimal ComponentsValue
        {
            get
            {
                // Sums the cost of input issues only. Output issues are summed separately in
                // ProductsValue.
                return Issues.Where(issue => issue.Input).Sum(issue => issue.Cost);
            }
        }
        public decimal ProductsValue
        {
            get
            {
                return Issues.Where(issue => issue.Output).Sum(issue => issue.Cost);
            }
        }

        public decimal LaborValue
        {
            get
            {                
                // Each labor contributes its setup, base, fixed and variable cost. For example, 5
                // + 20 + 3 + 2 adds 30.
                return Labors.Sum(issue => issue.SetupCost + issue.Cost + issue.FixedCost + issue.VariableCost);
            }
        }


        /// <summary>
        /// Lista załączników
        /// </summary>
        #region DbSet`1[Worm.Attachments.Attachment] Attachments
        public DbSet<Worm.Attachments.Attachment> Attachments
        {
            get
            {
                return this._attachments ?? (this._attachments = Worm.Attachments.Attachment.Load(this));
            }
        }
        #endregion

        /// <summary>
        /// Czy element posiada załączniki
        /// </summary>
        public bool HasAttachments
        {
            get
            {
                // Runs only an existence query, cached separately from Attachments, so checking
                // does not load the attachment list itself.
                return (this._hasAttachments ?? (this._hasAttachments = Attachment.Select(this).Any())).Value;
            }
        }

        /// <summary>
        /// Definicja operacji płacowych proesowych
        /// </summary>
        #region Lorvirix.Manufacture.Business.ProcessLaborWorkerFactory ProcessLaborWorker
        public ProcessLaborWorkerFactory ProcessLaborWorker 
        {
            get 
            { 
                return _processLaborWorker ?? (_processLaborWorker = new ProcessLaborWorkerFactory(this));

            }
        }
        #endregion

        /// <summary>
        /// Definicja operacji płacowych maszynowych
        /// </summary>
        #region Lorvirix.Manufacture.Business.MachineLaborWorkerFactory MachineLaborWorker
        public MachineLaborWorkerFactory MachineLaborWorker
        {
            get { return _machineLaborWorker ?? (_machineLaborWorker = new MachineLaborWorkerFactory(this)); }
        }
        #endregion

        /// <summary>
        /// Definicja operacji płacowych stanowiskowych
        /// </summary>
        #region Lorvirix.Manufacture.Business.WorkCenterLaborWorkerFactory WorkCenterLaborWorker
        public WorkCenterLaborWorkerFactory WorkCenterLaborWorker 
        {
            get { return _workCenterLaborWorker ?? (_workCenterLaborWorker = new WorkCenterLaborWorkerFactory(this)); }
        }
        #endregion

        /// <summary>
        /// Definicja operacji harmonogramu produkcji
        /// </summary>
        #region Lorvirix.Manufacture.Business.ScheduleWorkerFactory ScheduleWorker
        public ScheduleWorkerFactory ScheduleWorker
        {
            get { return _scheduleWorker ?? (_scheduleWorker = new ScheduleWorkerFactory(this)); }
        }
        #endregion

        /// <summary>
        /// Lista opakowań
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.Package] Packages
        public DbSet<Package> Packages
        {
            get
            {
                // Not reset by Clear; ClearPackageCache is the only reset for this cache.
                return this._packages ?? (this._packages = Package.Load(this));
            }
        }
        #endregion

        /// <summary>
        /// Lista numerów seryjnych
        /// </summary>
        #region DbSet`1[Lorvirix.Manufacture.Business.Serial] Serials
        public DbSet<Serial> Serials
        {
            get
            {
                // Serials are matched by DocumentLineId equal to this line's id. Like packages,
                // this cache is not reset by Clear.
                return this._serials ?? (this._serials = DbObject<Serial>.Where(s => s.DocumentLineId == this.Id).Load());
            }
        }
        #endregion
        #endregion

        #region Overridden methods
        /// <summary>
        /// Drops the cached related objects and sets so that the next read reloads them. Package
        /// and serial caches are kept.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _attachments = null;
            _hasAttachments = null;
            _bom = null;
            _sourceBom = null;
            _issues = null;
            _item = null;
            _labors = null;
            _manufactures = null;
            _purchases = null;
            _workOrder = null;
            _bomLines = null;
            _parentLine = null;
            _routingLines = null;
            _treeBomLines = null;
            _salesOrderLine = null;
            _salesorderLines = null;
            _employeeLabors = null;
            _manufacture = null;
            this._services = null;
            _reservations = null;
            _schedules = null;
            _workCenterLaborWorker = null;
            _machineLaborWorker = null;
            _processLaborWorker = null;
            _scheduleWorker = null;
        }

        protected override void OnBeforeSave(Result result)
        {
           
            // Temporary objects skip all checks below.
            if (IsTemp)
                return;
            
            if (WorkOrderId == DbObject.ZeroId)
                result.AddError("Brak wybranego Zlecenia Produkcyjnego!");
            else
            {
                // State and required date are copied from the work order again on each save, so
                // changes made on the order reach the line.
                WorkOrderState = WorkOrder.WorkOrderState;
                RequiredDate = WorkOrder.RequiredDate;
            }
            if (PlanQty <= 0)
                result.AddError("Brak podanej ilości zleconej!");

            if (ItemId == DbObject.ZeroId)
                result.AddError("Brak wybranego Indeksu produkcyjnego!");

            if (SourceBOMId == DbObject.ZeroId)
                result.AddError("Brak wybranej Struktury źródłowej dla pozycji Zlecenia " + Item.Shortcut + "!");

            // A mismatch with the plan total is only a warning. For example, PlanQty 10 against
            // plans of 4 and 5 warns, but the save is not blocked.
            if (Manufactures.Any())
                if (PlanQty != Manufactures.Sum(mrp => mrp.PlanQty))
                    result.AddWarning("Ilość Zlecona jest inna niż ilość w Planie Produkcji!");
        }

        public override Result BeginEdit()
        {
            // The line's edit starts first, then each manufacture plan's edit, with the results
            // accumulated. If any step fails, the line's edit is ended again.
            Result result = base.BeginEdit();
            if (result == null || result.Succeed)
                foreach (Manufacture manufacture in Manufactures)
                    result += manufacture.BeginEdit();
            if (result?.Fail == true)
                EndEdit();
            return result;
        }
        public override Result EndEdit()
        {
            // Ends the line's edit first and then each manufacture plan's edit, in the same order
            // as BeginEdit.
            Result result = base.EndEdit();
            if (result == null || result.Succeed)
                foreach (Manufacture manufacture in Manufactures)
                    result += manufacture.EndEdit();
            return result;
        }

        /// <summary>
        /// Odświeżenie pozycji zlecenia produkcyjnego
        /// </summary>
        public override Result Reload(bool bypassCache)
        {
            // Clears both temporary flags before reloading, so OnBeforeSave validates the reloaded
            // line normally again.
            this.IsTemp = this.IsTempNew = false;
            return base.Reload(bypassCache);
        }

        public override Result Save()
        {
            // Validation errors are collected first. QuickSave then runs with _isTempSave set, so
            // OnAfterSave does nothing during this first write, which happens before the BOM copy.
            Result result = this.Validate();
            this._isTempSave = true;
            result.Append(this.QuickSave());
            this._isTempSave = false;

            // With this setting on, a plan quantity below the source BOM batch size is raised to
            // it; for example, PlanQty 3 with BatchSize 5 becomes 5. Larger quantities are left as
            // they are.
            if (ManufactureModule.Settings.WorkOrderLineRoundtoBatchSize)
            {
                if (PlanQty < SourceBOM.BatchSize)
                    PlanQty = SourceBOM.BatchSize;
            }

            // Only a line with no own BOM gets a copy of the source BOM sized to PlanQty. The copy
            // is re-read by id before it is assigned to BOM.
            if (result.Succeed && this.BOM.Id == ZeroId)
            {
                var copyBOMResult = BOMBase<BOM>.CopyBOMToWorkOrderLineBOM(this, this.SourceBOM, PlanQty);
                if (copyBOMResult.Succeed)
                {
                    var workOrderLineBOM = copyBOMResult.Data as WorkOrderBOM;
                    if (workOrderLineBOM != null)
                        this.BOM = DbObject<WorkOrderBOM>.Get(workOrderLineBOM.Id);
                }
                result.Append(copyBOMResult);
            }
            if (result.Succeed)
            {
                // This is the full save, whose OnAfterSave rescales or links BOM lines and updates
                // issues, labors and the item.
                result += base.Save();
                if (result.Succeed && Services.Any())
                {
                    Services.ForEach(s => s.WorkOrderLineId = this.Id);
                    result.Append(Services.Save());
                }

                if (result.Succeed && Reservations.Any())
                {
                    Reservations.ForEach(r => r.WorkOrderLine = this);
                    // Reservations of closed or canceled orders are deleted instead of saved.
                    if (this.WorkOrderState == WorkOrderState.Closed || this.WorkOrderState == WorkOrderState.Canceled)
                        result.Append(Reservations.Delete());
                    else
                        result.Append(Reservations.Save());
                }
            }
            return result;
        }
        public Result UpdateBOMLines()
        {
            var result = new Result();
            // Only BOM lines not yet linked to any work order line get this line's id. Lines that
            // are already linked are left alone.
            foreach (var bomLine in BOM.Lines.Where(bomLine => !bomLine.WorkOrderLineId.HasValue))
            {
                bomLine.WorkOrderLineId = this.Id;
                result += bomLine.Save();
            }
            return result;
        }
        /// <summary>
        /// Przypisuje Id pozycji nadrzędnej o ile ma ona właściwe dane
        /// </summary>
        /// <param name="manufacture">Plan produkcji</param>
        public void SetParentId(Manufacture manufacture)
        {
            // With a plan, the parent is the work order line of the plan's parent plan, or NullId
            // when the plan has no parent. With no plan, the line becomes its own parent.
            if (manufacture != null)
            {
                this.ParentId = manufacture.ManufactureParentId.HasValue ? manufacture.ManufactureParent.WorkOrderLineId : DbObject.NullId;
            }
            else
            {
                this.ParentId = this.Id;
            }
        }
        public void SetParentId()
        {
            // Without any plan the ParentId is left unchanged. With plans but none matching this
            // line and item, FirstOrDefault gives null and the overload sets the line as its own
            // parent.
            if (!Manufactures.Any())
                return;
            var manufacture = Manufactures.FirstOrDefault(mrp => mrp.WorkOrderLineId == this.Id && mrp.ItemId == ItemId);
            SetParentId(manufacture);
        }

        protected override void OnAfterSave(Result result)
        {
            // Skipped for the QuickSave inside Save; the follow-up work runs only after the full
            // save.
            if (_isTempSave)
                return;
            // Cache dropped so that the BOM assigned in Save is read back by BOMId.
            this._bom = null;
            // For a work-order BOM, a plan quantity different from the batch size triggers
            // SetLineQuantity, which calls Save again. On that second pass the batch size equals
            // PlanQty, so the branch falls through to UpdateBOMLines.
            if (result.Succeed && this.BOM != null && this.BOMId != DbObject.ZeroId && this.BOM.Type == BOMType.WorkOrderBOM)
                if (this.PlanQty != this.BOM.BatchSize)
                    result += SetLineQuantity(this.PlanQty);
                else
                    result += UpdateBOMLines();
            if (result.Succeed && Issues != null)
            {
                // Only issues not yet linked to this line get the work order and line ids.
                foreach (var issue in Issues.Where(iss => iss.WorkOrderLineId != this.Id))
                {
                    issue.WorkOrderId = WorkOrderId;
                    issue.WorkOrderLineId = this.Id;
                    result += this.Issues.Save();
                }
            }
            if (result.Succeed && Labors != null)
            {
                Labors.ForEach(labor =>
                {
                    labor.WorkOrderId = WorkOrderId;
                    labor.WorkOrderLineId = Id;
                });
                result.Append(Labors.Save());
            }
            // The item cache is dropped and the item is fetched again by id before SetWorkOrderQty
            // is called on it.
            this._item = null;
            Item item = DbObject<Item>.Get(this.ItemId);
            if (item != null)
                result.Append(item.SetWorkOrderQty());

            // With this setting on, a manufacture plan is created for a line that has none. Lines
            // built from a plan by CreateLine(WorkOrder, Manufacture) already carry one.
            if (result.Succeed && ManufactureModule.Settings.AddWorkOrderLineToManufacture)
            {
                if (!Manufactures.Any())
                {
                    result.Append(Lorvirix.Manufacture.Business.Manufacture.CreateManufacture(this));
                }
            }
            base.OnAfterSave(result);
        }
        protected override void OnBeforeDelete(Result result)
        {
            // Issues, labors, schedule entries and reservations each add an error that blocks
            // deletion.
            if (Issues.Any())
                result.AddError("Pozycja Zlecenia posiada rozliczenia składników!");
            if (Labors.Any())
                result.AddError("Pozycja Zlecenia posiada realizacje procesów marszruty!");
            if (this.Schedules.Any())
                result.AddError("Pozycja Zlecenia istnieje w harmonogramie produkcji!");
            if (this.Reservations.Any())
                result.AddError("Pozycja Zlecenia posiada założone rezerwacje!");

            // Manufacture plans and purchases are passed to WorkOrder.DeleteManufactures, and its
            // result is appended.
            result.Append(WorkOrder.DeleteManufactures(this.Manufactures, this.Purchases));
        }

        protected override void OnAfterDelete(Result result)
        {
            // After the base delete, the line's own BOM is deleted, the item's work-order quantity
            // is updated and sales order links to this line's id are cleared.
            base.OnAfterDelete(result);
            result.Append(this.BOM.Delete());
            Item item = DbObject<Item>.Get(this.ItemId);
            if (item != null)
                result.Append(item.SetWorkOrderQty());
            SalesOrderLink.ClearWorkOrderLineLinks(this.Id);
        }

        public Result SetLineQuantity(decimal planQty)
        {
            var result = new Result();
            if (planQty > 0)
            {
                // Every line is scaled against the current BOM batch size before that size is
                // changed. With BatchSize 10, a line quantity of 4 and a new planQty of 25, the
                // line becomes 25*4/10 = 10.
                foreach (var bomLines in BomLines)
                {
                    SetBomLineQty(bomLines, planQty, result);
                }
                foreach (var routingLines in RoutingLines)
                {
                    SetBomLineQty(routingLines, planQty, result);
                }

            }
            // The BOM then takes the new batch size. PlanQty is set and saved through Save, which
            // makes OnAfterSave see matching values.
            if (result.Succeed)
            {
                this.BOM.BatchSize = planQty;
                result += BOM.Save();
            }
            if (result.Succeed)
            {
                PlanQty = planQty;
                result += Save();
            }
            if (result.Succeed)
            {
                // The message reports the item, the work order and the new quantity with two
                // decimals.
                result.AddInfo($"Zmieniono ilość indeksu {Item.Shortcut} na Zleceniu {WorkOrder.Shortcut} na {PlanQty:n2}");
                DbObject<WorkOrder>.Adapter.OnObjectChanged(OperationType.Update, WorkOrder); // powiadamia listę wszystkich otwartych okien by zaktualizowali funkcję .CanExecute
            }

            return result;
        }

        private void SetBomLineQty<T>(T line, decimal planQty, Result result) where T : LineBase<T>, new()
        {
            // Proportional scaling by BOM.BatchSize, which must still hold the old, non-zero batch
            // size when this runs.
            decimal qty = planQty * line.Quantity / BOM.BatchSize;
            line.Quantity = qty;
            result.Append(line.Save());
        }


        /// <summary>
        /// Tworzy pozycję Zlecenia Produkcyjnego
        /// </summary>
        /// <param name="workOrder">Zlecenie produkcyjne</param>
        /// <param name="item">Indeks</param>
        /// <param name="bom">Struktura źródłowa</param>
        public static Result CreateLine(WorkOrder workOrder, Item item, BOM bom, decimal planQty)
        {
            var result = new Result();
            // Initializer order matters. WorkOrder copies the state and date, Item copies the name
            // and unit and may set SourceBOM from the product default, and the explicit SourceBOM
            // assigned last then overrides it.
            var line = new WorkOrderLine
            {
                WorkOrder = workOrder,
                Item = item,
                PlanQty = planQty,
                SourceBOM = bom
            };
            result.Append(line.Save());
            // Result.Data carries the new line only on success.
            if (result.Succeed)
                result.Data = line;
            return result;
        }
        /// <summary>
        /// Tworzy pozycję Zlecenia Produkcyjnego
        /// </summary>
        /// <param name="workOrder">Zlecenie produkcyjne</param>
        /// <param name="itemId">Id indeksu</param>
        /// <param name="bom">Struktura źródłowa</param>
        public static Result CreateLine(WorkOrder workOrder, int itemId, BOM bom)
        {
            Item item = DbObject<Item>.GetOrCreate(itemId);
            // The planned quantity defaults to the BOM's batch size.
            return CreateLine(workOrder, item, bom, bom.BatchSize);
        }
        /// <summary>
        /// Tworzy pozycję Zlecenia Produkcyjnego
        /// </summary>
        /// <param name="workOrderId">Id Zlecenia produkcyjnego</param>
        /// <param name="itemId">Id indeksu</param>
        /// <param name="bomId">Id Struktury</param>
        /// <param name="planQty">Ilość planowana</param>
        public static Result CreateLine(int workOrderId, int itemId, int bomId, decimal planQty)
        {
            Item item = DbObject<Item>.GetOrCreate(itemId);
            WorkOrder workOrder = DbObject<WorkOrder>.GetOrCreate(workOrderId);
            BOM bom = DbObject<BOM>.Get(bomId);
            return CreateLine(workOrder, item, bom, planQty);
        }
        /// <summary>
        /// Tworzy pozycję Zlecenia Produkcyjnego. Struktura zostanie pobrana z indeksu (pobiera strukturę oznaczoną jako domyślna lub pierwszą z listy).
        /// </summary>
        /// <param name="workOrderId">Id Zlecenia produkcyjnego</param>
        /// <param name="itemId">Id indeksu</param>
        /// <param name="planQty">Ilość planowana</param>
        public static Result CreateLine(int workOrderId, int itemId, decimal planQty)
        {
            Item item = DbObject<Item>.GetOrCreate(itemId);
            WorkOrder workOrder = DbObject<WorkOrder>.GetOrCreate(workOrderId);
            // Falls back to the item's first BOM when there is no default or the default is new.
            // If the item has no BOMs, the default is passed on as it is.
            BOM bom = item.DefaultBOM;
            if(bom == null || bom.IsNew)
            {
                if(item.BOMs.Any()) bom = item.BOMs.FirstOrDefault();
            }            
            return CreateLine(workOrder, item, bom, planQty);
        }

        public static Result CreateLine(WorkOrder workOrder, Manufacture manufacture)
        {
            var result = new Result();
            // ItemId is set directly rather than through Item, so the description and unit come
            // from the plan and no default BOM is picked automatically.
            var line = new WorkOrderLine
            {
                WorkOrder = workOrder,
                ItemId = manufacture.ItemId,
                PlanQty = manufacture.PlanQty,
                Um = manufacture.Um,
                Description = manufacture.Description,
            };

            // The source BOM is taken from the plan only when the plan has a saved BOM.
            if (manufacture.BOM != null && manufacture.BOM.Id != ZeroId)
                line.SourceBOMId = manufacture.BomId;

            // The plan is added before saving, so SetParentId, OnBeforeSave's quantity check and
            // OnAfterSave's plan creation all see it.
            line.Manufactures.Add(manufacture);
            line.SetParentId(manufacture);
            result.Append(line.Save());
            if (result.Succeed)
                result.Data = line;
            return result;
        }

        public static IEnumerable<WorkOrderLine> GetUncomplitedLines(IEnumerable<WorkOrder> workOrders)
        {
            // Loads every line of the given orders and then filters in memory to lines whose
            // CompletedQty is below PlanQty.
            return DbObject<WorkOrderLine>.WhereIn(line => line.WorkOrderId, workOrders.Select(wo => wo.Id)).Load().Where(line => line.CompletedQty < line.PlanQty);
        }

        public void ClearPackageCache()
        {
            _packages = null;
        }

        public IEnumerable<IDbObject> GetRelated()
        {
            // The related objects reported for this line are its manufacture plans.
            return Manufactures;
        }

        #endregion

        #region Static entry points

        internal static DbSet<WorkOrderLine> Load(int itemId, DateTime startDate, DateTime endDate)
        {
            // Two queries: first the ids of work orders created within the inclusive date range,
            // then the lines of those orders for the given item.
            List<int> workOrderIds = DbObject<WorkOrder>.Where(wo => wo.CreatedDate >= startDate && wo.CreatedDate <= endDate).GetVector<int>("Id");
            return DbObject<WorkOrderLine>.WhereIn(wol => wol.WorkOrderId, workOrderIds).Where(wol => wol.ItemId == itemId).Load();
        }
        public static DbSet<WorkOrderLine> Load(IItem item, WorkOrderState? state = null)
        {
            var dbobj = DbObject<WorkOrderLine>.Where(wol => wol.ItemId == item.Id);
            // The optional state filter uses the WorkOrderState copied onto each line.
            if (state.HasValue)
                dbobj = dbobj.Where(wol => wol.WorkOrderState == state.Value);
            return dbobj.Load();
        }
        public static IDbObjectCommand<WorkOrderLine> Select(WorkOrder workOrder)
        {
            // Each loaded line gets the given work order as its cached reference, so reading
            // WorkOrder needs no lookup.
            return DbObject<WorkOrderLine>.Where(wol => wol.WorkOrderId == workOrder.Id).OnLoad(wol => wol._workOrder = workOrder);
        }
        public static DbSet<WorkOrderLine> Load(WorkOrder workOrder)
        {
            return Select(workOrder).Load();
        }
        public static DbSet<WorkOrderLine> Load(BOM bom)
        {
            // Lines are matched by source BOM, and each one gets that BOM preset as its cached
            // SourceBOM.
            return DbObject<WorkOrderLine>.Where(w => w.SourceBOMId == bom.Id).OnLoad(wol => wol._sourceBom = bom).Load();
        }
        #endregion

        #region Operators

        public override String ToString()
        {
            // Builds the text from the work order and item shortcuts, loading both if they are not
            // cached.
            return WorkOrder.Shortcut + " " + Item.Shortcut;
        }
        #endregion
    }
    #endregion
}
