/*
 * Persisted schedule entry that assigns a work-order routing line to a machine and work center,
 * with a planned quantity, setup and labor times, dates, flags and a line state. Each reference is
 * stored as an id and lazily resolved into a cached object, and reference setters keep those ids
 * in step. Setting RoutingLine also sets the work order and line, and setting Machine also sets
 * the work center. Static Select and Load queries prefill those caches through OnLoad so loaded
 * entries do not fetch their parents again. Clear drops the cached references, and entries may
 * form a parent/child tree through ParentId.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Worm;
using Worm.Authentication;

namespace Lorvirix.Manufacture.Business.Schedules
{
	[DbTable("Schedule")]
  [Permission((int)Permission.Schedules)]
  [DebuggerDisplay("{RoutingLine.Process} {Machine} {PlanQty} {StartDate}")]
	public class Schedule : MRPUnitBase<Schedule>, IEditable
	{
	  /// <summary>
	  /// Quantity and times are persisted through these private fields. The public properties below
	  /// wrap them with change notifications.
	  /// </summary>
	  [DbField("PlanQty", 22, 6)]
	  private decimal _planQty;

	  [DbField("SetupTime")]
	  private TimeSpan _setupTime;

	  [DbField("LaborTime")]
	  private TimeSpan _laborTime;

	  private Schedule _parent;

	  #region References

    private WorkOrder _workOrder;
    private WorkOrderLine _workOrderLine;
    private Item _item;
    private Process _process;
    private RoutingLine _routingLine;
    private WorkCenter _workCenter;
    private Machine _machine;
    private Worm.DbSet<WorkOrderLabor> _labors;
    private Worm.DbSet<Schedule> _children;

    [DbField(FieldFlags.Nullable)]
    public int? WorkOrderId { get; set; }

		public WorkOrder WorkOrder
    {
      // The ?? only caches a non-null result, so a missing work order is looked up again on every
      // read. The other lazy getters behave the same way.
      get { return _workOrder ?? (_workOrder = DbObject<WorkOrder>.Get(WorkOrderId)); }
      set
      {
        _workOrder = value;
        // Assigning null also clears the id.
        WorkOrderId = _workOrder?.Id;
      }
    }

    [DbField("WorkOrderItemID", FieldFlags.Nullable)]
    public int? WorkOrderLineId { get; set; }

		public WorkOrderLine WorkOrderLine
    {
      get { return _workOrderLine ?? (_workOrderLine = DbObject<WorkOrderLine>.Get(WorkOrderLineId)); }
      set
      {
        _workOrderLine = value;
        WorkOrderLineId = _workOrderLine?.Id;
      }
    }

    [DbField(FieldFlags.Nullable)]
    public int? ItemId { get; set; }

		public Item Item
    {
      get { return _item ?? (_item = DbObject<Item>.Get(ItemId)); }
      set
      {
        _item = value;
        ItemId = _item?.Id;
      }
    }

    [DbField(FieldFlags.Nullable)]
    public int? ProcessId { get; set; }

		public Process Process
    {
      get { return _process ?? (_process = DbObject<Process>.Get(ProcessId)); }
      set
      {
        _process = value;
        ProcessId = _process?.Id;
      }
    }

	  [DbField("RoutingProcessId", FieldFlags.Nullable)]
	  public int? RoutingLineId { get; set; }

    [DbForeignKey("RoutingProcessId")]
    public RoutingLine RoutingLine
		{
			get { return _routingLine ?? (_routingLine = DbObject<RoutingLine>.Get(RoutingLineId)); }
			set
			{
				_routingLine = value;
				RoutingLineId = _routingLine?.Id;
			  // The routing line overwrites WorkOrder and WorkOrderLine. Assign RoutingLine first,
			  // or any earlier explicit assignment of those two is lost. Null clears all three
			  // ids.
			  WorkOrder = _routingLine?.WorkOrder;
			  WorkOrderLine = _routingLine?.WorkOrderLine;
			}
		}

    public WorkCenter WorkCenter
    {
      // Uses GetOrCreate, not Get, because WorkCenterId is a non-nullable int that falls back to
      // ZeroId.
      get { return _workCenter ?? (_workCenter = DbObject<WorkCenter>.GetOrCreate(WorkCenterId)); }
      set
      {
        _workCenter = value;
        // Null stores ZeroId, which OnBeforeSave rejects.
        WorkCenterId = _workCenter?.Id ?? DbObject.ZeroId;
      }
    }

    [DbField(FieldFlags.Replicable)]
    public int WorkCenterId { get; set; }

    public Machine Machine
    {
      get { return _machine ?? (_machine = DbObject<Machine>.GetOrCreate(MachineId)); }
      set
      {
        _machine = value;
        MachineId = _machine?.Id ?? DbObject.ZeroId;
        // A machine brings its own work center, so setting Machine to null also resets
        // WorkCenterId to ZeroId.
        WorkCenter = _machine?.WorkCenter;
      }
    }

    [DbField(FieldFlags.Replicable)]
    public int MachineId { get; set; }

    [DbField("ScheduleProcessNr")]
    public int ProcessNr { get; set; }

    [DbField]
    public string Description { get; set; }

    #endregion

    [DbField]
    public int SequenceNo { get; set; } = 1;

    public decimal PlanQty
    {
      get { return _planQty; }
      set
      {
        _planQty = value;
        LaborTime = new TimeSpan((long) (CycleTime.Ticks * _planQty));
        OnPropertyChanged(nameof(PlanQty));
      }
    }

    public TimeSpan SetupTime
    {
      get { return _setupTime; }
      set
      {
        _setupTime = value;
        OnPropertyChanged(nameof(SetupTime));
        // SummaryTime is derived from this value, so its change is raised as well.
        OnPropertyChanged(nameof(SummaryTime));
      }
    }

    public TimeSpan LaborTime
    {
      get { return _laborTime; }
      set
      {
        _laborTime = value;
        OnPropertyChanged(nameof(LaborTime));
        OnPropertyChanged(nameof(SummaryTime));
      }
    }

    public TimeSpan CycleTime
    {
      // Per-unit time, as LaborTime divided by PlanQty and truncated to whole ticks. For example,
      // 2 h over 4 units gives 30 min. PlanQty of zero or less yields zero rather than dividing by
      // zero.
      get { return PlanQty <= 0 ? TimeSpan.Zero : new TimeSpan((long) (LaborTime.Ticks / PlanQty)); }
      set
      {
        // Setting stores the total rather than the cycle: 30 min × 4 gives a LaborTime of 2 h.
        // With PlanQty 0, LaborTime becomes zero and CycleTime reads back as zero.
        LaborTime = new TimeSpan((long) (value.Ticks * PlanQty));
        OnPropertyChanged(nameof(CycleTime));
      }
    }

    [DbField]
    public DateTime StartDate { get; set; }

    [DbField]
    public DateTime FinishDate { get; set; }

    [DbField]
    public ScheduleFlags Flags { get; set; }

    public bool IsLocked
    {
      get { return (Flags & ScheduleFlags.Locked) == ScheduleFlags.Locked; }
      // Only the Locked bit changes. For example, with Flags = 3, setting IsLocked to false leaves
      // 2, so AutoExtend is kept.
      set { Flags = value ? (Flags | ScheduleFlags.Locked) : (Flags & ~ScheduleFlags.Locked); }
    }

    public bool AutoExtend
    {
      get { return (Flags & ScheduleFlags.AutoExtend) == ScheduleFlags.AutoExtend; }
      set { Flags = value ? (Flags | ScheduleFlags.AutoExtend) : (Flags & ~ScheduleFlags.AutoExtend); }
    }

    /// <summary>
    /// Set only through SetState, which saves immediately.
    /// </summary>
    [DbField]
    public LineState LineState { get; internal set; }

    #region Parent

    [DbField(FieldFlags.Nullable)]
    public int? ParentId { get; set; }

    public Schedule Parent
    {
      get { return _parent ?? (_parent = DbObject<Schedule>.Get(ParentId)); }
      set
      {
        _parent = value;
        // Null is stored as NullId. IsMain treats both NullId and ZeroId as having no parent.
        ParentId = _parent == null ? DbObject.NullId : _parent.Id;
      }
    }

    #endregion

    #region Derived Fields

    public TimeSpan SummaryTime
    {
      get { return SetupTime + LaborTime; }
    }

    #endregion

    #region Relations

    #region Labors

    public Worm.DbSet<WorkOrderLabor> Labors
    {
      // Loaded once and cached until Clear.
      get { return _labors ?? (_labors = LaborsSelector.Load()); }
    }

    private IDbObjectCommand<WorkOrderLabor> LaborsSelector
    {
      get { return WorkOrderLabor.Select(this); }
    }

    public decimal LaborQty
    {
      // Builds a new selector on each read instead of summing the cached Labors set. ScrapQty
      // works the same way.
      get { return LaborsSelector.Sum(l => l.LaborQty); }
    }

    public decimal ScrapQty
    {
      get { return LaborsSelector.Sum(l => l.ScrapQty); }
    }

    #endregion

    #region Children

    public Worm.DbSet<Schedule> Children
    {
      get { return _children ?? (_children = LoadChildren()); }
    }

    #endregion

    public bool IsMain
    {
      get { return ParentId == DbObject.NullId || ParentId == DbObject.ZeroId; }
    }

    public bool IsSub
    {
      get { return !IsMain; }
    }

    #endregion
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

    private Result SetState(LineState lineState)
    {
      var result = new Result();
      // The new state is assigned first and then persisted, and the save's Result is returned to
      // the caller.
      LineState = lineState;

      result.Append(Save());
      return result;
    }

    #region Events

    protected override void OnBeforeSave(Result result)
    {
      // A null id counts as ZeroId. Errors are collected rather than returned early, so all three
      // missing references can be reported in one save.
      if ((RoutingLineId ?? DbObject.ZeroId) == DbObject.ZeroId)
        result.AddError("Brak wybranego Procesu Marszruty Zlecenia Produkcyjnego!");

      if (WorkCenterId == DbObject.ZeroId)
        result.AddError("Brak wybranego Stanowiska Roboczego!");

      if (MachineId == DbObject.ZeroId)
        result.AddError("Brak wybranej Maszyny!");
    }

    protected override void OnBeforeDelete(Result result)
    {
      base.OnBeforeDelete(result);

      // Deletion is refused while any labor refers to this schedule.
      if (Labors.Any())
        result.AddError($"Harmonogram {RoutingLine}-{Machine} posiada realizacje zleceń, usuń je przed usunięciem harmonogramu.");
    }

    public override Result Save()
    {
      // Runs on every save, including those made by SetCanceled, SetSuspended and SetActive.
      SetDefaultUnit();

      return base.Save();
    }

		protected override void OnAfterDelete(Result result)
		{
		  // Signals a Delete operation for the owning work order's id, and only when the schedule
		  // has one.
		  if (WorkOrderId.HasValue)
		    DbObject<WorkOrder>.Adapter.OnObjectChanged(OperationType.Delete, WorkOrderId.Value);

      base.OnAfterDelete(result);
		}

	  #endregion

    public override void Clear()
    {
      // Drops the cached references so later reads resolve them again from the stored ids.
      base.Clear();

      _workOrder = null;
      _workOrderLine = null;
      _item = null;
      _routingLine = null;
      _workCenter = null;
      _machine = null;
      _labors = null;
      _parent = null;
      _children = null;
    }

    #region Load

    private DbSet<Schedule> LoadChildren()
    {
      // Each child gets this instance as its cached parent, so reading Parent on a child does not
      // query again.
      return
        DbObject<Schedule>.Where(schedule => schedule.ParentId == Id)
        .OnLoad(c => c._parent = this)
        .Load();
    }

	  public static IDbObjectCommand<Schedule> Select(WorkOrderLine workOrderLine)
	  {
	    // Prefills the line and its work order on every loaded entry. The command is returned
	    // unexecuted for the caller to load or refine.
	    return DbObject<Schedule>.Where(s => s.WorkOrderLineId == workOrderLine.Id)
	                   .OnLoad(s =>
	                   {
                       s._workOrderLine = workOrderLine;
                       s._workOrder = workOrderLine.WorkOrder;
	                   });
	  }

    public static IDbObjectCommand<Schedule> Select(WorkOrder workOrder)
    {
      return DbObject<Schedule>.Where(s => s.WorkOrderId == workOrder.Id)
                     .OnLoad(s =>
                     {
                       s._workOrder = workOrder;
                     });
    }

	  public static DbObjectSelector<Schedule> Select(RoutingLine routingLine)
	  {
	    // Matches both the work-order line and the routing line. The routing line and its work
	    // order and line are prefilled.
	    return DbObject<Schedule>.Where(sch => sch.WorkOrderLineId == routingLine.WorkOrderLineId && sch.RoutingLineId == routingLine.Id)
	                   .OnLoad(sch =>
	                   {
	                     sch._routingLine = routingLine;
	                     sch._workOrderLine = routingLine.WorkOrderLine;
	                     sch._workOrder = routingLine.WorkOrder;
	                   });
	  }

    public static DbSet<Schedule> Load(Machine machine)
    {
      // Executes at once and caches the machine and its work center on each result.
      return
        DbObject<Schedule>.Where(wol => wol.MachineId == machine.Id)
                .OnLoad(wol =>
                {
                  wol._machine = machine;
                  wol._workCenter = machine.WorkCenter;
                })
                .Load();
    }

    public static DbSet<Schedule> Load(WorkCenter workCenter)
    {
      return
        DbObject<Schedule>.Where(wol => wol.WorkCenterId == workCenter.Id)
                .OnLoad(wol =>
                {
                  wol._workCenter = workCenter;
                })
                .Load();
    }
    public static DbSet<Schedule> Load(WorkOrderLine workOrderLine)
    {
      // Same filter and prefill as Select(WorkOrderLine), executed immediately.
      return Select(workOrderLine).Load();
    }

    #endregion
	}
}
