/*
 * Records one execution of a work order line: quantities, start and finish times, labor time and
 * the cost rates used to price it. Navigation setters cascade. Choosing a schedule sets the
 * routing line and machine, and a routing line, process or machine sets the work center. The work
 * center or machine then copies its cost rates, and each setter keeps the matching id column in
 * step. Save persists the labor, then its employee labors and labor events under its Id; after a
 * save or delete, the routing line's issued quantity is refreshed. Static Select/Load queries
 * preset cached references from the object they filter by.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Lorvirix.Manufacture.Business.Schedules;
using Worm;
using Worm.Attachments;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business
{
	[Serializable]
	[DbTable("WorkOrderLabor")]
	[Permission(Permission.WorkOrderLabors)]
	[XmlInclude(typeof(RoutingLine))]
	[XmlInclude(typeof(WorkCenter))]
	[XmlInclude(typeof(Machine))]
	public class WorkOrderLabor : MRPUnitBase<WorkOrderLabor>, ILaborTime
	{
		public WorkOrderLabor()
		{
			// Both required ids start at ZeroId, which OnBeforeSave treats as not chosen.
			WorkOrderId = WorkOrderLineId = DbObject.ZeroId;
		}

        [DbField( "WorkOrderID", FieldFlags.Required)]
        public int WorkOrderId{ get; set; }

        [DbField( "WorkOrderItemID", FieldFlags.Required)]
        public int WorkOrderLineId{ get; set; }

        [DbField( "ProcessID", FieldFlags.Foreign )]
        public int? ProcessId{ get; set; }

        [DbField( "RoutingProcessID", FieldFlags.Foreign )]
        public int? RoutingLineId{ get; set; }

        [DbField( FieldFlags.Foreign )]
        public int? ScheduleId{ get; set; }

        [DbField( "WorkCenterID", FieldFlags.Foreign )]
        public int? WorkCenterId{ get; set; }

        [DbField( "MachineID", FieldFlags.Foreign )]
        public int? MachineId{ get; set; }

        [DbField( FieldFlags.Foreign )]
        public int? TimeSheetId{ get; set; }

        private int _processNr;
		[DbField]
		public int ProcessNr { get { return _processNr; } set { Set(ref _processNr, value, "ProcessNr"); } }

        private DateTime _startDate;
        [DbField]
		public DateTime StartDate
		{
			get { return _startDate; }
			// LaborHelper.UpdateLaborTime runs after every assignment, whatever Set returns, so
			// each start or finish date write also updates labor time.
			set {
                Set(ref _startDate, value, "StartDate"); 
                LaborHelper.UpdateLaborTime( this );
            }
		}

        private DateTime? _finishDate;
        [DbField( FieldFlags.Foreign )]
		public DateTime? FinishDate
		{
			get { return _finishDate; }
			set { Set( ref _finishDate, value, "FinishDate"); LaborHelper.UpdateLaborTime(this); }
		}


		[DbField(22, 6)]
		public decimal LaborQty { get; set; }

		[DbField(22, 6)]
		public decimal ScrapQty { get; set; }

		[DbField( 10, FieldFlags.ReadOnly )]
		public string Um { get; set; }

		[DbField]
		public TimeSpan SetupTime { get; set; }

		private TimeSpan _laborTime;
		[DbField]
        public TimeSpan LaborTime
        {
            get { return _laborTime; }
            set { Set(ref _laborTime, value, "LaborTime"); }
        }

		private decimal _setupCost;
		[DbField(20, 4)]
		public decimal SetupCost { get { return _setupCost; } set { Set(ref _setupCost, value, "SetupCost"); } }

		private decimal _cost;
		[DbField(20, 4)]
        public decimal Cost { get { return _cost; } set { Set(ref _cost, value, "Cost"); } }

		private decimal _fixedCost;
		[DbField(20, 4)]
        public decimal FixedCost { get { return _fixedCost; } set { Set(ref _fixedCost, value, "FixedCost"); } }

		private decimal _variableCost;
		[DbField(20, 4)]
        public decimal VariableCost { get { return _variableCost; } set { Set(ref _variableCost, value, "VariableCost"); } }

		private WorkOrder _workOrder;
		[XmlIgnore]
        public WorkOrder WorkOrder
        {
            get { return _workOrder ?? (_workOrder = DbObject<WorkOrder>.Get(WorkOrderId)); }
            set
            {
                // When Set returns false nothing else runs; otherwise WorkOrderId follows the
                // object, falling back to ZeroId, and the labor takes the order's UnitId.
                if(!Set(ref _workOrder, value))
                    return;
                WorkOrderId = _workOrder == null ? DbObject.ZeroId : _workOrder.Id;
                OnPropertyChanged("WorkOrder");
                if(_workOrder!=null)
                {
                    this.UnitId = _workOrder.UnitId;
                }
            }
        }

		private WorkOrderLine _workOrderLine;
        [XmlIgnore]
		public WorkOrderLine WorkOrderLine
        {
            get { return _workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.Get( WorkOrderLineId )); }
            set
            {
                if(!Set(ref _workOrderLine, value))
                    return;
                WorkOrderLineId = _workOrderLine == null ? DbObject.ZeroId : _workOrderLine.Id;
                OnPropertyChanged("WorkOrderLine");
                // Setting the line also sets its work order, which in turn copies the order's
                // unit; clearing the line clears the order.
                WorkOrder = _workOrderLine==null ? null : _workOrderLine.WorkOrder;
            }
        }

		private Process _process;
		public Process Process
        {
            get { return _process ?? (_process = DbObject<Process>.Get(ProcessId)); }
            set
            {
                if(!Set(ref _process, value))
                    return;
                ProcessId = _process == null ? (int?)null : _process.Id;
                OnPropertyChanged("Process");
                if(_process!=null)
                {
                    // Selecting a process also selects its work center, whose setter copies that
                    // center's cost rates when it differs from the current one.
                    WorkCenter = _process.WorkCenter;
                }
            }
        }

        private RoutingLine _routingLine;
		[DbForeignKey( "RoutingProcessID" )]
        public RoutingLine RoutingLine
        {
            get { return _routingLine ?? (_routingLine = DbObject<RoutingLine>.Get(RoutingLineId)); }
            set
            {
                if(!Set(ref _routingLine, value))
                    return;
                RoutingLineId = _routingLine == null ? (int?)null : _routingLine.Id;
                OnPropertyChanged("RoutingLine");
                if(_routingLine!=null)
                {
                    // The work center, and with it the cost rates, comes from the routing line
                    // first; ProcessNr then takes the line's LineNr.
                    WorkCenter = _routingLine.WorkCenter;
                    ProcessNr = _routingLine.LineNr;
                }
            }
        }

        private Schedule _schedule;
		public Schedule Schedule
        {
            get { return _schedule ?? (_schedule = DbObject<Schedule>.Get(ScheduleId)); }
            set
            {
                if(!Set(ref _schedule, value))
                    return;
                ScheduleId = _schedule == null ? (int?)null : _schedule.Id;
                OnPropertyChanged("Schedule");
                if(_schedule != null)
                {
                    // The routing line is applied before the machine, so the machine's work center
                    // and cost rates are the ones left in place.
                    RoutingLine = _schedule.RoutingLine;
                    Machine = _schedule.Machine;
                }
            }
        }

        private WorkCenter _workCenter;
		public WorkCenter WorkCenter
        {
            get { return _workCenter ?? (_workCenter = DbObject<WorkCenter>.Get( WorkCenterId )); }
            set
            {
                if(!Set(ref _workCenter, value))
                    return;
                WorkCenterId = _workCenter == null ? (int?)null : _workCenter.Id;
                OnPropertyChanged("WorkCenter");
                if(_workCenter!=null)
                {
					// Copies the center's rates; its LaborCost becomes the hourly Cost used by
					// LaborCost below, and Unit is taken too.
					SetupCost = _workCenter.SetupCost;
					Cost = _workCenter.LaborCost;
					FixedCost = _workCenter.FixedCost;
					VariableCost = _workCenter.VariableCost;
                    Unit = _workCenter.Unit;
                }
            }
        }

		private Machine _machine;
		public Machine Machine
        {
            get { return _machine ?? (_machine = DbObject<Machine>.Get(MachineId)); }
            set
            {
                if(!Set(ref _machine, value))
                    return;
                MachineId = _machine == null ? DbObject.NullId : _machine.Id;
                OnPropertyChanged("Machine");
                if(_machine != null)
                {
                    // WorkCenter is assigned first because its setter copies the center's rates;
                    // the machine's own rates are then written over them.
                    WorkCenter = _machine.WorkCenter;
                    SetupCost = _machine.SetupCost;
					Cost = _machine.LaborCost;
					FixedCost = _machine.FixedCost;
					VariableCost = _machine.VariableCost; 
                }
            }
        }

		private TimeSheet _timeSheet;
		public TimeSheet TimeSheet
        {
            get { return _timeSheet ?? (_timeSheet = DbObject<TimeSheet>.Get(TimeSheetId)); }
            set
            {
                if(!Set(ref _timeSheet, value))
                    return;
                TimeSheetId = _timeSheet == null ? (int?)null : _timeSheet.Id;
                OnPropertyChanged("TimeSheet");
                if(_timeSheet != null)
                {
                    // Attaching a time sheet copies its labor time; detaching keeps the current
                    // value.
                    LaborTime = _timeSheet.LaborTime;
                }
            }
        }

		private DbSet<ScrapLabor> _scrapLabors;
        public DbSet<ScrapLabor> ScrapLabors
        {
			// Each child set is built once and cached until Clear.
			get { return _scrapLabors ?? (_scrapLabors = LoadOrEmptyIfNew(ScrapLabor.Select(this)));  }
        }

		private DbSet<EmployeeLabor> _employeeLabors;
        public DbSet<EmployeeLabor> EmployeeLabors
        {
            get { return _employeeLabors ?? (_employeeLabors = LoadOrEmptyIfNew(EmployeeLabor.Select(this))); }
        }

        public EmployeeLabor EmployeeLabor
        {
            // First employee labor, or null when the set is empty.
            get { return EmployeeLabors.FirstOrDefault(); }
        }

        public decimal EmployeeLaborsLaborCost
        {
            get { return EmployeeLabors.Sum(labor => labor.LaborCost);}
        }

        public decimal EmployeeLaborsCost
        {
            get { return EmployeeLabors.Sum(labor => labor.Cost); }
        }

		private DbSet<LaborEvent> _laborevents;
		public DbSet<LaborEvent> LaborEvents
		{
			get { return _laborevents ?? (_laborevents = LoadOrEmptyIfNew(LaborEvent.Select(this))); }
		}

		public decimal LaborCost
		{
			// Hourly rate times labor hours plus three flat amounts: SetupCost 10, Cost 40,
			// LaborTime 1:30 (1.5 h), FixedCost 5 and VariableCost 2 give 10 + 60 + 5 + 2 = 77.
			get { return SetupCost + (Cost * (decimal)LaborTime.TotalHours) + FixedCost + VariableCost; }
		}

		public void UpdateEmployeesLabors()
		{
			// Pushes this labor's dates and quantities onto each employee labor; the machine is
			// copied only when one is set, otherwise each keeps its own.
			foreach(var labor in EmployeeLabors)
			{
				labor.StartDate = StartDate;
				labor.FinishDate = FinishDate;
				labor.Quantity = LaborQty;
				labor.ScrapQty = ScrapQty;
				if(Machine != null)
					labor.Machine = Machine;
			}
		}

        public override void Clear()
        {
            // Dropping cached references makes each getter reload from its id on next access.
            base.Clear();
            _workOrder = null;
            _workOrderLine = null;
            _process = null;
            _routingLine = null;
            _schedule = null;
            _workCenter = null;
            _machine = null;
            _timeSheet = null;
            _scrapLabors = null;
            _employeeLabors = null;
            _laborevents = null;
        }

		protected override void OnBeforeDelete(Result result)
		{
			// Deletion is refused while employee labors or labor events still reference this
			// labor.
			if(System.Linq.Enumerable.Any(EmployeeLabors)) result.AddError( "Istnieją robocizny pracowników powiązane z danym Wykonaniem Zlecenia!");
			if(System.Linq.Enumerable.Any(LaborEvents)) result.AddError( "Istnieją Zdarzenia powiązane z danym Wykonaniem Zlecenia!");
		}

		protected override void OnBeforeSave(Result result)
		{
			if(IsTemp) return;
			if(WorkOrderId == DbObject.ZeroId)
				result.AddError("Nie wybrano Zlecenia Produkcyjnego!");
			else
				CheckWorkOrderState(result);
			if(WorkOrderLineId == DbObject.ZeroId) result.AddError("Nie wybrano pozycji Zlecenia Produkcyjnego!");
			// A missing routing line or work center only warns, unlike a missing order or order
			// line, which are errors; a null id counts as ZeroId.
			if((RoutingLineId ?? DbObject.ZeroId) == DbObject.ZeroId) result.AddWarning("Nie wybrano Procesu Marszruty!");
			if((WorkCenterId ?? DbObject.ZeroId) == DbObject.ZeroId) result.AddWarning("Nie wybrano Stanowiska Roboczego!");
			// result.Data carries a flag for OnAfterSave: true for a new labor or when LaborQty
			// differs from the stored row's; if no stored row is found, the lifted comparison with
			// null is also true.
			result.Data = IsNew || (LaborQty != Adapter.GetObject( Id, true )?.LaborQty);
		}

		private void CheckWorkOrderState(Result result)
		{
			// Only labors being created, including ones promoted from temporary by Save, are
			// checked against the states blocked in the manufacture settings; editing an existing
			// labor is not checked.
			if(IsNew || IsTempNew)
			{
				if(ManufactureModule.Settings.WorkOrderLaborBlockedWorkOrderStates.Select(ps=>ps.State).Contains(WorkOrder.WorkOrderState))
					result.AddError( "Rejestracja dla zleceń o statusie '" + WorkOrder.WorkOrderState.GetDescription() + "' jest zablokowana w ustwieniach Produkcji." );
			}
		}

		public override Result Save()
		{
			// A temporary labor is marked IsTempNew and saved as a real one; if the save fails it
			// is marked temporary again.
			if(IsTemp)
				IsTempNew = true;
			IsTemp = false;
			SetDefaultUnit();
			Result result = base.Save();
			if(result.Fail && IsTempNew)
				IsTemp = true;
			// Children are saved only after the labor succeeds, so a new labor already has its Id
			// to stamp on them; events are skipped if the employee labors fail.
			if(result.Succeed && EmployeeLabors != null)
			{
                EmployeeLabors.ForEach( employeeLabor => employeeLabor.WorkOrderLaborId = Id );
				result += EmployeeLabors.Save();
			}
			if(result.Succeed && LaborEvents != null)
			{
				LaborEvents.ForEach(laborEvent => laborEvent.WorkOrderLaborId = Id );
				result += LaborEvents.Save();
			}
			return result;
		}

		protected override void OnAfterSave(Result result)
		{
			base.OnAfterSave(result);
			// Refreshes the routing line's issued quantity only when OnBeforeSave flagged a new
			// labor or a changed LaborQty.
			if(result.Data is bool && (bool)result.Data)
				UpdateRoutingLineIssueQty();
		}

		protected override void OnAfterDelete(Result result)
		{
			base.OnAfterDelete(result);
            // Notifies the schedule adapter with a Delete operation for the linked schedule's id.
            if ( ScheduleId.HasValue )
                DbObject<Schedule>.Adapter.OnObjectChanged( OperationType.Delete, ScheduleId.Value );
			UpdateRoutingLineIssueQty();
		}

		private void UpdateRoutingLineIssueQty()
		{
			// Does nothing when the labor has no routing line.
			RoutingLine?.UpdateIssueQty();
		}

		public static DbSet<WorkOrderLabor> Load(WorkOrderLine workOrderLine)
		{
			return Select( workOrderLine ).Load();
		}

		public static IDbObjectCommand<WorkOrderLabor> Select(WorkOrderLine workOrderLine)
		{
			// A null line yields None() rather than a query.
			if(workOrderLine == null) 
                return None();
			return Where(wol => wol.WorkOrderLineId == workOrderLine.Id)
				.OnLoad(wol => {
                    // Loaded rows get the line and its order written straight into the cache
                    // fields, skipping the setters, so no cascade overwrites stored values and no
                    // extra lookup is needed.
                    wol._workOrderLine = workOrderLine;
                    wol._workOrder = workOrderLine.WorkOrder;
                });
		}

        public static IDbObjectCommand<WorkOrderLabor> Select(Schedule schedule)
        {
            return Where( wol => wol.ScheduleId == schedule.Id )
                .OnLoad( wol => {
                    // Presets the schedule, machine and routing line from the schedule into the
                    // cache fields; the work center is left to load from WorkCenterId.
                    wol._schedule = schedule;
                    wol._machine = schedule.Machine;
                    wol._routingLine = schedule.RoutingLine;
                } );
        }

        public static IDbObjectCommand<WorkOrderLabor> Select( WorkOrder workOrder )
        {
            return Where( wol => wol.WorkOrderId == workOrder.Id )
                .OnLoad( wol => {
                    wol._workOrder = workOrder;
                } );
        }

        public static IDbObjectCommand<WorkOrderLabor> Select( TimeSheet timeSheet )
        {
            return Where( wol => wol.TimeSheetId == timeSheet.Id )
                .OnLoad( wol => {
                    wol._timeSheet = timeSheet;
                } );
        }

        public static IDbObjectCommand<WorkOrderLabor> Select( Machine machine )
        {
            return Where( wol => wol.MachineId == machine.Id )
                .OnLoad( wol => {
                    wol._machine = machine;
                    // The machine's work center is cached too, taken from the machine rather than
                    // from the row's WorkCenterId.
                    wol._workCenter = machine.WorkCenter;
                } );
        }

        public static DbSet<WorkOrderLabor> Load( WorkCenter workCenter )
        {
            // Filters and loads in one step, caching the given center on each row.
            return Where( wol => wol.WorkCenterId == workCenter.Id )
                .OnLoad( wol => {
                    wol._workCenter = workCenter;
                } ).Load();
        }

        public static DbSet<WorkOrderLabor> Load(RoutingLine routingLine)
        {
			return Select(routingLine).Load();
        }
        /// <summary>
        /// Returns the concrete DbObjectSelector type, unlike the other Select overloads, and
        /// Load(RoutingLine) above loads through it.
        /// </summary>
        public static DbObjectSelector<WorkOrderLabor> Select(RoutingLine routingLine)
        {
			return Where(wol => wol.RoutingLineId == routingLine.Id)
				.OnLoad(wol => {
                    wol._routingLine = routingLine;
                });
        }
    }
}
