/*
 * Gathers employees' attendance and work-order labor for one sheet date, shift, work center and
 * work order. EmployeeTimeSheets and Labors load lazily with this sheet cached on each child.
 * RoutingLines is derived from the work order's unfinished lines at this work center. Save stores
 * the sheet first, then builds labors from routing lines marked ToIssue, then saves the children
 * with the sheet's Id. CopyTimeSheet and AddEmployeesFromGroup create entries through the same
 * child records.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    public class TimeSheet : MRPUnitBase<TimeSheet>
    {
        #region Fields

        private string _shift;

        private WorkOrder _workOrder;
        private WorkCenter _workCenter;
        private EmployeeShift _employeeShift;
        private DbSet<EmployeeTimeSheet> _employeeTimeSheets;
        private DbSet<WorkOrderLabor> _labors;
        private DbSet<RoutingLine> _routingLines;
            #endregion

        #region ctro

        public TimeSheet()
        {
            // New sheets default to the current date and an eight-hour labor time.
            SheetDate = Factory.DbNow;
            LaborTime = new TimeSpan(8, 0, 0);
        }
        #endregion

        #region Properties

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? WorkOrderId { get; set; }

        [DbField(FieldFlags.Optional | FieldFlags.Indexed)]
        public int? WorkCenterId { get; set; }

        [DbField(FieldFlags.Optional)]
        public int? MachineId { get; set; }

        [DbField]
        public DateTime SheetDate { get; set; }

        [DbField(150, FieldFlags.Optional)]
        public string Shift
        {
            get => _shift;
            set
            {
                _shift = value;
                OnPropertyChanged("Shift");
            }
        }

        [DbField]
        public TimeSpan LaborTime { get; set; }

        [DbField]
        public int Rate { get; set; }

        [DbField(int.MaxValue, FieldFlags.Optional)]
        public string Description { get; set; }

        [DbField(150, FieldFlags.Optional)]
        public string GroupName { get; set; }

        public WorkOrder WorkOrder
        {
            get => _workOrder ?? (_workOrder = DbObject<WorkOrder>.GetOrCreate(WorkOrderId));
            set
            {
                _workOrder = value;
                // A null work order stores ZeroId, while a null work center stores NullId.
                WorkOrderId = _workOrder != null ? _workOrder.Id : ZeroId;
                // Routing lines depend on both WorkOrder and WorkCenterId, so either setter forces
                // a rebuild on the next read.
                _routingLines = null;
            }
        }

        public WorkCenter WorkCenter
        {
            get => _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId));

            set
            {
                _workCenter = value;
                WorkCenterId = _workCenter != null ? _workCenter.Id : NullId;
                _routingLines = null;
            }
        }

        public EmployeeShift EmployeeShift
        {
            get => _employeeShift ?? (_employeeShift = DbObject<EmployeeShift>.Where(s => s.Shortcut == Shift).GetOrCreate());
            set
            {
                _employeeShift = value;
                // A null shift stores an empty string, so the lazy getter then looks for a shift
                // with an empty shortcut.
                Shift = _employeeShift != null ? _employeeShift.Shortcut : "";
            }
        }

        public DbSet<EmployeeTimeSheet> EmployeeTimeSheets
        {
            // Cached until Clear. Entries come with this sheet already set as their cached
            // TimeSheet.
            get => _employeeTimeSheets ?? (_employeeTimeSheets = LoadOrEmptyIfNew(EmployeeTimeSheet.Select(this)));
        }

        public DbSet<WorkOrderLabor> Labors
        {
            get => _labors ?? (_labors = LoadOrEmptyIfNew(WorkOrderLabor.Select(this)));
        }

        /// <summary>
        /// A work order line counts only if PlanQty − CompletedQty &gt; 0. Its BOM routing lines
        /// count only when they belong to this work center and their LaborQty is below the line's
        /// PlanQty. With PlanQty 100, CompletedQty 40 and a routing line at LaborQty 30, that
        /// routing line is included.
        /// </summary>
        public DbSet<RoutingLine> RoutingLines
        {
            get
            {
                if (_routingLines == null)
                {
                    _routingLines = new DbSet<RoutingLine>();
                    foreach (WorkOrderLine woLine in WorkOrderLine.Load(WorkOrder)
                        .Select(line => new { line, qty = line.PlanQty - line.CompletedQty })
                        .Where(a => a.qty > 0).Select(a => a.line))
                    {
                        foreach (RoutingLine routingLine in woLine.BOM.RoutingLines.Where(rl => rl.WorkCenterId == WorkCenterId)
                            .Where(routingLine => routingLine.LaborQty < routingLine.WorkOrderLine.PlanQty))
                        {
                            // Changes the shared routing line object. A zero Quantity becomes the
                            // line's PlanQty, so 0 becomes 100 in the example above.
                            if (routingLine.Quantity == 0m)
                            {
                                routingLine.Quantity = woLine.PlanQty;
                            }
                            _routingLines.Add(routingLine);
                        }
                    }
                }
                return _routingLines;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Moves every entry onto SheetDate and keeps its time of day. An entry that ended on the
        /// next day keeps its finish on the day after SheetDate.
        /// </summary>
        public void SetSheetDate()
        {
            foreach (EmployeeTimeSheet vEts in EmployeeTimeSheets)
            {
                vEts.StartDate = DateTime.Parse(SheetDate.ToString("yyyy-MM-dd") + ' ' + vEts.StartDate.ToString("HH:mm:ss"));
                // Checked before the reassignment below, which always gives FinishDate a value.
                // Only entries that already had a finish are moved to the next day.
                bool vHasFinish = vEts.FinishDate.HasValue;
                vEts.FinishDate = DateTime.Parse(SheetDate.ToString("yyyy-MM-dd") + ' ' + vEts.FinishDate?.ToString("HH:mm:ss"));
                if (vHasFinish && vEts.FinishDate < vEts.StartDate)
                {
                    vEts.FinishDate = vEts.FinishDate.Value.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Builds one work-order labor per routing line marked ToIssue, starting on the sheet date
        /// with the routing line's remaining labor time. It relies on Save having given the sheet
        /// an Id first.
        /// </summary>
        void CreateLabors()
        {
            foreach (var routingLine in RoutingLines.Where(rl => rl.ToIssue))
            {
                WorkOrderLabor newLabor = new WorkOrderLabor
                {
                    BusinessUnit = BusinessUnit,
                    WorkCenter = WorkCenter,
                    StartDate = SheetDate,
                    LaborTime = routingLine.ToDoLaborTime,
                    WorkOrderLine = routingLine.WorkOrderLine,
                    RoutingLine = routingLine,
                    TimeSheetId = Id
                };
                decimal quantity;

                // Only the remaining quantity is booked. Quantity 100 with LaborQty 30 gives a
                // labor of 70, and lines with nothing left are skipped.
                quantity = routingLine.Quantity - routingLine.LaborQty;
                if (quantity > 0m)
                {
                    newLabor.LaborQty = quantity;
                    // The new labors are only added to the set here; Save stores them in its later
                    // loop.
                    Labors.Add(newLabor);
                }

            }
        }

        /// <summary>
        /// IsTempNew records that the sheet was temporary so a failed save can restore IsTemp.
        /// CreateLabors runs only after a successful save, and children are saved only after a
        /// success so they get the sheet's Id.
        /// </summary>
        public override Result Save()
        {
            if (IsTemp)
            {
                IsTempNew = true;
            }
            IsTemp = false;

            // The default unit is set before the base save so the sheet is stored with it, and
            // entries copy that UnitId below.
            SetDefaultUnit();

            Result vResult = base.Save();

            if (vResult.Fail && IsTempNew)
            {
                IsTemp = true;
            }

            //Create Labors
            if (vResult.Succeed)
            {
                CreateLabors();
            }

            if (vResult.Succeed && EmployeeTimeSheets.Any())
            {
                // Each entry is re-pointed at this sheet and its unit before saving, so entries
                // created before the sheet had an Id are linked too.
                foreach (EmployeeTimeSheet ets in EmployeeTimeSheets)
                {
                    ets.TimeSheetId = Id;
                    ets.UnitId = UnitId;
                    vResult.Append(ets.Save());
                }
            }

            // vResult is checked again here, after the entries' results have been appended.
            if (vResult.Succeed && Labors.Any())
            {
                foreach (var labors in Labors)
                {
                    labors.TimeSheetId = Id;
                    vResult.Append(labors.Save());
                }
            }

            return vResult;
        }

        public override void Clear()
        {
            base.Clear();
            _workOrder = null;
            _routingLines = null;
            _employeeShift = null;
            _employeeTimeSheets = null;
            _workCenter = null;
        }

        protected override void OnAfterDelete(Result result)
        {
            // Entries are deleted only after the sheet's own delete succeeded.
            if (result.Succeed && EmployeeTimeSheets.Any())
            {
                EmployeeTimeSheets.Delete();
            }
        }

        public Result CreateTimeSheetCopy() => CopyTimeSheet(this);
        public static Result CopyTimeSheet(TimeSheet source)
        {
            Result vResult = new Result();

            // The copy gets a suffix on its description to tell it apart from the source.
            var vTimeSheet = source.CloneAsNew();
            vTimeSheet.Description += " kopia";

            // The temporary save gives the copy an Id, so the cloned entries can point at it
            // before the full save.
            if (vTimeSheet.SaveTemporary().Succeed)
            {
                foreach (var newEts in source.EmployeeTimeSheets.Select(ets => ets.CloneAsNew(true)))
                {
                    newEts.TimeSheetId = vTimeSheet.Id;
                    vResult += newEts.Save();
                }
            }

            // The full save clears IsTemp, runs CreateLabors for the copy and saves its entries
            // again with the copy's Id. Reload then refreshes it from the database.
            vResult += vTimeSheet.Save();
            vResult += vTimeSheet.Reload(true);

            if (vResult.Succeed)
            {
                vResult.AddInfo("Pomyślnie skopiowano Listę Obecności!");
            }

            return vResult;
        }

        public Result AddEmployeesFromGroup()
        {
            Result result = new Result();

            // Loads every employee and keeps those whose "Grupa" feature text equals GroupName
            // exactly. A null GroupName matches no one.
            foreach (Employee e in DbObject<Employee>.All().Load())
            {
                if (e.Features["Grupa"] != null && e.Features["Grupa"].ValueText != null && e.Features["Grupa"].ValueText.Equals(GroupName))
                {
                    // Assigning TimeSheet copies this sheet's labor time and shift and sets the
                    // entry's dates through SetDate.
                    EmployeeTimeSheet ets = new EmployeeTimeSheet
                    {
                        EmployeeId = e.Id,
                        TimeSheet = this,
                    };

                    Result etsResult = ets.Save();

                    if (etsResult.Succeed)
                    {
                        etsResult.AddInfo("Dodano pracownika " + e.EmployeeName);
                        // Only entries that saved successfully join the cached set; each result is
                        // appended whether it succeeded or not.
                        EmployeeTimeSheets.Add(ets);
                    }

                    result.Append(etsResult);
                }
            }

            return result;
        }

        protected override void OnBeforeSave(Result result)
        {
            if(Description == null)
            {
                // A null description becomes empty before the base checks run.
                Description = "";
            }

            base.OnBeforeSave(result);
        }
        #endregion

        public static DbSet<TimeSheet> Load(WorkOrder workOrder)
        {
            // Prefills each loaded sheet's cached work order with the one passed in.
            return DbObject<TimeSheet>.Where(ts => ts.WorkOrderId == workOrder.Id).OnLoad(ts => ts._workOrder = workOrder).Load();
        }
    }
}
