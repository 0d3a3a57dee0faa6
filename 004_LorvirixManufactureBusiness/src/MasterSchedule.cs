/*
 * Keeps a master production schedule persisted as a database record, together with its manufacture
 * and purchase schedule lines, and derives purchase demand from bills of materials. Manufacture
 * lines are exploded through each item's BOM into sub-manufacture lines
 * (CreateSubManufactureSchedule), and then into purchase lines (LoadPurchaseLines and
 * LoadSchedulePurchaseLines), scaling quantities by batch size and scrap. Save writes the schedule
 * first and its child lines afterwards, and it can push summed plan quantities onto Component
 * records. One schedule is flagged as default; it is cached in a static field that a change
 * handler clears. Line sets are lazily loaded and cached per instance, so code that rewrites lines
 * resets those caches before reading them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Worm;
using Worm.Ui.Core;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Maps the class to the MasterSchedule table and guards it with a permission id; the
    /// schedule's unit handling and basic persistence come from MRPUnitObject.
    /// </summary>
    [DbTable("MasterSchedule")]
    [Worm.Authentication.Permission(1022)]
    public class MasterSchedule : MRPUnitObject<MasterSchedule>
    {
        /// <summary>
        /// Lazy cache for PreviousSchedules; it is filled on first read and never reset by Clear.
        /// </summary>
        private DbSet<MasterSchedule> _previousSchedules;

        /// <summary>
        /// Process-wide cache of the default schedule, shared by all instances; it is filled by
        /// Default and set back to null by the ObjectChanged handler.
        /// </summary>
        private static MasterSchedule _default;
        /// <summary>
        /// Lazy caches of the line sets; Clear, ClearManufactureLines and ClearPurchaseLines set
        /// them back to null so the next read reloads from the database.
        /// </summary>
        private DbSet<ManufactureScheduleLine> _manufacturesLines;
        /// <summary>
        /// Cached result of ManufactureScheduleGroupedLines; CreateSubManufactureSchedule resets it
        /// after restructuring the lines.
        /// </summary>
        private ManufactureScheduleLine[] _manufactureGroupLines;
        private DbSet<PurchaseScheduleLine> _purchaseLines;

        #region Ctor

        /// <summary>
        /// Subscribes once per process to object-change notifications, so the cached default is
        /// dropped whenever the default schedule changes.
        /// </summary>
        static MasterSchedule()
        {
            Adapter.ObjectChanged += (sender, args) =>
                                                {
                                                    // A change raised by another client carries only an
                                                    // id, so the schedule is reloaded; a local change
                                                    // supplies the object itself.
                                                    var masterSchedule = args.IsRemote ? Get(args.DbObjectId) : (MasterSchedule)args.DbObject;
                                                    if (masterSchedule?.IsDefault == true)
                                                        _default = null;
                                                };

        }

        /// <summary>
        /// A new schedule starts in the Buffer state with a monthly interval, and both ends of its
        /// date range are set to the current database time.
        /// </summary>
        public MasterSchedule()
        {
            ScheduleState = MasterScheduleState.Buffer;
            DateFrom = DateTo = Factory.DbNow;
            Interval = MasterScheduleInterval.Month;
        }

        #endregion

        #region Properties

        [DbField]
        public MasterScheduleInterval Interval { get; set; }

        [DbField]
        public MasterScheduleState ScheduleState { get; set; }

        [DbField]
        public DateTime DateFrom { get; set; }

        [DbField]
        public DateTime DateTo { get; set; } 

        [DbField]
        public bool IsDefault { get; set; }

        /// <summary>
        /// Marks a schedule to be picked up by the PreviousSchedules query of later schedules.
        /// </summary>
        [DbField]
        public bool InculdeInNextPeriod { get; set; }

        /// <summary>
        /// Returns the schedules flagged InculdeInNextPeriod whose start lies between the default
        /// schedule's start (inclusive) and this schedule's start (exclusive). The query runs on
        /// first access and its result is cached.
        /// </summary>
        public DbSet<MasterSchedule> PreviousSchedules
        {
            get
            {
                // The default's start is copied into a local first, so the query expression
                // captures a plain value.
                var dateFrom = Default.DateFrom;
                return _previousSchedules ?? (_previousSchedules = Where(ms => ms.InculdeInNextPeriod && ms.DateFrom >= dateFrom && ms.DateFrom < DateFrom).Load());
            }
        }

        /// <summary>
        /// StartDate and EndDate give the inclusive day bounds of the range that
        /// SetPurchaseScheduleQty uses for issue dates.
        /// </summary>
        internal DateTime StartDate => DateFrom.Date;

        /// <summary>
        /// Last millisecond of the DateTo day: midnight of the following day minus one millisecond,
        /// so issues at any time on the final day are counted.
        /// </summary>
        internal DateTime EndDate => DateTo.Date.AddDays(1).AddMilliseconds(-1);

        /// <summary>
        /// Loaded on first use and then served from the static cache until the change handler
        /// clears it; it is null when no schedule is flagged default.
        /// </summary>
        public static MasterSchedule Default => _default ?? (_default = GetDefault());
     
        #endregion

        #region Methods

        /// <summary>
        /// Asks every manufacture line to recompute its own to-do quantity; this loads
        /// ManufactureLines if they are not loaded yet.
        /// </summary>
        public void SetManufactureLineToDoQty()
        {
            ManufactureLines.ForEach(ml => ml.SetToDoQty());
        }

        /// <summary>
        /// Validation hook called during save. A temporary object skips every check, which is why
        /// Save clears IsTemp before calling the base save.
        /// </summary>
        protected override void OnBeforeSave(Result result)
        {
            if (IsTemp)
                return;
            
            // A missing code is reported instead of the duplicate check, so the duplicate query
            // never runs with an empty shortcut.
            if (string.IsNullOrEmpty(Shortcut))
                result.AddError("Brak kodu Harmonogram Produkcji!");
            else if (ExistsMasterSchedule(this))
                result.AddError("Harmonogram Produkcji o kodzie " + Shortcut + " już istnieje!");

            if (string.IsNullOrEmpty(Name))
                result.AddError("Brak nazwy Harmonogramu!");

            // Date overlaps with other schedules are added as warnings only, so they do not by
            // themselves make the save fail.
            result.Append(ExistsOverlayMasterSchedule());

            // Each manufacture line must name an item and have a positive planned quantity; every
            // failing line adds its own error.
            foreach (var line in ManufactureLines)
            {
                if(line.ItemId == ZeroId)
                    result.AddError("Należy wybrać Indeks Produkowany!");

                if(line.PlanQty <= 0)
                    result.AddError("Ilosć planowana indeksu " + line.Item.Shortcut + " musi być większa od 0");
            }
        }

        /// <summary>
        /// Loads every other schedule and filters them in memory. A schedule is reported when this
        /// start falls inside its range, or when this range encloses it. Example: another schedule
        /// spans days 1–31 and this one starts on day 15, so the first condition matches and a
        /// warning names it.
        /// </summary>
        public Result ExistsOverlayMasterSchedule()
        {
            var result = new Result();
            var overlayMasterSchedule = Where(ms => ms.Id != Id).Load().Where(masterSchedule => DateFrom >= masterSchedule.DateFrom && DateFrom <= masterSchedule.DateTo || DateFrom <= masterSchedule.DateFrom && DateTo >= masterSchedule.DateTo);
            foreach (var masterSchedule in overlayMasterSchedule)
                result.AddWarning("Istnieje harmonogram " + masterSchedule.Shortcut + " dla podanego okresu!");
            return result;
        }

        /// <summary>
        /// Excludes the schedule's own id, so saving an existing record does not count as a
        /// duplicate of itself.
        /// </summary>
        public static bool ExistsMasterSchedule(MasterSchedule masterSchedule)
        {
            return Where(m => m.Shortcut == masterSchedule.Shortcut && m.Id != masterSchedule.Id).Load().Any();
        }

        /// <summary>
        /// Matches any stored record with the shortcut, with no id exclusion;
        /// CreateDefaultMasterSchedule uses it to find a free code before the first save.
        /// </summary>
        public static bool ExistsMasterSchedule(string shortcut)
        {
            return Get(b => b.Shortcut == shortcut) != null;
        }

        /// <summary>
        /// Orchestrates the save: header first, then manufacture lines, then changed purchase
        /// lines, and optionally the component totals. Each later step runs only while the
        /// accumulated result has no errors.
        /// </summary>
        public override Result Save()
        {
            // Temporary status is dropped so that OnBeforeSave validates. IsTempNew records that
            // the object was temporary, so a failed save can restore that status.
            if(IsTemp)
                IsTempNew = true;

            IsTemp = false;
            // Unit and default status are settled before the base save; SetAsDefault demotes every
            // other default schedule before this record is written.
            SetDefaultUnit();
            if(IsDefault)
                SetAsDefault();

            var result = base.Save();

            if (result.Fail && IsTempNew)
                IsTemp = true;

            // Child lines are tied to the saved Id here, which is why they can only be written
            // after the header save succeeds.
            if (result.Succeed && ManufactureLines != null)
            {
                foreach (var line in ManufactureLines)
                {
                    line.MasterScheduleId = Id;
                    line.UnitId = UnitId;
                    line.ScheduleType = ScheduleType.ManufactureSchedule;
                    // Once the schedule has left the Buffer state, each line without a calculated
                    // BOM gets a copy of its BOM, and the copy's id is stored on the line.
                    if (ScheduleState != MasterScheduleState.Buffer && line.CalculatedBomId == NullId)
                    {
                        var bomResult = BOMBase<BOM>.CopyBOMToCalculatedBOM(line.BOM, this);
                        if (bomResult.Succeed)
                        {
                            var calculateBom = bomResult.Data as IBOM;
                            if (calculateBom != null)
                                line.CalculatedBomId = calculateBom.Id;
                        }
                    }
                }
                // Manufacture lines are saved as one set, after every line has been updated in
                // memory.
                result.Append(ManufactureLines.Save());
            }

            if (result.Succeed && PurchaseLines != null)
            {
                // Item ids are collected from every purchase line, including unchanged ones, so
                // that component totals cover the schedule's full purchase list.
                var itemIds = new List<int>();
                foreach (var line in PurchaseLines)
                {
                    if (!itemIds.Contains(line.ItemId))
                        itemIds.Add(line.ItemId);

                    // Only changed lines are written, each through QuickSave.
                    if (!line.IsChanged)
                        continue;
                    line.MasterScheduleId = Id;
                    line.UnitId = UnitId;
                    line.ScheduleType = ScheduleType.PurchaseSchedule;
                    result.Append(line.QuickSave());
                }

                // Only the default schedule pushes its totals onto Component records, and only
                // when the module setting allows it; ids that do not resolve to a Component are
                // skipped.
                if (IsDefault && ManufactureModule.Settings.UpdateComponentFromMasterSchedule)
                {
                    foreach (var itemId in itemIds)
                    {
                        var component = DbObject<Component>.Get(itemId);
                        if (component == null)
                            continue;

                        var scheduleQty = SetPurchaseScheduleQty(component, Id);
                        result.Append(component.Save());
                        result.AddInfo(
                            $"Zaktualizowano zapotrzebowanie dla indeksu {component.Shortcut} do ilości {scheduleQty:n4}");
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets a component's scheduled purchase quantity and the part still to buy. Without
        /// masterScheduleId it sums lines from all schedules. Issues are always taken from this
        /// schedule's date window.
        /// </summary>
        private decimal SetPurchaseScheduleQty(Component component, int? masterScheduleId = null)
        {
            var itemId = component.Id;
            var lines = PurchaseScheduleLine.Where(line => line.ItemId == itemId);
            if (masterScheduleId != null)
                lines = lines.Where(line => line.MasterScheduleId == masterScheduleId);
            // The sum runs in the database wrapped in the provider's null function, so an item
            // with no lines yields 0 instead of null.
            var scheduleQty = lines.GetScalar<decimal>(Provider.IsNullFunction + "(SUM(PlanQty),0)");
            #region WorkOrderIssues
            // Only input issues dated within StartDate..EndDate are counted, and scrap is included
            // with the issued quantity.
            var issuesQty = WorkOrderIssue.Where(issue => issue.ItemId == itemId && issue.Input && issue.IssueDate >= StartDate && issue.IssueDate <= EndDate).GetScalar<decimal>(Provider.IsNullFunction + "(SUM(IssueQty+IssueScrapQty),0)");
            #endregion
            component.PurchaseScheduleQty = scheduleQty;
            // The to-do quantity is clamped at zero. Example: planned 100 and issued 30 gives 70;
            // issued 120 gives 0.
            component.PurchaseScheduleToDoQty = scheduleQty - issuesQty > 0 ? scheduleQty - issuesQty : 0;
            return scheduleQty;
        }

        /// <summary>
        /// Child lines are deleted before the schedule record itself, with purchase lines going
        /// first.
        /// </summary>
        protected override void OnBeforeDelete(Result result)
        {
            result.Append(PurchaseLines.Delete());
            result.Append(ManufactureLines.Delete());
        }

        #region ManufactureLines

        /// <summary>
        /// Loads this schedule's lines of the manufacture type on first access; later reads return
        /// the same set until a cache reset.
        /// </summary>
        public DbSet<ManufactureScheduleLine> ManufactureLines => _manufacturesLines ?? (_manufacturesLines = ScheduleLineBase<ManufactureScheduleLine>.Load(this, ScheduleType.ManufactureSchedule));

        public ManufactureScheduleLine[] ManufactureGroupLines => _manufactureGroupLines ?? (_manufactureGroupLines = ManufactureScheduleGroupedLines().ToArray());

        /// <summary>
        /// Collapses manufacture lines that share item and level into one synthetic line per group.
        /// This line is used for display and for grouped purchase generation, and it is never saved
        /// by this code.
        /// </summary>
        private IEnumerable<ManufactureScheduleLine> ManufactureScheduleGroupedLines()
        {
            var groupedLines = ManufactureLines.GroupBy(line => new {line.ItemId, line.Level});

            foreach (var lines in groupedLines)
            {
                var itemId = lines.Key.ItemId;
                // PlanQty is the group sum, and the date is the group's earliest interval. The Id
                // is derived from the item id plus the level text so that each group gets a
                // distinct value, and SourceLines keeps the original lines for
                // CreatePurchaseSchedule.
                var scheduleLine = new ManufactureScheduleLine
                                          {
                                              ItemId = itemId, 
                                              PlanQty = lines.Sum(line => line.PlanQty), 
                                              MasterSchedule = this, 
                                              DateInterval = lines.Min(line => line.DateInterval), 
                                              Id = UiHelper.GetUniqueId(itemId + $"level {lines.Key.Level}"), 
                                              SourceLines = lines.ToList(),
                                              Level = lines.Key.Level
                                          };

                var item = DbObject<Item>.Get(itemId);
                if (item != null)
                {
                    scheduleLine.Um = item.Um;
                    scheduleLine.BOM = item.DefaultBOM;
                    // At level 1, when the setting is on, stock on hand (all stores or the default
                    // store) counts as already completed. Example: plan 50, completed 10 and stock
                    // 15 give a to-do of 25.
                    var qty = scheduleLine.CompletedQty;
                    if(scheduleLine.Level == 1 && ManufactureModule.Settings.UseSubManufactureStockQty)
                        qty = qty + (ManufactureModule.Settings.AllStores ? item.StockQty : item.DefaultStockQty);

                    var toDoQty = scheduleLine.PlanQty - qty;
                    scheduleLine.ToDoQty = toDoQty > 0 ? toDoQty : 0;
                }
                yield return scheduleLine;
            }
        }

        #endregion

        #region PurchaseLines

        /// <summary>
        /// Loads this schedule's lines of the purchase type on first access; it is reset by Clear
        /// and ClearPurchaseLines.
        /// </summary>
        public DbSet<PurchaseScheduleLine> PurchaseLines => _purchaseLines ?? (_purchaseLines = ScheduleLineBase<PurchaseScheduleLine>.Load(this, ScheduleType.PurchaseSchedule));

        /// <summary>
        /// Builds one line per item by grouping purchase lines. The grouping is rebuilt on every
        /// enumeration, with no caching, so each pass reloads items from the database.
        /// </summary>
        public IEnumerable<PurchaseScheduleLine> PurchaseGroupLines
        {
            get
            {
                var groupedLines = PurchaseLines.GroupBy(line => line.ItemId);

                foreach (var lines in groupedLines)
                {
                    var scheduleLine = new PurchaseScheduleLine
                                              {
                                                  ItemId = lines.Key,
                                                  PlanQty = lines.Sum(line => line.PlanQty),
                                                  MasterSchedule = this,
                                                  DateInterval = lines.Min(line => line.DateInterval)
                                              };

                    var item = DbObject<Item>.Get(lines.Key);
                    if (item != null)
                    {
                        scheduleLine.Um = item.Um;
                        scheduleLine.SupplierId = item.SupplierId;
                        var toDoQty = scheduleLine.PlanQty - item.StockQty - Convert.ToDecimal(item.PurchaseOrderQty);
                        scheduleLine.ToDoQty = toDoQty > 0 ? scheduleLine.PlanQty - item.StockQty - Convert.ToDecimal(item.PurchaseOrderQty) : 0;
                    }

                    yield return scheduleLine;
                }
            }
        }

        #endregion

        /// <summary>
        /// Sum of the manufacture lines' estimated costs, or 0 when there are no lines.
        /// </summary>
        public decimal EstimatedCost
        {
            get
            {
                if (ManufactureLines.Any() == false)
                    return 0;
                
                return ManufactureLines.Sum(mrp => mrp.EstimatedCost);
            }
        }

        /// <summary>
        /// Drops the cached line sets before the base clear so that the next access reloads them.
        /// </summary>
        public override void Clear()
        {
            _manufacturesLines = null;
            _purchaseLines = null;
            base.Clear();
        }

        #endregion
        
        #region Methods For Manufacture

        /// <summary>
        /// The cache is reset first, so the delete acts on a fresh load from the database and not
        /// on unsaved in-memory changes.
        /// </summary>
        public Result ClearManufactureLines()
        {
            _manufacturesLines = null;
            return ManufactureLines.Delete();
        }

        /// <summary>
        /// Rebuilds the sub-manufacture structure. All lines above level 0 are removed from the
        /// set, and each level-0 line is then exploded through its item's default BOM. Snapshots
        /// taken with ToArray let the loops change ManufactureLines while iterating.
        /// </summary>
        public Result CreateSubManufactureSchedule()
        {
            var result = new Result();

            foreach (var subLine in ManufactureLines.Where(subLine => subLine.Level != 0).ToArray())
            {
                ManufactureLines.Remove(subLine);
            }

            foreach (var mrpLine in ManufactureLines.Where(mrp => mrp.Level == 0).ToArray())
            {
                result.Append(CreateSubManufactureSchedule(mrpLine, (IBOM) mrpLine.Item.DefaultBOM, 1));
            }

            // When grouping is on, every generated line has level 1, so lines of the same item are
            // merged: the first line takes the summed plan, and its to-do is recomputed against
            // completed quantity and stock.
            if (ManufactureModule.Settings.GroupSubManufactureLines)
            {
                foreach (var group in ManufactureLines.Where(mrp => mrp.Level == 1).GroupBy(mrp => mrp.Item).ToArray())
                {
                    var scheduleLine = group.First();
                    if (group.Count() > 1)
                    {
                        var completedQty = GetCompletedQty(scheduleLine);
                        scheduleLine.PlanQty = group.Sum(mrp => mrp.PlanQty);
                        scheduleLine.ToDoQty = Math.Max(0, scheduleLine.PlanQty - completedQty);

                        foreach (var line in group.Skip(1))
                        {
                            // Each extra group member is removed by finding the first entry with
                            // the same item id and plan quantity, and the search stops after one
                            // removal.
                            for (int i = 0; i < ManufactureLines.Count; i++)
                            {
                                var ln = ManufactureLines[i];
                                if (ln.ItemId != line.ItemId || ln.PlanQty != line.PlanQty)
                                    continue;
                                ManufactureLines.RemoveAt(i);
                                break;
                            }
                        }
                    }
                    // A merged line can come from several parents, so its Parent is cleared; the
                    // setter runs on every level-1 group, including groups of one.
                    scheduleLine.Parent = null;
                }
                OnPropertyChanged(nameof(ManufactureLines));
            }

            // The grouped-line cache is invalidated, and listeners are notified so that bound
            // views re-read it.
            _manufactureGroupLines = null;
            OnPropertyChanged(nameof(ManufactureGroupLines));
            return result;
        }

        /// <summary>
        /// Recursive BOM explosion below manufactureLine, stopped once level exceeds the configured
        /// maximum. Only input BOM lines are used.
        /// </summary>
        public Result CreateSubManufactureSchedule(ManufactureScheduleLine manufactureLine, IBOM bom, int level)
        {
            var result = new Result();

            if (level > ManufactureModule.Settings.CreateSubManufactureMaxLevel)
                return result;

            if (bom != null)
            {
                var lines = LineBase<BOMLine>.Select(bom).Where(line => line.Input).Load();

                foreach (var bomLine in lines)
                {
                    switch (bomLine.Item.Type)
                    {
                        case ItemType.Manufacture:
                            // A manufacture item gets its own schedule line. Its default BOM is
                            // exploded one level deeper only while the accumulated result has no
                            // errors.
                            var line = CreateManufactureScheduleLine(manufactureLine, level, bomLine, result);
                            if (result.Succeed && line.Item.DefaultBOM != null)
                                result.Append(CreateSubManufactureSchedule(line, line.Item.DefaultBOM, level + 1));
                            break;
                        // Phantom items get no line of their own; their phantom BOM is exploded
                        // directly under the same parent line one level deeper, and items of other
                        // types are ignored.
                        case ItemType.Phantom:
                            result.Append(CreateSubManufactureSchedule(manufactureLine, bomLine.Item.PhantomBOM, level+1));
                            break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a sub line, adds it to ManufactureLines, and sets its plan and to-do. Info
        /// messages are added only when lines are not grouped, because grouping merges the lines
        /// afterwards.
        /// </summary>
        private ManufactureScheduleLine CreateManufactureScheduleLine(ManufactureScheduleLine manufactureLine, int level, BOMLine bomLine, Result result)
        {
            var groupLines = ManufactureModule.Settings.GroupSubManufactureLines;

            var line = CreateManufactureScheduleLine(manufactureLine, level, bomLine, groupLines);
            ManufactureLines.Add(line);
            var completedQty = GetCompletedQty(line);

            line.PlanQty = GetPlanQty(manufactureLine, bomLine);
            
            // The to-do quantity is the plan minus completed quantity plus any counted stock,
            // clamped at zero.
            line.ToDoQty = line.PlanQty - completedQty > 0 ? line.PlanQty - completedQty : 0;

            if(!groupLines)
                result.AddInfo(string.Format("Zapotrzebowanie na półprodukt {0} w ilości {1:n2} w okresie {2:yyyy-MM-dd}", line.Item.Shortcut, line.PlanQty, line.DateInterval));

            return line;
        }

        /// <summary>
        /// The quantity already manufactured for the line, plus item stock (all stores or the
        /// default store) when the module setting asks for it.
        /// </summary>
        private static decimal GetCompletedQty(ManufactureScheduleLine mps)
        {
            var qty = mps.ManufactureQty;
            if(ManufactureModule.Settings.UseSubManufactureStockQty)
                qty = qty + (ManufactureModule.Settings.AllStores ? mps.Item.StockQty : mps.Item.DefaultStockQty);
            return qty;
        }

        /// <summary>
        /// The new line inherits the parent's purchase flag and date interval and points back to
        /// the parent line. Its level is forced to 1 when grouping is on, so merging can find it.
        /// </summary>
        private ManufactureScheduleLine CreateManufactureScheduleLine(ManufactureScheduleLine manufactureLine, int level, BOMLine bomLine, bool groupLines)
        {
            return new ManufactureScheduleLine
                       {
                           MasterScheduleId = Id,
                           IsPurchase = manufactureLine.IsPurchase,
                           ItemId = bomLine.ItemId,
                           BomId = bomLine.Item.BOMId,
                           DateInterval = manufactureLine.DateInterval,
                           Um = bomLine.Um,
                           ScheduleType = ScheduleType.ManufactureSchedule,
                           Level = groupLines ? 1 : level,
                           Parent = manufactureLine
                       };
        }
        
        /// <summary>
        /// The required quantity of a component is derived from the parent plan per BOM batch, plus
        /// the scrap percentage. Example: plan 100, quantity 2 and batch 10 give 20; 5% scrap adds
        /// 1, for 21. A batch size of zero or below leaves the result 0.
        /// </summary>
        private static decimal GetPlanQty(ManufactureScheduleLine manufactureLine, BOMLine bomLine)
        {
            decimal planQty = 0;
            if (bomLine.BaseBom.BatchSize > 0)
                planQty = manufactureLine.PlanQty*bomLine.Quantity/bomLine.BaseBom.BatchSize;
            if (bomLine.Scrap > 0)
            {
                var scrap = planQty * bomLine.Scrap / 100;
                planQty = planQty + scrap;
            }
            return planQty;
        }

        /// <summary>
        /// Turns lead days into a backward offset in whole periods. A lead time shorter than one
        /// period is raised to one period. Example with a 7-day period: 3 lead days give 7; 10 give
        /// 10+7-3=14; 14 give 14+7-0=21.
        /// </summary>
        private static DateTime GetDateInterval(DateTime dateInterval, double leadDays, double days)
        {
            if (leadDays < days) leadDays = days;
            var iLeadDays = leadDays > days 
                          ? leadDays + days - leadDays % days
                          : leadDays;
            return dateInterval.AddDays(-iLeadDays);
        }

        /// <summary>
        /// Moves a manufacture date back by the item's lead time according to the schedule
        /// interval. Day subtracts the exact days, and Week and TwoWeek use whole-period offsets.
        /// Any other interval returns the date unchanged.
        /// </summary>
        private static DateTime SetDateInterval(MasterScheduleInterval interval, double leadDays, DateTime orderDate)
        {
            var dateInterval = orderDate;
            if (interval == MasterScheduleInterval.Day)
            {
                dateInterval = dateInterval.AddDays(-leadDays);
            }
            else if (interval == MasterScheduleInterval.Week)
            {
                dateInterval = GetDateInterval(dateInterval, leadDays, 7);
            }
            else if (interval == MasterScheduleInterval.TwoWeek)
            {
                dateInterval = GetDateInterval(dateInterval, leadDays, 14);
            }
            else if (interval == MasterScheduleInterval.Month)
            {
                // For Month, the lead days are subtracted first. The resulting month and year are
                // then written into text with day 01 and parsed back into a date.
                var dateInt = dateInterval.AddDays(-leadDays);
                dateInterval = DateTime.Parse(dateInt.Month.ToString("00") + "-01" + "-" + dateInt.Year.ToString("0000"));
            }
            return dateInterval;
        }

        public static IEnumerable<PurchaseScheduleLine> LoadSchedulePurchaseLines(ManufactureScheduleLine manufactureLine, IBOM bom, decimal planQty, decimal toDoQty, int level)
        {
            if (bom != null)
            {
                // Depth is capped at 100 levels. The walk also stops when the product has nothing
                // left to make, unless the setting asks for purchases regardless.
                if (level >= 100)
                    yield break;
                if (toDoQty <= 0 && !ManufactureModule.Settings.PurchaseScheduleWhenProductToDoZero)
                    yield break;
                var lines = LineBase<BOMLine>.Select(bom).Where(line => line.Input).Load();
                foreach (var bomLine in lines)
                {
                    // Per-batch quantity including scrap. Example: quantity 2 with 10% scrap gives
                    // 2.2.
                    var lineQty = bomLine.Quantity + bomLine.Quantity*bomLine.Scrap/100;

                    if (bomLine.Item.Type == ItemType.Purchase)
                    {
                        var purchaseLine = CreatePurchaseScheduleLine(manufactureLine, planQty, toDoQty, level, bomLine, lineQty);

                        // Lines with a zero or negative planned quantity are dropped.
                        if (purchaseLine.PlanQty > 0)
                            yield return purchaseLine;
                    }
                    else if (bomLine.Item.Type == ItemType.Manufacture && ManufactureModule.Settings.PurchaseScheduleAllBomLevels && bomLine.Item.BOMs.Any())
                    {
                        var item = bomLine.Item;
                        var currentBOM = item.DefaultBOM;
                        
                        if (currentBOM != null)
                        {
                            var batchSize = currentBOM.BatchSize;
                            var lineToDoQty = 0m;
                            var linePlanQty = 0m;
                            if (batchSize > 0)
                            {
                                lineToDoQty = toDoQty * lineQty / batchSize;
                                linePlanQty = planQty * lineQty / batchSize;
                            }
                            foreach (var subLine in LoadSchedulePurchaseLines(manufactureLine, currentBOM, linePlanQty, lineToDoQty, level + 1))
                            {
                                yield return subLine;
                            }
                        }
                    }
                    else if (bomLine.Item.Type == ItemType.Phantom && bomLine.Item.PhantomBOMs.Any())
                    {
                        var item = bomLine.Item;
                        var currentBOM = item.PhantomBOMs.FirstOrDefault();
                        var batchSize = currentBOM.BatchSize;
                        var lineToDoQty = 0m;
                        var linePlanQty = 0m;
                        if (batchSize > 0)
                        {
                            lineToDoQty = toDoQty * lineQty / batchSize;
                            linePlanQty = planQty * lineQty / batchSize;
                        }
                        foreach (var line in LoadSchedulePurchaseLines(manufactureLine, currentBOM, linePlanQty, lineToDoQty, level + 1))
                        {
                            yield return line;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Quantities are multiplier times per-batch quantity. Example: plan 100 over batch 10
        /// gives multiplier 10, and 10 × 2.2 gives a PlanQty of 22. The date is moved back by the
        /// item's lead days using the owning schedule's interval.
        /// </summary>
        private static PurchaseScheduleLine CreatePurchaseScheduleLine(ManufactureScheduleLine manufactureLine, decimal planQty, decimal toDoQty, int level, BOMLine bomLine, decimal lineQty)
        {
            return new PurchaseScheduleLine
                       {
                           MasterScheduleId = manufactureLine.MasterScheduleId,
                           IsPurchase = true,
                           ParentId = manufactureLine.Id,
                           Level = level,
                           ItemId = bomLine.ItemId,
                           DateInterval = SetDateInterval(manufactureLine.MasterSchedule.Interval, Convert.ToDouble(bomLine.Item.LeadDays), manufactureLine.DateInterval),
                           Um = bomLine.Um,
                           SupplierId = bomLine.Item.SupplierId,
                           ScheduleType = ScheduleType.PurchaseSchedule,
                           PlanToDoQty = toDoQty*lineQty,
                           PlanQty = planQty*lineQty
                       };
        }

        /// <summary>
        /// Looks up the default schedule in the database directly, bypassing the static cache.
        /// </summary>
        public static MasterSchedule GetDefault()
        {
            return Get(ms => ms.IsDefault);
        }
        
        /// <summary>
        /// Rebuilds purchase demand for every schedule at once. All purchase lines are deleted, new
        /// lines are generated from every manufacture line flagged IsPurchase, and each line is
        /// saved against its source line's schedule.
        /// </summary>
        public static Result CreatePurchases()
        {
            var result = new Result();
            PurchaseScheduleLine.All().Delete();
            var purchaseLines = LoadPurchaseLines(ManufactureScheduleLine.Where(m => m.IsPurchase).Load());
            foreach (var purchaseLine in purchaseLines)
            {
                result.Append(SavePurchaseLine(purchaseLine.ManufactureScheduleLine.MasterSchedule, purchaseLine, purchaseLine.PlanQty, purchaseLine.PlanToDoQty));
            }

            // Component totals are refreshed only when a default schedule exists. The refresh is
            // called without a schedule id, so plan quantities are summed across all schedules.
            var masterSchedule = Where(ms => ms.IsDefault).Get();
            if (masterSchedule == null)
                return result;

            var itemIds = PurchaseScheduleLine.All().Load().Select(pl => pl.ItemId).Distinct();

            foreach (var itemId in itemIds)
            {
                var component = DbObject<Component>.Get(itemId);
                if (component == null)
                    continue;

                masterSchedule.SetPurchaseScheduleQty(component);
                result.Append(component.Save());
            }

            return result;
        }

        /// <summary>
        /// Regenerates purchase demand for this schedule only, reporting progress. The Tuple's
        /// second element is true on both paths. On failure, only the error entries are copied into
        /// the returned Result.
        /// </summary>
        public Tuple<Result, bool> CreatePurchaseSchedule()
        {
            var dateTime = DateTime.Now;
            Factory.SetProgress(p => p.Info = "Usuwanie poprzedniego zapotrzebowania");
            // Existing lines are removed first, so regeneration never adds to older demand.
            var result = ClearPurchaseLines();
            if (ManufactureModule.Settings.GroupManufacturePurchaseLines)
            {
                // In grouped mode, lines come from the synthetic grouped manufacture lines and are
                // merged per item.
                var gLines = LoadPurchaseLines(ManufactureGroupLines).GroupBy(ln => ln.Item).ToArray();
                Factory.SetProgress(p => p.Total = gLines.Length);
                for (var i = 0; i < gLines.Length; i++)
                {
                    var groupedLine = gLines[i];
                    Factory.SetProgress(p =>
                                        {
                                            p.Position = i;
                                            p.Info = groupedLine.Key.Shortcut;
                                        });
                    var line = groupedLine.First();
                    // Each member's first source line is captured together with the quantities, so
                    // the saved line can be linked back to stored manufacture lines instead of the
                    // synthetic group line.
                    var pairs = groupedLine.Select(sl => (sl.ManufactureScheduleLine.SourceLines.First(), sl.PlanToDoQty, sl.ManufactureScheduleLine.ToDoQty)).ToArray();
                    // Only the first line of each item group is saved, carrying the group's summed
                    // plan and to-do quantities with its parent cleared. The links are added after
                    // the save.
                    result.Append(SavePurchaseLine(this, line, groupedLine.Sum(ln => ln.PlanQty), groupedLine.Sum(ln => ln.PlanToDoQty), false, true));
                    foreach (var pair in pairs)
                    {
                        line.AddParentLink(pair.Item1, pair.PlanToDoQty, pair.ToDoQty);
                    }
                }
                Factory.SetProgress(p => p.Total = null);
            }
            else
            {
                // Without grouping, one purchase line is saved for each generated line, straight
                // from the stored manufacture lines.
                var lLines = LoadPurchaseLines(ManufactureLines).ToArray();
                Factory.SetProgress(p => p.Total = lLines.Length);
                for (var i = 0; i < lLines.Length; i++)
                {
                    var lLine = lLines[i];
                    Factory.SetProgress(p =>
                    {
                        p.Position = i;
                        p.Info = lLine.Item.Shortcut;
                    });
                    result.Append(SavePurchaseLine(this, lLine, lLine.PlanQty, lLine.PlanToDoQty, false, true));
                }
                Factory.SetProgress(p => p.Total = null);
            }

            // The purchase cache is reset so the next read loads the saved lines, and bound views
            // are notified.
            _purchaseLines = null;
            OnPropertyChanged(nameof(PurchaseLines));
            OnPropertyChanged(nameof(PurchaseGroupLines));
            if (result.Succeed)
                return new Tuple<Result, bool>(new Result().AddInfo($"Wygenerowno zapotrzebowanie dla planu '{Shortcut}' w czasie {(DateTime.Now - dateTime).TotalSeconds:N2}s"), true);
            
            var errors = new Result();
            result.Errors.ForEach(er => errors.AddError(er.PropertyName, er.Text));
            return new Tuple<Result, bool>(errors, true);
        }

        /// <summary>
        /// Assigns the final quantities and schedule, then lets the line derive its order quantity
        /// before saving. The order matters because SetToOrderQty works from the quantities just
        /// set.
        /// </summary>
        private static Result SavePurchaseLine(MasterSchedule masterSchedule, PurchaseScheduleLine line, decimal planQty, decimal planToDoQty, bool addInfo = true, bool clearParent = false)
        {
            line.PlanQty = planQty;
            line.PlanToDoQty = planToDoQty;
            line.MasterSchedule = masterSchedule;
            line.SetToOrderQty();

            if(clearParent)
                line.ParentId = null;

            var result = line.Save();
            if (result.Succeed & addInfo)
                result.AddInfo($"Zapotrzebowanie na indeks {line.Item.Shortcut} w ilości {line.PlanQty:n2} w okresie {line.DateInterval:yyyy-MM-dd}");

            return result;
        }

        /// <summary>
        /// Generates purchase lines for each manufacture line, choosing a BOM per line and passing
        /// plan and to-do divided by the BOM batch size as multipliers.
        /// </summary>
        private static IEnumerable<PurchaseScheduleLine> LoadPurchaseLines(IList<ManufactureScheduleLine> mrpLines)
        {
            Factory.SetProgress(p => p.Total = mrpLines.Count);
            for (var i = 0; i < mrpLines.Count; i++)
            {
                var mrpLine = mrpLines[i];
                Factory.SetProgress(p =>
                                        {
                                            p.Info = "Budowanie listy kupowanych";
                                            p.Position = i;
                                        });
                IBOM currentBOM;
                // A Buffer schedule, or a disabled setting, uses the line's own BOM; otherwise the
                // calculated BOM copied during Save is used.
                if (mrpLine.MasterSchedule.ScheduleState == MasterScheduleState.Buffer || !ManufactureModule.Settings.UseCalculatedBomInMasterSchedule)
                {
                    currentBOM = mrpLine.BOM;
                }
                else
                    currentBOM = mrpLine.CalculatedBOM;

                if (currentBOM.Id != ZeroId)
                {
                    currentBOM = mrpLine.Item.DefaultBOM;
                }

                if (currentBOM != null)
                {
                    foreach (var line in LoadSchedulePurchaseLines(mrpLine, currentBOM, mrpLine.PlanQty/currentBOM.BatchSize, mrpLine.ToDoQty/currentBOM.BatchSize, mrpLine.Level))
                    {
                        // Each yielded line gets a back-reference to its source manufacture line,
                        // which CreatePurchases and CreatePurchaseSchedule rely on.
                        line.ManufactureScheduleLine = mrpLine;
                        yield return line;
                    }
                }
            }
            Factory.SetProgress(p => p.Total = null);
        }

        /// <summary>
        /// The cache is reset so the lines are reloaded from the database. Parent links pointing at
        /// those line ids are cleared before the lines themselves are deleted.
        /// </summary>
        public Result ClearPurchaseLines()
        {
            _purchaseLines = null;
            PurchaseScheduleLine.ClearParents(PurchaseLines.Select(pl => pl.Id));
            return PurchaseLines.Delete();
        }

        /// <summary>
        /// Advances a date by one schedule period; an unmatched interval steps by a month.
        /// </summary>
        private DateTime SetDateInterval(DateTime dateInterval)
        {
            switch (Interval)
            {
                case MasterScheduleInterval.Month:
                    dateInterval = dateInterval.AddMonths(1);
                    break;
                case MasterScheduleInterval.Day:
                    dateInterval = dateInterval.AddDays(1);
                    break;
                case MasterScheduleInterval.Week:
                    dateInterval = dateInterval.AddDays(7);
                    break;
                case MasterScheduleInterval.TwoWeek:
                    dateInterval = dateInterval.AddDays(14);
                    break;
                default:
                    dateInterval = dateInterval.AddMonths(1);
                    break;
            }
            return dateInterval;
        }

        /// <summary>
        /// Walks the schedule range one period at a time. In each period, existing manufacture and
        /// purchase lines are deleted, and a zero-plan line dated at the period start is created
        /// for every manufacture item and every purchase item.
        /// </summary>
        public Result CreateScheduleLines()
        {
            var result = new Result();
            result.AddInfo("Tworzenie harmonogramu");
            for (var date = DateFrom; date <= DateTo; )
            {
                result.AddInfo("Tworzenie okresu: " + date.ToString("yyyy-MM-dd"));
                ClearManufactureLines();
                var manufactureItems = DbObject<Item>.Where(item => item.Type == ItemType.Manufacture).Load();
                foreach (var manufacture in manufactureItems)
                {
                    var mrpLine = new ManufactureScheduleLine
                                     {
                                         MasterScheduleId = Id,
                                         ItemId = manufacture.Id,
                                         Um = manufacture.Article.Um,
                                         PlanQty = 0,
                                         DateInterval = date,
                                         ScheduleType = ScheduleType.ManufactureSchedule
                                     };
                    // Each line is saved on its own, and only lines saved successfully are added
                    // to the in-memory set; every save result is merged into the returned result.
                    var localResult = mrpLine.Save();
                    if (localResult.Succeed)
                        ManufactureLines.Add(mrpLine);
                    result.Append(localResult);
                }
                ClearPurchaseLines();
                var purchaseItems = DbObject<Item>.Where(item => item.Type == ItemType.Purchase).Load();
                foreach (var purchase in purchaseItems)
                {
                    var purchaseLine = new PurchaseScheduleLine
                                          {
                                              MasterScheduleId = Id,
                                              ItemId = purchase.Id,
                                              Um = purchase.Article.Um,
                                              PlanQty = 0,
                                              DateInterval = date,
                                              ScheduleType = ScheduleType.PurchaseSchedule
                                          };
                    var localResult = purchaseLine.Save();
                    if (localResult.Succeed)
                        PurchaseLines.Add(purchaseLine);
                    result.Append(localResult);
                }
               
                date = SetDateInterval(date);
            }
            result.AddInfo("Operacja zakończona pomyślnie.");
            return result;
        }

        #endregion

        #region Default MasterSchedule

        /// <summary>
        /// Creates and saves a standard schedule, generating lines only when the save succeeds. The
        /// object is returned even when the save failed.
        /// </summary>
        public static MasterSchedule CreateMasterSchedule(bool isDefault)
        {
            var masterSchedule = Create(isDefault);
            if (masterSchedule.Save().Succeed)
            {
                masterSchedule.CreateScheduleLines();
            }
            return masterSchedule;
        }

        /// <summary>
        /// Finds a free code by appending a counter: the base code first, then the base code
        /// followed by " 1", " 2" and so on, until no stored record matches.
        /// </summary>
        public static Result CreateDefaultMasterSchedule()
        {
            var masterSchedule = Create(true);
            var i = 1;
            var shortcut = masterSchedule.Shortcut;
            while (ExistsMasterSchedule(masterSchedule.Shortcut))
            {
                masterSchedule.Shortcut = shortcut + " " + i;
                i++;
            }
            var result = masterSchedule.Save();
            if (result.Succeed)
            {
                result.AddInfo("Utworzono harmonogram: " + masterSchedule.Shortcut);
                result.Append(masterSchedule.CreateScheduleLines());
            }
            return result;
        }

        /// <summary>
        /// The range covers the current year: the start is moved back DayOfYear-1 days to the first
        /// day of the year, keeping the time of day, and the end is one day before the same point a
        /// year later.
        /// </summary>
        private static MasterSchedule Create(bool isDefault)
        {
            var dateFrom = DateTime.Now.AddDays(-DateTime.Now.DayOfYear + 1);
            var masterSchedule = new MasterSchedule
                                    {
                                        Shortcut = "Harmonogram główny",
                                        Name = "Harmonogram główny produkcji",
                                        Interval = MasterScheduleInterval.Month,
                                        IsDefault = isDefault,
                                        DateFrom = dateFrom,
                                        DateTo = dateFrom.AddYears(1).AddDays(-1)
                                    };
            return masterSchedule;
        }

        /// <summary>
        /// Appends a product line to the default schedule, dated at the schedule start and flagged
        /// IsPurchase. When asked, the product's BOM is exploded from level 1. Nothing happens when
        /// no default schedule exists.
        /// </summary>
        public static Result AddToMasterSchedule(Product product, bool withSubManufacture)
        {
            var result = new Result();
            var masterSchedule = Where(ms => ms.IsDefault).Get();
            if (masterSchedule != null)
            {
                var line = new ManufactureScheduleLine
                               {
                                   ItemId = product.Id,
                                   IsPurchase = true,
                                   BOM = product.DefaultBOM,
                                   Um = product.Um,
                                   PlanQty = product.PlanQty,
                                   DateInterval = masterSchedule.DateFrom
                               };
                masterSchedule.ManufactureLines.Add(line);
                result.AddInfo(String.Format("Dodano do harmonogramu produkt {0} w ilości: {1:n2}", product.Shortcut, product.PlanQty));
                if (withSubManufacture)
                    result.Append(masterSchedule.CreateSubManufactureSchedule(line, (IBOM) line.Item.DefaultBOM, 1));
                // The schedule, and with it the new lines, is saved only when no error was
                // collected.
                if (result.Succeed)
                    result += masterSchedule.Save();
            }
            return result;
        }

        /// <summary>
        /// Demotes every other default schedule, saving each one without validation. For each
        /// demoted schedule that saved, its lines flagged IsPurchase are unflagged and its
        /// components' scheduled purchase quantities are reset to 0.
        /// </summary>
        private Result SetAsDefault()
        {
            var result = new Result();
            var masterSchedules = Where(msc => msc.Id != Id && msc.IsDefault).Load();
            foreach (var masterSchedule in masterSchedules)
            {
                masterSchedule.IsDefault = false;
                result = masterSchedule.SaveWithoutValidate();

                if (result.Fail) 
                    continue;

                foreach (var mrpLine in masterSchedule.ManufactureLines.Where(ml => ml.IsPurchase))
                {
                    mrpLine.IsPurchase = false;
                    mrpLine.QuickSave();
                }

                foreach (var group in masterSchedule.PurchaseLines.Select(pl => pl.ItemId).Distinct().Select(DbObject<Component>.Get).Where(comp => comp != null && comp.PurchaseScheduleQty != 0))
                {
                    group.PurchaseScheduleQty = 0;
                    result.Append(group.QuickSave());
                }
            }
            return result;
        }

        /// <summary>
        /// SetAsDefault runs here and again inside Save, because IsDefault is set before Save. The
        /// results of both steps are combined in the returned Result.
        /// </summary>
        public Result SetMasterScheduleAsDefault()
        {
            var result = SetAsDefault();
            IsDefault = true;
            var localResult = Save();
            if (localResult.Succeed)
                localResult.AddInfo("Ustawiono harmonogram: " + Shortcut + " jako domyślny!");
            return result + localResult;
        }

        #endregion
    }
}
