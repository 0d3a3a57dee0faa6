/*
 * Models a production work order and everything hanging off it: its state, dates and costs, its
 * lines, its BOM lines, its issue records, its labor, and its links to plan entries, sales orders,
 * purchases and schedules. Related data is loaded on first access and kept in private fields until
 * Clear or ClearBackfields drops it. State changes go through methods that set the state and then
 * call Save. Save cascades to the lines, the BOM tree, the plan entries and the services. Static
 * methods build orders from plan entries, number them, create lines and links, and run the issue
 * flow: validate BOM lines, create issue records, generate store documents, link them, then reload
 * and try to close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Hydra.Core;
using Hydra.Enova;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Authentication;
using Worm.Ui;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Work order persisted to the WorkOrder table. It acts as the unit document that owns lines,
    /// issues, labors and schedules. Its related sets are lazy caches, so data read once stays as
    /// loaded until Clear, ClearBackfields or a targeted reset of one field.
    /// </summary>
    [Serializable]
    [Permission(1010)]
    [DbTable("WorkOrder")]
    [XmlInclude(typeof(WorkOrderLine))]
    public class WorkOrder : MRPUnitDocument<WorkOrder>, ILabor, IRelatable
    {
        /// <summary>
        /// Blank name and series, monthly numeration and the plain WorkOrder form. WorkOrderType
        /// stays unresolved until Name is set, because its getter looks the type up by Name.
        /// </summary>
        public WorkOrder()
        {
            Name = Series = string.Empty;
            Interval = DocumentNumeration.Monthly;
            WorkOrderForm = WorkOrderForm.WorkOrder;
        }

        /// <summary>
        /// Copies the name and form from the type; the series falls back to the type's Symbol when
        /// DocumentSeries is empty. The dates come from the plan entry. The state goes through the
        /// property setter, so the matching custom state is resolved too. No shortcut is generated
        /// and nothing is saved; CreateWorkOrder does both afterwards.
        /// </summary>
        public WorkOrder(WorkOrderType workOrderType, Lorvirix.Manufacture.Business.Manufacture manufacture,
            WorkOrderState state)
        {
            Name = workOrderType.WorkOrderName;
            Series = !String.IsNullOrEmpty(workOrderType.DocumentSeries)
                ? workOrderType.DocumentSeries
                : workOrderType.Symbol;
            WorkOrderForm = workOrderType.WorkOrderForm;

            StartDate = manufacture.StartDate;
            EndDate = manufacture.FinishDate;
            RequiredDate = manufacture.RequiredDate;
            WorkOrderState = state;
        }

        #region Core

        /// <summary>
        /// Backing field written by two setters. The WorkOrderCustomState setter writes it directly
        /// rather than through the WorkOrderState property, which keeps the two setters from
        /// calling each other without end.
        /// </summary>
        private WorkOrderState _workOrderState;

        private WorkOrderForm _workOrderForm;

        private WorkOrderType _workOrderType;

        private WorkOrderLine _workOrderLine;

        private WorkOrderCustomState _workOrderCustomState;

        /// <summary>
        /// Status dokumentu.
        /// </summary>
        [DbField("WorkOrderState", FieldFlags.ReadOnly)]
        public WorkOrderState WorkOrderState
        {
            get => _workOrderState;
            // After storing the value, this assigns the custom state found for it. When that
            // lookup returns an object, its setter overwrites the field with the custom state's
            // BaseState and stores its Id. When it returns null, the custom id becomes NullId. The
            // notifications are raised here as well because the state name and the custom state
            // both derive from this value.
            set
            {
                _workOrderState = value;
                WorkOrderCustomState = WorkOrderCustomState.Get(_workOrderState);
                OnPropertyChanged(nameof(WorkOrderState));
                OnPropertyChanged(nameof(WorkOrderStateName));
                OnPropertyChanged(nameof(WorkOrderCustomState));
            }
        }

        /// <summary>Niestandardowy status zlecenia</summary>
        [DbField(FieldFlags.System)]
        public int? WorkOrderCustomStateId { get; set; }

        /// <summary>
        /// Formularz dokumentu.
        /// </summary>
        [DbField]
        public WorkOrderForm WorkOrderForm
        {
            get => _workOrderForm;
            set
            {
                _workOrderForm = value;
                OnPropertyChanged(nameof(WorkOrderForm));
            }
        }

        /// <summary>
        /// For a temp-new document this returns both form names joined by a quote-comma-quote
        /// sequence, giving "WorkOrder','InWorkOrder". Otherwise it returns only the current form's
        /// name; the G format yields the enum member name.
        /// </summary>
        public string AllowedForms
        {
            get => IsTempNew
                ? string.Format("{0:G}','{1:G}", WorkOrderForm.WorkOrder, WorkOrderForm.InWorkOrder)
                : WorkOrderForm.ToString("G");
        }

        /// <summary>
        /// Data wymagana
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public DateTime? RequiredDate { get; set; }

        /// <summary>
        /// Data rozpoczęcia.
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// Data zakończenia.
        /// </summary>
        [DbField(FieldFlags.Nullable)]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Id dokumentu nadrzędnego.
        /// </summary>
        [DbField(FieldFlags.System)]
        public int? ParentId { get; set; }

        /// <summary>
        /// Całkowity koszt składników obliczony na podstawie rozliczonych składników wejściowych.
        /// </summary>
        [DbField(20, 4)]
        public decimal ComponentsCost { get; set; }

        /// <summary>
        /// Całkowity koszt robocizny pracowników obliczony na podstawie zaksięgowanej robocizny.
        /// </summary>
        [DbField(20, 4)]
        public decimal EmployeesTimeCost { get; set; }

        [DbField(20, 4)]
        public decimal FixedCost { get; set; }

        [DbField(20, 4)]
        public decimal VariableCost { get; set; }

        /// <summary>
        /// Typ dokumentu Zlecenia Produkcyjnego.
        /// </summary>
        [DbForeignKey("Name", "WorkOrderName")]
        public WorkOrderType WorkOrderType
        {
            // Resolved on first read as the type whose WorkOrderName equals Name, then cached
            // until Clear. It is null when no type matches.
            get => _workOrderType ??
                   (_workOrderType = DbObject<WorkOrderType>.Get(type => type.WorkOrderName == Name));
            // A null type is stored and nothing else changes. Reassigning the type already named
            // by Name, while a Shortcut exists, also changes nothing, so the order is not
            // renumbered. Any other type copies its name, form and series, drops the BomLines
            // cache and generates a fresh shortcut.
            set
            {
                _workOrderType = value;
                if (_workOrderType == null)
                    return;

                if (_workOrderType.WorkOrderName.Equals(Name) && !string.IsNullOrEmpty(Shortcut))
                    return;

                Name = _workOrderType.WorkOrderName;
                WorkOrderForm = _workOrderType.WorkOrderForm;
                Series = !string.IsNullOrEmpty(_workOrderType.DocumentSeries)
                    ? _workOrderType.DocumentSeries
                    : _workOrderType.Symbol;
                _bomlines = null;
                GenerateShortcut();

                // A temp document is written through base.Save, which skips this class's Save
                // override: no line cascade and no flipping of temp flags. A temp-new document is
                // then flagged temp again.
                if (IsTemp)
                    base.Save();
                if (IsTempNew)
                    IsTemp = true;
            }
        }

        /// <summary>
        /// First existing line, or a new unsaved line when there is none. The value is cached, so
        /// lines added later do not change it until Clear.
        /// </summary>
        public WorkOrderLine WorkOrderLine => _workOrderLine ?? (_workOrderLine =
                                                   Lines.FirstOrDefault() ?? new WorkOrderLine());

        /// <summary>
        /// Nazwa formularza dokumentu.
        /// </summary>
        public string WorkOrderFormName => WorkOrderForm.GetDescription();

        /// <summary>
        /// The getter reads by WorkOrderCustomStateId on every access rather than returning the
        /// field. The setter keeps the id and the base state in step with the given object.
        /// </summary>
        public WorkOrderCustomState WorkOrderCustomState
        {
            get => DbObject<WorkOrderCustomState>.Get(WorkOrderCustomStateId);
            set
            {
                _workOrderCustomState = value;
                if (_workOrderCustomState != null)
                {
                    WorkOrderCustomStateId = _workOrderCustomState.Id;
                    _workOrderState = _workOrderCustomState.BaseState;
                }
                else
                {
                    WorkOrderCustomStateId = DbObject.NullId;
                }

                OnPropertyChanged(nameof(WorkOrderState));
                OnPropertyChanged(nameof(WorkOrderStateName));
                OnPropertyChanged(nameof(WorkOrderCustomState));
            }
        }

        /// <summary>
        /// A custom state's own name takes precedence over the description of the built-in state.
        /// </summary>
        public string WorkOrderStateName => WorkOrderCustomState != null
            ? WorkOrderCustomState.Name
            : WorkOrderState.GetDescription();

        #endregion

        #region WorkOrderTree

        private WorkOrder _parent;
        private DbSet<WorkOrder> _children;

        /// <summary>
        /// Loaded by ParentId on first read. The setter keeps ParentId in step, and stores NullId
        /// when the parent is cleared.
        /// </summary>
        public WorkOrder ParentWorkOrder
        {
            get => _parent ?? (_parent = DbObject<WorkOrder>.Get(ParentId));
            set
            {
                _parent = value;
                ParentId = _parent?.Id ?? DbObject.NullId;
            }
        }

        /// <summary>
        /// Loaded once through LoadChildren, which also points each child's cached parent at this
        /// instance.
        /// </summary>
        public DbSet<WorkOrder> Children => _children ?? (_children = LoadChildren());

        #endregion

        /// <summary>
        /// The fields below are caches for lazy properties; null means not yet loaded. Clear resets
        /// all of them, and ClearBackfields resets those for Lines, BomTreeLines and BomLines.
        /// </summary>
        private DbSet<EmployeeLabor> _employeeLabors;

        private Contractor _contractor;

        private SalesOrderLine _salesOrderLine;

        private DbSet<SalesOrderLine> _salesOrderLines;

        private SalesOrder _salesOrderDocument;

        private DbSet<WorkOrderLine> _lines;

        private DbSet<WorkOrderIssue> _issues;

        private DbSet<WorkOrderService> _services;

        private DbSet<BOMLineRes> _reservations;

        private DbSet<WorkOrderLabor> _labors;

        private DbSet<Lorvirix.Manufacture.Business.Manufacture> _manufactures;

        private Lorvirix.Manufacture.Business.Manufacture _manufacture;

        private DbSet<Purchase> _purchases;

        private DbSet<Lorvirix.Manufacture.Business.Schedules.Schedule> _schedules;

        private DbSet<BOMLine> _bomTreeLines;

        private DbSet<BOMLine> _bomlines;

        private DbSet<RoutingLine> _routingLines;

        private DbSet<TimeSheet> _timeSheets;

        private DbSet<EmployeeTimeSheet> _employeeTimeSheets;

        private ProcessLaborWorkerFactory _processLaborWorker;

        private MachineLaborWorkerFactory _machineLaborWorker;

        private WorkCenterLaborWorkerFactory _workCenterLaborWorker;

        private ScheduleWorkerFactory _scheduleWorker;

        /// <summary>
        /// Szacowany koszt materiałów
        /// </summary>
        public decimal EstimatedCost
        {
            // Sum of each line's estimated material cost; zero for an order without lines.
            get
            {
                if (Lines.Any() == false)
                    return decimal.Zero;

                return Lines.Sum(l => l.EstimatedCost);
            }
        }

        /// <summary>
        /// Szacowany koszt materiałów wg ceny źródłowej
        /// </summary>
        public decimal SourceEstimatedCost
        {
            get
            {
                if (Lines.Any() == false)
                    return decimal.Zero;

                return Lines.Sum(l => l.SourceEstimatedCost);
            }
        }

        /// <summary>
        /// Wartość komponentów
        /// </summary>
        public decimal ComponentsValue
        {
            // Recomputed on every read over the cached Issues, using only issues flagged as input.
            // ProductsValue does the same for output issues.
            get { return Issues.Where(issue => issue.Input).Sum(issue => issue.IssueValue); }
        }

        /// <summary>
        /// Wartość produktów
        /// </summary>
        public decimal ProductsValue
        {
            get { return Issues.Where(issue => issue.Output).Sum(issue => issue.IssueValue); }
        }

        /// <summary>
        /// Each labor adds setup, run, fixed and variable cost. For example, 10 + 50 + 5 + 2 gives
        /// 67 for one labor.
        /// </summary>
        public decimal LaborValue
        {
            get
            {
                if (Labors.Any() == false)
                    return decimal.Zero;

                return Labors.Sum(issue => issue.SetupCost + issue.Cost + issue.FixedCost + issue.VariableCost);
            }
        }

        /// <summary>
        /// Same total as LaborValue, but the run cost is taken from the employees' booked labor
        /// instead of the labor's own Cost.
        /// </summary>
        public decimal EmployeesLaborValue
        {
            get
            {
                if (Labors.Any() == false)
                    return decimal.Zero;

                return Labors.Sum(issue =>
                    issue.SetupCost + issue.EmployeeLaborsLaborCost + issue.FixedCost + issue.VariableCost);
            }
        }

        /// <summary>
        /// Built once from the labors loaded through Labors; later changes to Labors are not
        /// reflected until Clear.
        /// </summary>
        public DbSet<EmployeeLabor> EmployeeLabors
        {
            get
            {
                if (_employeeLabors == null && Labors != null)
                    _employeeLabors = EmployeeLabor.Load(Labors);

                return _employeeLabors;
            }
        }

        /// <summary>
        /// SalesOrderDocument falls back to a new SalesOrder, and its missing Contractor falls back
        /// to a new empty one, so this never yields null. The result is cached, so a sales order
        /// linked later is not seen until Clear.
        /// </summary>
        public Contractor Contractor =>
            _contractor ??
            (_contractor =
                (Contractor)(SalesOrderDocument.Contractor ??
                             new Hydra.Enova.Contractor()));

        /// <summary>
        /// Sales order data is found through SalesOrderLink records keyed by this order's Id.
        /// </summary>
        public SalesOrderLine SalesOrderLine => _salesOrderLine ??
                                                (_salesOrderLine = SalesOrderLink.GetSalesOrderLineByWorkOrderId(Id));

        public DbSet<SalesOrderLine> SalesOrderLines =>
            _salesOrderLines ?? (_salesOrderLines = SalesOrderLink.GetSalesOrderLinesByWorkOrderId(Id));

        public SalesOrder SalesOrderDocument =>
            _salesOrderDocument ??
            (_salesOrderDocument = SalesOrderLink.GetSalesOrderByWorkOrderId(Id) ?? new SalesOrder());

        /// <summary>
        /// Lines, Issues, Services, Reservations, Labors and Schedules each run their query once
        /// through LoadOrEmptyIfNew and keep the set. Objects added to these sets stay in memory
        /// only until the set is saved or the cache is cleared.
        /// </summary>
        public DbSet<WorkOrderLine> Lines => this._lines ?? (this._lines = this.LoadOrEmptyIfNew(WorkOrderLine.Select(this)));

        [XmlIgnore]
        public DbSet<WorkOrderIssue> Issues => this._issues ?? (this._issues = this.LoadOrEmptyIfNew(WorkOrderIssue.Select(this)));

        public DbSet<WorkOrderService> Services => this._services ?? (this._services = this.LoadOrEmptyIfNew(WorkOrderService.Select(this)));

        public DbSet<BOMLineRes> Reservations => this._reservations ?? (this._reservations = this.LoadOrEmptyIfNew(BOMLineRes.Select(this)));

        [XmlIgnore]
        public DbSet<WorkOrderLabor> Labors => this._labors ?? (this._labors = this.LoadOrEmptyIfNew(this.LaborsCommand));

        /// <summary>
        /// Rebuilt on every access from the ids of the current Lines. RoutingLines caches the
        /// loaded result of the first build.
        /// </summary>
        public IDbObjectCommand<RoutingLine> RoutingLinesCommand =>
            DbObject<RoutingLine>.WhereIn(rl => rl.WorkOrderLineId, Lines.Select(l => (int?) l.Id).Cast<int?>());

        [XmlIgnore]
        public DbSet<Lorvirix.Manufacture.Business.Manufacture> Manufactures => _manufactures
                                                                               ?? (_manufactures =
                                                                                   Lorvirix.Manufacture.Business.Manufacture
                                                                                       .Load(this));

        /// <summary>
        /// First plan entry linked to this order, or a new empty one when there is none.
        /// NextSubWorkOrderNumber counts that entry's child entries.
        /// </summary>
        public Lorvirix.Manufacture.Business.Manufacture Manufacture => _manufacture ??
                                                                       (_manufacture = Manufactures.Any()
                                                                           ? Manufactures.FirstOrDefault()
                                                                           : new Lorvirix.Manufacture.Business.Manufacture());

        [XmlIgnore]
        public DbSet<Purchase> Purchases => _purchases ?? (_purchases = Purchase.Load(this));

        /// <summary>
        /// Pozycje harmonogramu produkcji dodane na podstawie tego zlecenia produkcyjnego
        /// </summary>
        [XmlIgnore]
        public DbSet<Schedule> Schedules =>
            _schedules ?? (_schedules = this.LoadOrEmptyIfNew(Schedule.Select(this)));

        /// <summary>
        /// BomTreeLines and BomLines are both derived from Lines, so the three are dropped together
        /// and rebuilt on next access. The notifications let bound views read them again.
        /// </summary>
        public void ClearBackfields()
        {
            _lines = null;
            _bomTreeLines = null;
            _bomlines = null;

            OnPropertyChanged(nameof(Lines));
            OnPropertyChanged(nameof(BomTreeLines));
            OnPropertyChanged(nameof(BomLines));
        }

        /// <summary>
        /// Without lines this returns an empty set and runs no query. Otherwise it loads every BOM
        /// line belonging to any BOM used by the lines, as one WhereIn on BOMId, and caches the
        /// result.
        /// </summary>
        public DbSet<BOMLine> BomTreeLines => _bomTreeLines ?? (_bomTreeLines = !Lines.Any()
                                                  ? new DbSet<BOMLine>()
                                                  : DbObject<BOMLine>
                                                      .WhereIn(bomline => bomline.BOMId,
                                                          Lines.Select(line => line.BOMId)).Load());

        /// <summary>
        /// Concatenation of each line's own BomLines, built once. The WorkOrderType setter,
        /// CloseWorkOrder and ClearBackfields null the cache so it is rebuilt.
        /// </summary>
        public DbSet<BOMLine> BomLines
        {
            get
            {
                if (_bomlines == null)
                {
                    _bomlines = new DbSet<BOMLine>();
                    foreach (var l in Lines)
                    {
                        _bomlines.AddRange(l.BomLines);
                    }
                }

                return _bomlines;
            }
        }

        public IDbObjectCommand<WorkOrderLabor> LaborsCommand => WorkOrderLabor.Select(this);

        public DbSet<RoutingLine> RoutingLines =>
            _routingLines ?? (_routingLines = RoutingLinesCommand.Load());

        public DbSet<TimeSheet> TimeSheets => _timeSheets ?? (_timeSheets = TimeSheet.Load(this));

        /// <summary>
        /// Flattened once from the employee sheets of every loaded TimeSheet.
        /// </summary>
        public DbSet<EmployeeTimeSheet> EmployeeTimeSheets
        {
            get
            {
                if (_employeeTimeSheets != null)
                    return _employeeTimeSheets;
                
                _employeeTimeSheets = new DbSet<EmployeeTimeSheet>();
                foreach (var tsheet in TimeSheets)
                {
                    _employeeTimeSheets.AddRange(tsheet.EmployeeTimeSheets);
                }

                return _employeeTimeSheets;
            }
        }

        /// <summary>
        /// Wszystkie składnki wejściowe zostały rozliczone.
        /// </summary>
        public bool IssueInputs => BomLines.Where(bomLine => bomLine.Input).All(bomLine => bomLine.IssueQty >= bomLine.Quantity);

        /// <summary>
        /// Wszystkie produkty wyjściowe zostały rozliczone.
        /// </summary>
        public bool IssueOutputs =>
            BomLines.Where(bomLine => bomLine.Output).All(bomLine => bomLine.IssueQty >= bomLine.Quantity);

        /// <summary>
        /// The worker factories are created on first use with this order and kept until Clear.
        /// </summary>
        public ProcessLaborWorkerFactory ProcessLaborWorker =>
            _processLaborWorker ?? (_processLaborWorker = new ProcessLaborWorkerFactory(this));

        public MachineLaborWorkerFactory MachineLaborWorker =>
            _machineLaborWorker ?? (_machineLaborWorker = new MachineLaborWorkerFactory(this));

        public WorkCenterLaborWorkerFactory WorkCenterLaborWorker =>
            _workCenterLaborWorker ?? (_workCenterLaborWorker = new WorkCenterLaborWorkerFactory(this));

        public ScheduleWorkerFactory ScheduleWorker =>
            _scheduleWorker ?? (_scheduleWorker = new ScheduleWorkerFactory(this));

        /// <summary>
        /// One more than the number of child plan entries already turned into work orders. Two such
        /// children give 3.
        /// </summary>
        private int NextSubWorkOrderNumber =>
            Manufacture.ChildManufactures.Count(m => m.IsWorkOrder) + 1;

        /// <summary>
        /// Maps the sub-order number to a letter starting at 'a'; number 3 gives 'c'.
        /// </summary>
        private char NextSubWorkOrderLetter => (char) ('a' + NextSubWorkOrderNumber - 1);

        #region Save

        /// <summary>
        /// Persists the order, then cascades to the lines, the BOM tree, the plan entries and the
        /// services. All child results are merged into the returned Result.
        /// </summary>
        public override Result Save()
        {
            // A temp document is marked temp-new and turned non-temp before saving, so base.Save
            // and OnBeforeSave treat it as a real save with full validation. If the save fails,
            // the temp flag is restored.
            if (IsTemp)
                IsTempNew = true;
            IsTemp = false;

            SetDefaultUnit();

            var result = base.Save();
            if (result.Fail && IsTempNew)
                IsTemp = true;

            // After a successful save, each line receives this order's id, state, required date
            // and unit before it is saved. This is what keeps lines in step with header edits.
            if (result.Succeed)
            {
                if (Lines != null)
                {
                    foreach (var line in Lines)
                    {
                        line.WorkOrderId = Id;
                        line.WorkOrderState = WorkOrderState;
                        line.RequiredDate = RequiredDate;
                        line.UnitId = UnitId;
                        result.Append(line.Save());
                    }

                    // Items of all lines are loaded in one query and each recomputes its
                    // work-order quantity, which reflects the lines just saved.
                    foreach (var item in Item.WhereIn(i => i.Id, Lines.Select(l => l.ItemId)).Load())
                    {
                        item.SetWorkOrderQty();
                    }
                }

                // The BOM tree is persisted only when the module setting asks for it.
                if (BomTreeLines != null && ManufactureModule.Settings.SaveWorkOrderBomTreeLines)
                    result.Append(BomTreeLines.Save());

                if (Manufactures.Any())
                {
                    // Only plan entries whose dates differ from the order's start and end are
                    // rewritten, so unchanged entries are not saved again.
                    var planeToUpdate = Manufactures.Where(mrp => mrp.StartDate != StartDate || mrp.FinishDate != EndDate);

                    foreach (var mrp in planeToUpdate)
                    {
                        mrp.StartDate = StartDate;
                        mrp.FinishDate = EndDate;
                        result.Append(mrp.Save());
                    }
                }

                // Services are stamped with the order id and saved only if nothing before them
                // failed.
                if (result.Succeed && Services.Any())
                {
                    Services.ForEach(s => s.WorkOrderId = Id);
                    result.Append(Services.Save());
                }
            }

            return result;
        }

        /// <summary>
        /// Begins editing on the header, then on every line when the header succeeded. Any failure
        /// calls EndEdit so that the header and the lines already started leave edit mode.
        /// </summary>
        public override Result BeginEdit()
        {
            Result result = base.BeginEdit();
            
            if (result == null || result.Succeed)
            {
                foreach (var line in Lines)
                {
                    result += line.BeginEdit();
                }
            }

            if (result?.Fail == true)
                EndEdit();

            return result;
        }

        /// <summary>
        /// Ends editing on the header, then on every line when the header succeeded.
        /// </summary>
        public override Result EndEdit()
        {
            Result result = base.EndEdit();
            
            if (result == null || result.Succeed)
            {
                foreach (var line in Lines)
                {
                    result += line.EndEdit();
                }
            }

            return result;
        }

        /// <summary>
        /// Clears both temp flags before the base reload, so a reloaded order is treated as stored.
        /// </summary>
        public override Result Reload(bool bypassCache)
        {
            IsTemp = IsTempNew = false;
            return base.Reload(bypassCache);
        }

        #endregion

        #region WorkOrderIssue

        /// <summary>
        /// Aktualizacja wartości rozliczenia WO
        /// </summary>
        public Result SetWorkOrderIssueCost()
        {
            var result = new Result();
            foreach (WorkOrderIssue woIssue in Issues)
            {
                var itemShortcut = woIssue.Item.Shortcut;
                // The issue cost becomes the net value summed over the store document lines linked
                // to the issue. The save message reports quantity and value with two decimals.
                woIssue.Cost = Convert.ToDecimal(woIssue.StoreDocumentLines.Sum(hml => hml.NetValue));
                var saveResult = woIssue.Save();
                if (saveResult.Succeed)
                {
                    saveResult.AddInfo("Zaktualizowano koszt rozliczenia pozycji " + itemShortcut +
                                       " w ilości " +
                                       woIssue.IssueQty.ToString("n2") + " do " + woIssue.IssueValue.ToString("n2"));
                }

                result.Append(saveResult);
            }

            return result;
        }

        #endregion

        #region WorkOrderState

        /// <summary>
        /// A closed order is refused with a warning. Any other state, including canceled or
        /// finished, is moved to Released and saved.
        /// </summary>
        public Result ReleaseWorkOrder()
        {
            var result = new Result();
            if (WorkOrderState != WorkOrderState.Closed)
            {
                WorkOrderState = WorkOrderState.Released;

                result = Save();
                if (result.Succeed)
                {
                    result.AddInfo("Uruchomiono Zlecenie Produkcyjne " + Shortcut);
                }
            }
            else
            {
                result.AddWarning("Nie można uruchomić zamkniętego Zlecenia Produkcyjnego " + Shortcut);
            }

            return result;
        }

        /// <summary>
        /// With auto-cancel enabled, child work orders are canceled first, and recursively, since
        /// each child runs this same method. Otherwise any child work order not yet canceled
        /// produces an error that stops the cancel.
        /// </summary>
        public Result CancelWorkOrder()
        {
            var result = new Result();
            if (ManufactureModule.Settings.AutoCancelSubWorkOrders)
                result += CancelSubWorkOrders();
            else
                result.Append(CheckCancelWorkOrderSubManufactures());

            if (result.Succeed)
            {
                WorkOrderState = WorkOrderState.Canceled;
                // The returned result is replaced by the save result, so child messages gathered
                // above are not returned on this path. OnBeforeSave may still refuse the cancel
                // when store documents exist, and it resets the in-memory state when it does.
                result = Save();

                if (result.Succeed)
                {
                    result.AddInfo("Anulowano Zlecenie Produkcyjne " + Shortcut);
                }
            }

            return result;
        }

        /// <summary>
        /// Moves to Finished and saves with no precondition.
        /// </summary>
        public Result FinishWorkOrder()
        {
            WorkOrderState = WorkOrderState.Finished;

            var result = Save();

            if (result.Succeed)
            {
                result.AddInfo("Zakończono Zlecenie Produkcyjne " + Shortcut);
            }

            return result;
        }

        /// <summary>
        /// Unlike CloseWorkOrder, this closes even when some lines are not complete; incomplete
        /// lines only add a warning before the save result. Nulling _lines forces fresh line
        /// quantities to be read.
        /// </summary>
        public Result TryCloseWorkOrder()
        {
            var result = new Result();
            _lines = null;
            if (!Lines.All(line => line.CompletedQty >= line.PlanQty))
            {
                result.AddWarning("Zlecenie " + Shortcut + " posiada nierozliczone pozycje!");
            }

            WorkOrderState = WorkOrderState.Closed;

            var saveResult = Save();

            if (saveResult.Succeed)
            {
                saveResult.AddInfo("Zamknięto Zlecenie Produkcyjne " + Shortcut);
            }

            result += saveResult;
            return result;
        }

        /// <summary>
        /// Attempts to close after issuing. A type flagged DontCloseAfterCompleted returns an empty
        /// result and keeps its state.
        /// </summary>
        public Result CloseWorkOrder()
        {
            var result = new Result();

            if (WorkOrderType.DontCloseAfterCompleted)
                return result;

            // The BomLines cache is dropped so the issued quantities recorded by the latest issue
            // are read.
            _bomlines = null;
            // With WorkOrderIssueCloseNotIssueInput set, only output lines must be fully issued;
            // otherwise every BOM line must be. A BOM with no such lines passes, because All on an
            // empty sequence is true.
            if ((ManufactureModule.Settings.WorkOrderIssueCloseNotIssueInput
                    ? BomLines.Where(line => line.Output).All(line => line.IssueQty >= line.Quantity)
                    : BomLines.All(line => line.IssueQty >= line.Quantity)) == false)
            {
                result.AddWarning("Nie można zamknąć Zlecenia Produkcyjnego " + Shortcut +
                                  Environment.NewLine + "Zlecenie posiada nierozliczone pozycje!");
                return result;
            }

            WorkOrderState = WorkOrderState.Closed;

            var saveResult = Save();

            if (saveResult.Succeed)
            {
                saveResult.AddInfo("Zamknięto Zlecenie Produkcyjne " + Shortcut);
            }

            result += saveResult;
            return result;
        }

        #endregion

        /// <summary>
        /// Expands phantom BOM tree lines into the order's BOM. A phantom is skipped when a work
        /// order line already has it as ParentId, so repeated calls do not expand it twice.
        /// </summary>
        public Result ExpandPhantomLines()
        {
            var result = new Result();

            foreach (var bomLine in BomTreeLines.Where(bl => bl.IsPhantomLine).Select(bomLine =>
                new
                {
                    bomLine,
                    subPhantoms = Lines.Where(bl => bl.ParentId == bomLine.Id)
                }).Where(a => !a.subPhantoms.Any()).Select(a => a.bomLine))
            {
                result.Append(BOM.AddPhantomLinesToWorkOrderBOM(bomLine.BaseBom, bomLine));
            }

            return result;
        }

        /// <summary>
        /// True when any stored order has this shortcut.
        /// </summary>
        public static bool Exists(string shortcut)
        {
            return Get(wo => wo.Shortcut == shortcut) != null;
        }

        /// <summary>
        /// True when another stored order, with a different Id, already uses this order's shortcut.
        /// OnBeforeSave relies on this for uniqueness.
        /// </summary>
        public static bool ExistsWorkOrder(WorkOrder workOrder)
        {
            return Where(wo => wo.Shortcut == workOrder.Shortcut && wo.Id != workOrder.Id)
                       .Load().Count > 0;
        }

        /// <summary>
        /// Drops every cached related object and worker factory, so the next access to any lazy
        /// property queries again.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            _salesOrderLine = null;
            _salesOrderLines = null;
            _lines = null;
            _issues = null;
            _labors = null;
            _manufactures = null;
            _purchases = null;
            _workOrderType = null;
            _bomlines = null;
            _parent = null;
            _contractor = null;
            _parent = null;
            _salesOrderDocument = null;
            _schedules = null;
            _employeeLabors = null;
            _bomTreeLines = null;
            _manufacture = null;
            _workOrderLine = null;
            _timeSheets = null;
            _employeeTimeSheets = null;
            _services = null;
            _reservations = null;
            _scheduleWorker = null;
            _machineLaborWorker = null;
            _processLaborWorker = null;
            _workCenterLaborWorker = null;
        }


        /// <summary>
        /// Validation before persisting. A temp document skips it entirely. EndDate stamping runs
        /// even when errors were added.
        /// </summary>
        protected override void OnBeforeSave(Result result)
        {
            if (IsTemp)
                return;

            // A shortcut is required and must not be used by another order.
            if (string.IsNullOrEmpty(Shortcut))
                result.AddError("Brak podanego numeru Zlecenia Produkcyjnego!");
            else if (ExistsWorkOrder(this))
                result.AddError("Zlecenie Produkcyjne o numerze " + Shortcut + " już istnieje!");

            // Without a licence, creating a new order is refused once more than 30 orders are
            // stored.
            if (IsNew && ManufactureModule.Licence == null && WorkOrder.All().Count() > 30)
                result.AddError("Przekroczono dozwoloną ilość Zleceń Produkcyjnych dla wersji demonstracyjnej!");

            // Compares against the stored copy. Moving into Canceled is refused, and the in-memory
            // state put back, when any issue's store document is no longer new. With no issues, or
            // no stored copy, the cancel goes ahead.
            var oldState = Get(Id);
            if (oldState != null && oldState.WorkOrderState != WorkOrderState.Canceled &&
                WorkOrderState == WorkOrderState.Canceled)
            {
                if (!Issues.All(
                    iss => iss.HMDocument.StoreDocument.IsNew))
                {
                    result.AddError("Nie można anulować zlecenia, do którego wystawiono dokumenty magazynowe");
                    WorkOrderState = oldState.WorkOrderState;
                }
            }

            SetEndDate();
        }

        /// <summary>
        /// Stamps the database time as EndDate only when none is set and the state is Canceled or
        /// Closed; an existing EndDate is kept.
        /// </summary>
        private void SetEndDate()
        {
            if (EndDate == null && endedWorkorderStates.Contains(WorkOrderState))
                EndDate = Factory.DbNow;
        }

        /// <summary>
        /// Cancels every child plan entry that is a work order with a non-zero WorkOrderId, across
        /// all of this order's plan entries. The results are summed into one Result.
        /// </summary>
        public Result CancelSubWorkOrders()
        {
            var result = new Result();
            return Manufactures.SelectMany(manufacture => manufacture.ChildManufactures.Where(child =>
                child.IsWorkOrder && child.WorkOrderId != DbObject.ZeroId)).Aggregate(result,
                (current, child) => current + child.WorkOrder.CancelWorkOrder());
        }

        /// <summary>
        /// Same traversal as CancelSubWorkOrders, but deletes each child work order.
        /// </summary>
        public Result DeleteSubWorkOrders()
        {
            var result = new Result();
            return Manufactures.SelectMany(manufacture => manufacture.ChildManufactures.Where(child =>
                child.IsWorkOrder && child.WorkOrderId != DbObject.ZeroId)).Aggregate(result,
                (current, child) => current + child.WorkOrder.Delete());
        }

        /// <summary>
        /// Adds a general error for each plan entry with child work orders, followed by one error
        /// per child naming the order that must be deleted first.
        /// </summary>
        Result CheckDeleteWorkOrderSubManufactures()
        {
            var result = new Result();
            
            foreach (var manufacture in Manufactures.Where(manufacture => manufacture.ChildManufactures.Any() && manufacture.ChildManufactures.Any(child =>
                child.WorkOrderId != DbObject.ZeroId && child.IsWorkOrder)))
            {
                result.AddError("Zlecenie " + Shortcut + " posiada wygenerowane Zlecenia na półprodukty!");
                foreach (var manufactureChild in manufacture.ChildManufactures.Where(child =>
                    child.WorkOrderId != DbObject.ZeroId && child.IsWorkOrder))
                {
                    result.AddError("Najpierw należy usunąć Zlecenie " + manufactureChild.WorkOrder.Shortcut);
                }
            }
            return result;
        }

        /// <summary>
        /// Reports only child work orders not yet canceled, so a cancel can proceed once all
        /// children are canceled.
        /// </summary>
        Result CheckCancelWorkOrderSubManufactures()
        {
            var result = new Result();
            foreach (var manufacture in Manufactures.Where(manufacture => manufacture.ChildManufactures.Any() && manufacture.ChildManufactures.Any(child =>
                child.WorkOrderId != DbObject.ZeroId && child.IsWorkOrder)))
            {
                foreach (var manufactureChild in manufacture.ChildManufactures.Where(child =>
                    child.WorkOrderId != DbObject.ZeroId && child.IsWorkOrder).Where(child => child.WorkOrder.WorkOrderState != WorkOrderState.Canceled))
                {
                    result.AddError("Najpierw należy anulować Zlecenie " + manufactureChild.WorkOrder.Shortcut);
                }
            }
            return result;
        }

        /// <summary>
        /// Refuses deletion for Released, Finished or Closed orders and for orders with child work
        /// orders, issues, labors or schedule entries. Plan entries and purchases are handled only
        /// when none of these checks failed.
        /// </summary>
        protected override void OnBeforeDelete(Result result)
        {
            switch (WorkOrderState)
            {
                case WorkOrderState.Released:
                case WorkOrderState.Finished:
                case WorkOrderState.Closed:
                    result.AddError("Zlecenie " + Shortcut + " posiada status " + WorkOrderState.GetDescription() + "!");
                    break;
            }

            result.Append(CheckDeleteWorkOrderSubManufactures());

            if (Issues.Any())
                result.AddError("Zlecenie " + Shortcut + " posiada rozliczenia składników!");
            if (Labors.Any())
                result.AddError("Zlecenie " + Shortcut + " posiada realizacje procesów marszruty!");

            if (Schedules.Any())
                result.AddError("Zlecenie " + Shortcut + " istnieje w harmonogramie produkcji!");

            if (result.Succeed)
                result.Append(DeleteManufactures(Manufactures, Purchases));
        }

        /// <summary>
        /// After the row is deleted, the lines, the generic links and the sales order links of this
        /// Id are removed.
        /// </summary>
        protected override void OnAfterDelete(Result result)
        {
            base.OnAfterDelete(result);
            Lines.Delete();
            Link.ClearLinks(BusinessObject.WorkOrder, Id);
            SalesOrderLink.ClearWorkOrderLinks(Id);
        }

        /// <summary>
        /// With DeleteWorkOrderWithManufacture set, the plan entries and purchases are deleted.
        /// Otherwise each is detached: its work order references are cleared, IsWorkOrder is set to
        /// false and it is saved, so it can later be turned into a work order again.
        /// </summary>
        public static Result DeleteManufactures(DbSet<Lorvirix.Manufacture.Business.Manufacture> manufactures,
            DbSet<Purchase> purchases)
        {
            var result = new Result();
            if (ManufactureModule.Settings.DeleteWorkOrderWithManufacture)
            {
                result.Append(manufactures.Delete());
                result.Append(purchases.Delete());
            }
            else
            {
                foreach (var m in manufactures)
                {
                    m.WorkOrder = null;
                    m.WorkOrderLine = null;
                    m.IsWorkOrder = false;
                    result.Append(m.Save());
                }

                foreach (var p in purchases)
                {
                    p.WorkOrder = null;
                    p.WorkOrderLine = null;
                    p.IsWorkOrder = false;
                    result.Append(p.Save());
                }
            }

            return result;
        }

        /// <summary>
        /// Creates and saves the line by id. On success it is appended to the cached Lines so it
        /// shows up without reloading.
        /// </summary>
        public Result AddLine(Item item, decimal qty)
        {
            var result = WorkOrderLine.CreateLine(Id, item.Id, qty);
            if (result.Succeed)
            {
                Lines.Add(result.Data as WorkOrderLine);
            }

            return result;
        }

        /// <summary>
        /// Each plan entry creates its own purchases. The purchases cache is then dropped so the
        /// next read sees them; ClearPurchase does the same after removing them.
        /// </summary>
        public Result CreatePurchase()
        {
            Result result = new Result();
            foreach (var manufacture in Manufactures)
                result.Append(manufacture.CreatePurchase());
            _purchases = null;
            return result;
        }

        public Result ClearPurchase()
        {
            Result result = new Result();
            foreach (var manufacture in Manufactures)
                result.Append(manufacture.ClearPurchase());
            _purchases = null;
            return result;
        }

        /// <summary>
        /// Interval and SeriesNr are set before formatting, because TypeHelper.Format reads the
        /// template's values from this object.
        /// </summary>
        public string GenerateShortcut()
        {
            var template = WorkOrderType.Template;
            Interval = WorkOrderType.Numeration;
            SeriesNr = GetNextNumber();
            Shortcut = TypeHelper.Format(this, template);

            return Shortcut;
        }

        /// <summary>
        /// Next series number for orders with the same Name. For yearly, monthly or daily
        /// numeration, only orders created in the same year, month or day as this one are counted;
        /// the period runs from its first moment up to but not including the next period. Other
        /// numeration values add no period condition.
        /// </summary>
        public int GetNextNumber()
        {
            DateTime periodStart;
            DateTime periodEnd;
            var docs = Where(doc => doc.Name == Name);
            // The period is anchored on this order's creation date, or on the database time when
            // it has none yet.
            var now = CreatedDate ?? Factory.DbNow;
            switch (WorkOrderType.Numeration)
            {
                case DocumentNumeration.Yearly:
                    periodStart = new DateTime(now.Year, 1, 1);
                    periodEnd = periodStart.AddYears(1);
                    docs.And().Where(doc => doc.CreatedDate >= periodStart && doc.CreatedDate < periodEnd);
                    break;
                case DocumentNumeration.Monthly:
                    periodStart = new DateTime(now.Year, now.Month, 1);
                    periodEnd = periodStart.AddMonths(1);
                    docs.And().Where(doc => doc.CreatedDate >= periodStart && doc.CreatedDate < periodEnd);
                    break;
                case DocumentNumeration.Daily:
                    periodStart = new DateTime(now.Year, now.Month, now.Day);
                    periodEnd = periodStart.AddDays(1);
                    docs.And().Where(doc => doc.CreatedDate >= periodStart && doc.CreatedDate < periodEnd);
                    break;
            }

            // The highest existing series number in the period plus one: with 7 as the highest,
            // the result is 8.
            return 1 + docs.Max(doc => doc.SeriesNr);
        }

        #region StaticMethods

        /// <summary>
        /// Links the work order to the plan entry, then records one SalesOrderLink per sales order
        /// line of that entry. The work order id and line id are passed separately because the
        /// batch path supplies a zero line id.
        /// </summary>
        public static Result CreateWorkOrderLink(WorkOrder workOrder, Lorvirix.Manufacture.Business.Manufacture manufacture, int woId,
            int wolId)
        {
            var result = new Result();

            Link.CreateLink(BusinessObject.WorkOrder, BusinessObject.Manufacture, workOrder.Id, manufacture.Id, null,
                null);

            foreach (var salesOrderLine in manufacture.SalesOrderLines)
            {
                var link = new SalesOrderLink()
                {
                    SalesOrderLineId = salesOrderLine.Id,
                    SalesOrderId = salesOrderLine.DocumentId,
                    WorkOrderLineId = wolId,
                    WorkOrderId = woId
                };
                result.Append(link.Save());
            }

            return result;
        }

        /// <summary>
        /// Builds one order from one plan entry. The description defaults to the entry's item
        /// shortcut. If numbering fails, nothing is saved. After the order is saved, the entry is
        /// pointed at it and its lines and links are created. On success Data holds the new order's
        /// Id.
        /// </summary>
        public static Result CreateWorkOrder(Lorvirix.Manufacture.Business.Manufacture manufacture, WorkOrderType workOrderType,
            WorkOrderState workOrderState, string description)
        {
            var result = new Result();

            var workOrder = new WorkOrder(workOrderType, manufacture, workOrderState);
            workOrder.Manufactures.Add(manufacture);
            workOrder.Description = String.IsNullOrEmpty(description) ? manufacture.Item.Shortcut : description;

            SetShortcut(workOrder, manufacture, result);

            if (result.Fail)
                return result;

            result += workOrder.Save();
            if (result.Succeed)
            {
                manufacture.WorkOrder = workOrder;
                result.Append(manufacture.Save());

                result.Append(CreateLines(manufacture, workOrder));

                result.AddInfo("Utworzono Zlecenie Produkcyjne Nr " + workOrder.Shortcut);
                result.Data = workOrder.Id;
            }

            return result;
        }

        /// <summary>
        /// When batch splitting is enabled and the planned quantity exceeds the BOM batch size, one
        /// line is created per batch from the BOM. This path does not point the plan entry at a
        /// line or create links. Otherwise a single line is created from the entry, and the entry
        /// is linked to it and to its sales order lines.
        /// </summary>
        static Result CreateLines(Lorvirix.Manufacture.Business.Manufacture manufacture, WorkOrder workOrder)
        {
            var result = new Result();

            if (ManufactureModule.Settings.WorkOrderLineDivideByBatch && manufacture.PlanQty > manufacture.BOM.BatchSize)
            {
                var batchesCount = manufacture.BOM.GetBatchesCount(manufacture.PlanQty);
                for (var i = 0; i < batchesCount; i++)
                {
                    result += WorkOrderLine.CreateLine(workOrder, manufacture.ItemId, manufacture.BOM);
                }
            }
            else
            {
                var res = WorkOrderLine.CreateLine(workOrder, manufacture);
                result += res;
                if (res.Succeed && res.Data != null)
                {
                    var woLine = res.Data as WorkOrderLine;
                    manufacture.WorkOrderLine = woLine;
                    result.Append(manufacture.Save());
                    result.Append(CreateWorkOrderLink(workOrder, manufacture, woLine?.WorkOrderId ?? DbObject.ZeroId,
                        woLine?.Id ?? DbObject.ZeroId));
                }
            }

            return result;
        }

        /// <summary>
        /// A parent plan entry that is itself a work order becomes the parent order, and the new
        /// order is added to the parent's cached Children. A numbering template that mentions
        /// ParentWorkOrder then requires such a parent; without one an error is added and no
        /// shortcut is generated.
        /// </summary>
        static void SetShortcut(WorkOrder workOrder, Lorvirix.Manufacture.Business.Manufacture manufacture, Result result)
        {
            var parent = manufacture.ManufactureParent;
            if (parent != null && parent.IsWorkOrder)
            {
                var parentWorkOrder = parent.WorkOrder;
                workOrder.ParentWorkOrder = parentWorkOrder;
                parentWorkOrder.Children.Add(workOrder);
            }

            if (workOrder.WorkOrderType.Template.Contains("ParentWorkOrder") &&
                workOrder.ParentWorkOrder == null)
            {
                result.AddError("Plan indeksu:" + manufacture.Item.Shortcut + " opis:" + manufacture.Description +
                                ": błąd szablonu numeracji, brak zlecenia nadrzędnego.");
                return;
            }

            workOrder.GenerateShortcut();
        }

        /// <summary>
        /// Loads the released orders whose Name matches.
        /// </summary>
        public static DbSet<WorkOrder> GetReleasedWorkOrders(string name)
        {
            return Where(wo => wo.Name == name && wo.WorkOrderState == WorkOrderState.Released).Load();
        }

        /// <summary>
        /// Creates one order per plan entry not yet a work order. It continues after failures and
        /// gathers the ids of the orders created as a List&lt;int&gt; in Data.
        /// </summary>
        public static Result CreateWorkOrders(IEnumerable<Lorvirix.Manufacture.Business.Manufacture> manufactures, WorkOrderType workOrderType,
            WorkOrderState workOrderState, string description)
        {
            var result = new Result();

            var workOrders = new List<int>();
            foreach (var mrp in manufactures.Where(mrp => !mrp.IsWorkOrder))
            {
                var wo = CreateWorkOrder(mrp, workOrderType, workOrderState, description);
                if (wo.Succeed && wo.Data != null)
                    workOrders.Add((int) wo.Data);
                result += wo;
            }

            result.Data = workOrders;

            return result;
        }

        #endregion

        #region Issue

        /// <summary>
        /// Groups the BOM lines by work order and keeps those with quantity or scrap left to issue.
        /// Each order is issued level by level, from the deepest level down to 0; for levels 0 to 2
        /// that is 2, then 1, then 0. The loop stops at the first failed level.
        /// </summary>
        public static Result CreateIssue(BOMLine[] bomLines, bool inputs, bool outputs)
        {
            var result = new Result();

            foreach (var workOrder in bomLines.Select(bl => bl.WorkOrderId).Distinct().Select(GetOrCreate))
            {
                var lines = bomLines.Where(l => l.WorkOrderId == workOrder.Id &&
                                                (l.ToIssueQty + l.ToIssueScrapQty) > 0);

                if (!lines.Any())
                    continue;

                for (var level = lines.Max(l => l.Level); level >= 0 && result.Succeed; level--)
                {
                    result.Append(CreateIssue(workOrder, lines, inputs, outputs, true, level));
                }
            }

            return result;
        }

        /// <summary>
        /// Issues one BOM level of one order: validate, create issue records, create goods-issue
        /// documents for inputs and receipt documents for outputs, then reload and try to close.
        /// </summary>
        public static Result CreateIssue(WorkOrder workOrder, IEnumerable<BOMLine> bomLines, bool useInput,
            bool useOutput, bool validateStockQty, int level)
        {
            // Without explicit lines, the order's own BOM lines at this level are used.
            if (bomLines == null)
            {
                bomLines = workOrder.BomLines.Where(l => l.Level == level);
            }
            
            var workOrderType = workOrder.WorkOrderType;

            // Routing lines are excluded. Input lines pass only when useInput is set and output
            // lines only when useOutput is set, and each must have quantity or scrap left.
            BOMLine[] toIssueLines = bomLines.Where(bl => !bl.IsRoutingLine && bl.Level == level &&
                                                          ((bl.ToIssueQty > 0 || bl.ToIssueScrapQty > 0) &&
                                                           (bl.Input == false || useInput) &&
                                                           (bl.Output == false || useOutput)))
                .ToArray();
            
            Result result = ValidateIssueLines(workOrder, toIssueLines, validateStockQty);

            if (result.Succeed)
            {
                // The first list holds the regular issues; the second holds the scrap receipt
                // issues created for output lines.
                var (rozchodIssues, przyjecieIssues) = CreateWorkOrderIssues(workOrder, toIssueLines, result);
                var issues = rozchodIssues;
                var scrapInputIssue = przyjecieIssues;
                Tuple<WorkOrderLine, HMDocument>[] inputDocs = new Tuple<WorkOrderLine, HMDocument>[]
                {
                };
                // ToArray runs the CreateOutputDocuments iterator immediately, so the documents
                // are created here and once. Without inputs the array stays empty, and receipts
                // are then created with no output documents to link.
                if (useInput)
                {
                    inputDocs = CreateOutputDocuments(workOrder, issues, result).ToArray();
                }

                // Output issues get one receipt per store. Scrap issues get a separate receipt in
                // the type's scrap store when the type asks for one.
                if (useOutput)
                {
                    foreach (var i in issues.Where(iss => iss.Output).GroupBy(iss => iss.Store))
                    {
                        var issueParams = new IssueParams(workOrderType, false)
                        {
                            Store = i.Key
                        };

                        result.Append(CreateInputDocuments(workOrder, issueParams, inputDocs, i.ToList()));
                    }
                    
                    if (workOrderType.CreateScrapInputDocument && scrapInputIssue.Any())
                    {
                        var issueParams = new IssueParams(workOrderType, true)
                        {
                            Store = workOrderType.ScrapInputStore
                        };
                        result.Append(CreateInputDocuments(workOrder, issueParams, inputDocs, scrapInputIssue));
                    }
                }
            }

            // The order is reloaded, bypassing the cache, so CloseWorkOrder judges the freshly
            // issued quantities. The derived BOM caches are then dropped for later readers.
            if (result.Succeed)
            {
                workOrder.Reload(true);
                result.Append(workOrder.CloseWorkOrder());

                // to reset backfield "BomLines"
                workOrder.ClearBackfields();
            }

            return result;
        }

        /// <summary>
        /// Iterator over the input issues grouped by store, document type and work order line,
        /// creating one goods-issue document per group. Each document that is created and found is
        /// yielded with its line, and every group's result is appended to the shared result.
        /// </summary>
        private static IEnumerable<Tuple<WorkOrderLine, HMDocument>> CreateOutputDocuments(WorkOrder workOrder,
            IList<WorkOrderIssue> issues, Result result)
        {
            foreach (var docsByStore in issues.Where(iss => iss.Input).GroupBy(iss => iss.Store))
            {
                var store = docsByStore.Key;
                foreach (var docs in docsByStore.GroupBy(iss => iss.DocumentType))
                {
                    string documentType = docs.Key;
                    foreach (var woiGroup in docs.GroupBy(iss => iss.WorkOrderLine))
                    {
                        Factory.SetProgress(p =>
                            p.Info = "Generowanie dokumentu wydania '" + store.Shortcut + "' '" + documentType + "' '" +
                                     workOrder.Shortcut + "'");
                        // The whole group uses the document series of its first issue.
                        var documentSeries = woiGroup.First().DocumentSeries;
                        var outputResult = HMDocument.CreateIssueOutputDocument(woiGroup.ToArray(), workOrder, store,
                            documentType, documentSeries);
                        if (outputResult.Succeed && outputResult.Data != null)
                        {
                            var outputDocument = HMDocument.Get((int) outputResult.Data);
                            if (outputDocument != null)
                                yield return new Tuple<WorkOrderLine, HMDocument>(woiGroup.Key, outputDocument);
                        }

                        result.Append(outputResult);
                    }
                }
            }
        }

        /// <summary>
        /// Builds and saves the issue records for the given lines. Each record is kept only while
        /// the shared result has not failed.
        /// </summary>
        private static Tuple<IList<WorkOrderIssue>, IList<WorkOrderIssue>> CreateWorkOrderIssues(WorkOrder workOrder,
            IEnumerable<BOMLine> toIssueLines, Result result)
        {
            var woIssues = new DbSet<WorkOrderIssue>();
            var scrapInputIssues = new List<WorkOrderIssue>();
            WorkOrderType woType = workOrder.WorkOrderType;
            foreach (var bomLine in toIssueLines)
            {
                // Quantities are rounded to six decimals before they are compared with zero or
                // issued.
                var issueQty = Math.Round(bomLine.ToIssueQty, 6);
                var scarpQty = Math.Round(bomLine.ToIssueScrapQty, 6);

                // When the type creates scrap receipts, an output line splits into a regular issue
                // without scrap and a separate scrap issue.
                if (bomLine.Output && woType.CreateScrapInputDocument)
                {
                    if (issueQty > decimal.Zero)
                    {
                        var woIssue = CreateIssue(workOrder, bomLine, result,
                            issueQty, decimal.Zero);
                        if (woIssue != null && result.Succeed)
                            woIssues.Add(woIssue);
                    }

                    if (scarpQty > decimal.Zero)
                    {
                        // The BOM line's store and document type are overwritten with the scrap
                        // settings before the scrap issue is built, and the BOM line object keeps
                        // those values afterwards.
                        bomLine.Store = woType.ScrapInputStore;
                        bomLine.DocumentType = woType.ScrapInputType;
                        var woIssue = CreateIssue(workOrder, bomLine, result,
                            decimal.Zero, scarpQty);
                        if (woIssue != null && result.Succeed)
                            scrapInputIssues.Add(woIssue);
                    }
                }
                else if (issueQty > decimal.Zero || scarpQty > decimal.Zero)
                {
                    var woIssue = CreateIssue(workOrder, bomLine, result, issueQty, scarpQty);
                    if (woIssue != null && result.Succeed)
                        woIssues.Add(woIssue);
                }
            }

            return new Tuple<IList<WorkOrderIssue>, IList<WorkOrderIssue>>(woIssues, scrapInputIssues);
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first one: lines whose store has a
        /// zero id, stock shortages, and lot quantities that do not match.
        /// </summary>
        private static Result ValidateIssueLines(WorkOrder workOrder, BOMLine[] toIssueLines,
            bool validateStockQty)
        {
            var result = new Result();
            foreach (var line in toIssueLines.Where(bl => bl.Store?.Id == DbObject.ZeroId))
            {
                result.AddError("Brak wybranego Magazynu dla pozycji " + line.Description +
                                " Zlecenia " + workOrder.Shortcut);
            }

            // Per store and item, the input quantity plus scrap must fit within stock plus the
            // quantity already reserved for those lines. For example, stock 5 and reserved 3
            // cannot cover 9, so an error is added.
            if (validateStockQty)
            {
                foreach (var bomLinesByStore in toIssueLines.GroupBy(bl => bl.Store))
                {
                    var store = bomLinesByStore.Key;
                    foreach (var bomLineByItem in bomLinesByStore.GroupBy(bl => bl.Item))
                    {
                        var item = bomLineByItem.Key;
                        var itemStock = Math.Round(item.GetStock(store), 6);
                        var bomLinesToIssue = bomLineByItem.Where(l => l.Input).ToArray();
                        var toIssueQty = Math.Round(bomLinesToIssue.Sum(l => l.ToIssueQty + l.ToIssueScrapQty), 6);
                        var reserved = Math.Round(bomLinesToIssue.Sum(l => l.ReservationQty), 6);

                        if (toIssueQty > 0 && (itemStock + reserved < toIssueQty))
                            result.AddError("Brak ilości w magazynie '" + store.Shortcut + "' dla pozycji '" +
                                            item.Shortcut + "' Zlecenia '" + workOrder.Shortcut + "'");
                    }
                }
            }

            // For input lines with chosen lots, the lot quantities must add up to ToIssueQty. A
            // total of zero is accepted. Lots of 4 and 5 against 10 to issue give an error.
            foreach (var line in
                toIssueLines.Where(bl => bl.Input && bl.LotIssues.Any()))
            {
                var lotQty = line.LotIssues.Sum(li => li.Quantity);
                if (lotQty != 0 && lotQty != line.ToIssueQty)
                    result.AddError("Rożnica między ilością do rozliczenia, a sumą wskazanych dostaw dla pozycji '" +
                                    line.Shortcut + "' Zlecenia '" + workOrder.Shortcut + "'");
            }

            return result;
        }

        /// <summary>
        /// Creates the receipt documents and links them to the goods-issue documents. The module
        /// setting chooses between one receipt per work order line and one receipt for all the
        /// issues.
        /// </summary>
        private static Result CreateInputDocuments(WorkOrder workOrder, IssueParams issueParams,
            Tuple<WorkOrderLine, HMDocument>[] wolDocuments, IList<WorkOrderIssue> issues)
        {
            var result = new Result();

            var store = issueParams.Store;

            switch (ManufactureModule.Settings.WorkOrderIssueOutputDocumentType)
            {
                // Each order line gets its own receipt, whose unit cost is the total net value of
                // the goods-issue documents created for that line.
                case WorkOrderIssueOutputDocumentType.ManyDocumentsOneLine:

                    foreach (var line in workOrder.Lines)
                    {
                        Factory.SetProgress(p =>
                            p.Info = "Generowanie dokumentu przyjęcia '" + store.Shortcut + "' '" +
                                     workOrder.Shortcut + "' '" + line.Item.Shortcut + "'");

                        var outputDocuments = wolDocuments.Where(di => di.Item1 == line)
                            .Select(di => di.Item2)
                            .ToArray();
                        var unitCost = outputDocuments.Sum(hmd => hmd.Lines.Sum(hml => hml.NetValue));

                        var lineIssues = issues.Where(woi => woi.WorkOrderLineId == line.Id);
                        var inputResult =
                            HMDocument.CreateIssueInputDocument(issueParams, lineIssues, workOrder, store, unitCost);
                        if (inputResult.Succeed && inputResult.Data != null)
                        {
                            CreateLinks(outputDocuments, (int) inputResult.Data);
                        }

                        result.Append(inputResult);
                    }

                    break;
                // A single receipt covers all the issues and is linked issue by issue to the
                // matching goods-issue documents.
                default:
                    Factory.SetProgress(p =>
                        p.Info = "Generowanie dokumentu przyjęcia '" + store.Shortcut + "' '" +
                                 workOrder.Shortcut + "'");
                    var result1 = HMDocument.CreateIssueInputDocument(issueParams, issues, workOrder, store);
                    if (result1.Succeed && result1.Data != null)
                    {
                        CreateLinks(issues, wolDocuments, (int) result1.Data);
                    }

                    result.Append(result1);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Links the receipt to each goods-issue document. ParentId is rewritten on every pass, so
        /// the last document in the list ends up as the parent.
        /// </summary>
        static void CreateLinks(HMDocument[] outputDocuments, int inputDocumentId)
        {
            foreach (var outputDocument in outputDocuments)
            {
                var inputDocument = HMDocument.Get(inputDocumentId);

                if (inputDocument != null)
                {
                    inputDocument.ParentId = outputDocument.Id;
                    inputDocument.Save();
                }

                Link.CreateLink(BusinessObject.StoreDocumentInput, BusinessObject.StoreDocumentOutput, inputDocumentId,
                    outputDocument.Id,
                    null, null);
            }
        }

        /// <summary>
        /// For each issue with a goods-issue document for its line, and a receipt line for the same
        /// article, the receipt is given ParentId -1 and that document is linked to the receipt
        /// line. Issues that miss either are skipped.
        /// </summary>
        static void CreateLinks(IList<WorkOrderIssue> issues, Tuple<WorkOrderLine, HMDocument>[] wolDocuments,
            int inputDocumentId)
        {
            HMDocument inputDocument = HMDocument.Get(inputDocumentId);
            if (inputDocument == null)
                return;

            foreach (var woi in issues)
            {
                var outputDocument = wolDocuments.FirstOrDefault(di => di.Item1 == woi.WorkOrderLine)?.Item2;

                if (outputDocument == null)
                    continue;

                var hmdLine = inputDocument.Lines.FirstOrDefault(dl => dl.ArticleId == woi.Item.ArticleId);

                if (hmdLine == null)
                    continue;

                inputDocument.ParentId = -1;
                inputDocument.Save();

                Link.CreateLink(BusinessObject.HMDocument, BusinessObject.HMDocumentLine, outputDocument.Id,
                    hmdLine.Id, null, null);
            }
        }

        /// <summary>
        /// Saves a new issue record. Input issues first copy the lot choices of the BOM line. On
        /// success, an input line's reservation is consumed by the quantity plus scrap. The record
        /// is returned even when saving failed; callers check the result.
        /// </summary>
        static WorkOrderIssue CreateIssue(WorkOrder workOrder, BOMLine bomLine, Result results, decimal toIssueQty, decimal toIssueScrapQty)
        {
            var workOrderIssue = CreateIssue(bomLine, toIssueQty, toIssueScrapQty);

            if (workOrderIssue.Input)
            {
                workOrderIssue.LotIssues.AddRange(bomLine.LotIssues);
            }

            var saveResult = workOrderIssue.Save();

            if (saveResult.Succeed)
            {
                var info = " pozycję " + bomLine.Description + " Zlecenia " + workOrder.Shortcut;
                Factory.SetProgress(p => p.Info = "Rozliczanie" + info);
                saveResult.AddInfo("Rozliczono" + info);
                if (bomLine.Input)
                    saveResult.Append(BOMLineRes.IssueReservation(bomLine, toIssueQty + toIssueScrapQty));
            }

            results.Append(saveResult);
            return workOrderIssue;
        }

        #endregion

        /// <summary>
        /// Builds an unsaved issue record from the BOM line. The store id is zero without a store,
        /// and the unit defaults to the BOM line's unit unless um is given.
        /// </summary>
        public static WorkOrderIssue CreateIssue(BOMLine bomLine, decimal issueQty, decimal scarpQty,
            WorkOrderLabor labor = null, string lotShortcut = null, string um=null)
        {
            var workOrderIssue = new WorkOrderIssue()
            {
                WorkOrderLine = bomLine.WorkOrderLine,
                Item = bomLine.Item,
                BOMLine = bomLine,
                StoreId = bomLine.Store?.Id ?? DbObject.ZeroId,
                IssueDate = bomLine.IssueDate,
                IssueQty = issueQty,
                ScrapQty = scarpQty,
                Um = um ?? bomLine.Um,
                PlanQty = bomLine.Quantity,
                DocumentType = bomLine.DocumentType,
                DocumentSeries = bomLine.DocumentSeries,
                Lot = lotShortcut,
                WorkOrderLabor = labor
            };
            return workOrderIssue;
        }

        /// <summary>
        /// Recomputes ComponentsCost as the total Cost of the order's input issues and stores it
        /// with QuickSave. An unknown id returns an empty result.
        /// </summary>
        public static Result SetComponentsCost(int workOrderId)
        {
            var result = new Result();
            var woIssues = WorkOrderIssue.Where(i => i.WorkOrderId == workOrderId && i.Input).Load();
            var workOrder = WorkOrder.Get(workOrderId);
            if (workOrder != null)
            {
                workOrder.ComponentsCost = woIssues.Sum(issue => issue.Cost);
                result.Append(workOrder.QuickSave());
            }

            return result;
        }

        /// <summary>
        /// A zero line id is ignored. The quantity is added and may be negative to reverse; the
        /// total never drops below zero, so 3 plus -5 becomes 0.
        /// </summary>
        public static Result SetLineCompleted(int workOrderLineId, decimal quantity)
        {
            if (workOrderLineId == DbObject.ZeroId)
                return new Result();

            var workOrderLine = WorkOrderLine.GetOrCreate(workOrderLineId);
            workOrderLine.CompletedQty += quantity;
            if (workOrderLine.CompletedQty < decimal.Zero)
                workOrderLine.CompletedQty = 0m;
            var result = workOrderLine.Save();
            if (result.Succeed)
            {
                result.AddInfo(string.Format("Zaktualizowano ilość wykonaną Zlecenia {0} do {1:n2}",
                    workOrderLine.WorkOrder.Shortcut,
                    workOrderLine.CompletedQty));
                workOrderLine.Reload(true);
            }

            return result;
        }

        /// <summary>
        /// Updates the completed quantity on the plan entries for this line and item. When none
        /// match the line, entries of the same order and item are used.
        /// </summary>
        public static Result SetManufactureLineCompleted(int workOrderLineId, int itemId, decimal quantity,
            DateTime completedDate)
        {
            var result = new Result();

            var manufactures = Lorvirix.Manufacture.Business.Manufacture.Where(mrp =>
                mrp.WorkOrderLineId == workOrderLineId &&
                mrp.ItemId == itemId).Load();

            if (!manufactures.Any())
            {
                var workOrderLine = WorkOrderLine.Get(workOrderLineId);
                var workOrderId = workOrderLine.WorkOrderId;

                manufactures =
                    Lorvirix.Manufacture.Business.Manufacture.Where(mrp => mrp.WorkOrderId == workOrderId && mrp.ItemId == itemId)
                        .Load();
            }

            foreach (var manufacture in manufactures)
            {
                manufacture.CompletedQty += quantity;
                if (manufacture.CompletedQty < decimal.Zero)
                    manufacture.CompletedQty = 0m;

                // Reaching the planned quantity stamps completedDate as the entry's finish date.
                if (manufacture.CompletedQty >= manufacture.PlanQty)
                    manufacture.FinishDate = completedDate;

                var savingResult = manufacture.Save();
                if (savingResult.Succeed)
                {
                    manufacture.GetAdapter().OnObjectChanged(OperationType.Edit, manufacture.Id,
                        Factory.WorkstationId);

                    // The reported previous value is derived by subtracting the added quantity
                    // from the new total. Purchases of the entry are cleared after each successful
                    // save.
                    savingResult.AddInfo(string.Format(
                        "Zaktualizowano ilość wykonaną Zlecenia {0} w planie produkcji z {1:n2} do: {2:n2}",
                        manufacture.WorkOrder.Shortcut, manufacture.CompletedQty - quantity,
                        manufacture.CompletedQty));
                    savingResult += manufacture.ClearPurchase();
                }

                result.Append(savingResult);
            }

            return result;
        }

        /// <summary>
        /// Builds one order from several plan entries. Start and required dates are the earliest,
        /// and the end date the latest, across the entries; they are null for an empty array. The
        /// entries are attached before numbering. Those not yet work orders are then flagged,
        /// linked and given lines, by batch or singly, as in CreateLines.
        /// </summary>
        public static Result CreateWorkOrder(Lorvirix.Manufacture.Business.Manufacture[] manufactures,
            WorkOrderType workOrderType, WorkOrderState workOrderState, string description)
        {
            var workOrder = new WorkOrder
            {
                Name = workOrderType.WorkOrderName,
                Series = !String.IsNullOrEmpty(workOrderType.DocumentSeries)
                    ? workOrderType.DocumentSeries
                    : workOrderType.Symbol,
                WorkOrderForm = workOrderType.WorkOrderForm,
                StartDate = manufactures.Any() ? manufactures.Min(mrp => mrp.StartDate) : null,
                EndDate = manufactures.Any() ? manufactures.Max(mrp => mrp.FinishDate) : null,
                RequiredDate = manufactures.Any() ? manufactures.Min(mrp => mrp.RequiredDate) : null,
                WorkOrderState = workOrderState
            };
            
            workOrder.Manufactures.AddRange(manufactures);

            workOrder.GenerateShortcut();

            var result = workOrder.Save();

            if (result.Succeed)
            {
                foreach (var mrp in manufactures.Where(mrp => !mrp.IsWorkOrder))
                {
                    mrp.IsWorkOrder = true;
                    mrp.WorkOrder = workOrder;

                    workOrder.Manufactures.Add(mrp);

                    if (ManufactureModule.Settings.WorkOrderLineDivideByBatch &&
                        mrp.PlanQty > mrp.BOM.BatchSize)
                    {
                        result.Append(CreateWorkOrderLink(workOrder, mrp, workOrder.Id, DbObject.ZeroId));

                        var batchesCount = mrp.BOM.GetBatchesCount(mrp.PlanQty);
                        for (var i = 0; i < batchesCount; i++)
                        {
                            result += WorkOrderLine.CreateLine(workOrder, mrp.ItemId, mrp.BOM);

                            if (result.Fail)
                                result.AddError("Nie udało się utworzyć pozycji Zlecenia!");
                        }
                    }
                    else
                    {
                        var res = WorkOrderLine.CreateLine(workOrder, mrp);
                        result += res;
                        if (res.Succeed && res.Data != null)
                        {
                            var woLine = res.Data as WorkOrderLine;

                            mrp.WorkOrderLine = woLine;

                            // A given description is combined with the plan entry's description,
                            // separated by "; ", unless it already contains it; "D" and "A" give
                            // "D; A".
                            if (!string.IsNullOrEmpty(description))
                                workOrder.Description = description;
                            if (workOrder.Description?.Contains(mrp.Description) != true)
                            {
                                if (!string.IsNullOrEmpty(description))
                                    workOrder.Description += "; ";
                                workOrder.Description += mrp.Description;
                            }
                            
                            result.Append(CreateWorkOrderLink(workOrder, mrp, woLine?.WorkOrderId ?? DbObject.ZeroId,
                                woLine?.Id ?? DbObject.ZeroId));
                        }
                        else
                        {
                            result.AddError("Nie udało się utworzyć pozycji Zlecenia!");
                        }
                    }

                    result += mrp.Save();
                }

                workOrder.Save();

                result.AddInfo("Utworzono Zlecenie Produkcyjne Nr " + workOrder.Shortcut);
                result.Data = workOrder.Id;
            }

            return result;
        }

        #region IRelatable

        /// <summary>
        /// Yields each line, then every object that line reports as related, before moving to the
        /// next line.
        /// </summary>
        public IEnumerable<IDbObject> GetRelated()
        {
            foreach (var line in Lines)
            {
                yield return line;
                foreach (var related in line.GetRelated())
                {
                    yield return related;
                }
            }
        }

        #endregion

        /// <summary>
        /// Each loaded child's cached parent is set to this instance, so its ParentWorkOrder needs
        /// no extra query.
        /// </summary>
        DbSet<WorkOrder> LoadChildren()
        {
            return Where(cw => cw.ParentId == Id).OnLoad(cw => cw._parent = this).Load();
        }

        /// <summary>
        /// States in which SetEndDate stamps a missing end date.
        /// </summary>
        private static WorkOrderState[] endedWorkorderStates = new[] {WorkOrderState.Canceled, WorkOrderState.Closed};

    }
}
